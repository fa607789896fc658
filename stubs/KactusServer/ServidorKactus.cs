// Stand-in for the Kactus application server: a plain host of IKNmNcrccWCF that answers each
// call from what it receives, so that KNmNcrccBD can run here.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using KNmNcrccBD.ServiceReference;

namespace KactusServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class ServidorKactus : IKNmNcrccWCF
    {
        private static readonly Dictionary<string, object> Proveedores = new Dictionary<string, object>();

        public static void Main(string[] args)
        {
            ServiceHost host = Abrir(args[0]);
            Console.WriteLine("Servidor Kactus en " + args[0] + "/KNmNcrcc; Enter para terminar");
            if (Console.ReadLine() == null)
                Thread.Sleep(Timeout.Infinite);
            host.Close();
        }

        public static ServiceHost Abrir(string direccion)
        {
            ServiceHost host = new ServiceHost(typeof(ServidorKactus));
            host.AddServiceEndpoint(typeof(IKNmNcrccWCF), new NetTcpBinding(SecurityMode.None), direccion + "/KNmNcrcc");
            host.Open();
            return host;
        }

        private static void Linea(string operacion, params object[] argumentos)
        {
            Console.WriteLine(operacion + " " + string.Join(" ", argumentos.Select(a =>
                a is IEnumerable && !(a is string) ? "[" + string.Join(",", ((IEnumerable)a).Cast<object>()) + "]" : Convert.ToString(a))));
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Linea("AS_ApplyUpdates", ProviderName, Delta, MaxErrors, OwnerData);
            lock (Proveedores)
                Proveedores[ProviderName] = Delta;
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Linea("AS_GetRecords", ProviderName, Count, Options, CommandText, Params, OwnerData);
            object datos;
            lock (Proveedores)
                if (!Proveedores.TryGetValue(ProviderName, out datos))
                    throw new FaultException("No hay datos para el proveedor " + ProviderName);
            RecsOut = 1;
            return datos;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Linea("AS_DataRequest", ProviderName, Data);
            return Data.Length;
        }

        public object AS_GetProviderNames()
        {
            Linea("AS_GetProviderNames");
            lock (Proveedores)
                return string.Join(",", Proveedores.Keys);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Linea("AS_GetParams", ProviderName, OwnerData);
            return OwnerData;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Linea("AS_RowRequest", ProviderName, Row, RequestType, OwnerData);
            return Row;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Linea("AS_Execute", ProviderName, CommandText, Params, OwnerData);
            OwnerData = CommandText;
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Linea("ProgramLogin", pDataIN);
            string usuario = Convert.ToString(pDataIN[0]);
            pDataOUT = new object[] { usuario };
            pStError = usuario == "" ? "Usuario no valido" : "";
            return usuario == "" ? 1 : 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Linea("Generic", pDataIN);
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Linea("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Linea("ActualizarSalidas", pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Linea("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
            pDataOUT = pArrPrograma.Select(p => (object)string.Join("/", p, pStParams, pStTipUsua, pStCodUsua)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Linea("GenerarRMT", pDataIN);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Linea("AsignaEmpresa", pDataIN);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Linea("EjecutarSQL", pDataIN);
            pDataOUT = pDataIN;
            pStError = "";
            return 0;
        }
    }
}
