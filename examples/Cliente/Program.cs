/*
 * Runs a console client that points a KNmNcrcc at the application server named in the first
 * argument, logs in with the user and password from the next two, then calls each remaining
 * operation once and prints its result. After login, the locals owner and parametros are passed by
 * ref, so a value one call writes into them is what the next call sends. A COMException from any
 * call ends the run with its message printed. The finally block disposes the client in every case,
 * including the early return after a failed login.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using KNmNcrccBD;

namespace Cliente
{
    // Hace la parte de un cliente COM: Cliente <direccion> <usuario> <clave>
    public static class Program
    {
        public static void Main(string[] args)
        {
            KNmNcrcc servidor = new KNmNcrcc();
            try
            {
                // The second argument is the service name; the sample server in this repository
                // listens at the address followed by /KNmNcrcc.
                servidor.Set_Appserver(args[0], "KNmNcrcc");
                object datos, owner = null, parametros = DBNull.Value;
                string error;
                int resultado = servidor.ProgramLogin(new object[] { args[1], args[2] }, out datos, out error);
                Console.WriteLine("ProgramLogin: " + resultado + " " + Texto(datos) + " " + error);
                // 1 is the failure code: the sample server returns it for an empty user, and the
                // tests show it is also returned when the server cannot be reached.
                if (resultado == 1)
                    return;

                int errores, registros;
                // The packet is applied before records are read because the sample server holds
                // data for a provider only after AS_ApplyUpdates; reading "Empleados" first would
                // end the run with a COMException.
                Console.WriteLine("AS_ApplyUpdates: " + Texto(servidor.AS_ApplyUpdates("Empleados", new byte[] { 1, 2, 3 }, 0, out errores, ref owner)) + " errores " + errores);
                Console.WriteLine("AS_GetRecords: " + Texto(servidor.AS_GetRecords("Empleados", -1, out registros, 0, "", ref parametros, ref owner)) + " registros " + registros);
                Console.WriteLine("AS_GetProviderNames: " + servidor.AS_GetProviderNames());
                owner = "dueño";
                Console.WriteLine("AS_GetParams: " + servidor.AS_GetParams("Empleados", ref owner));
                Console.WriteLine("AS_RowRequest: " + servidor.AS_RowRequest("Empleados", "fila", 0, ref owner));
                Console.WriteLine("AS_DataRequest: " + servidor.AS_DataRequest("Empleados", new object[] { "a", "b" }));
                servidor.AS_Execute("Empleados", "DELETE FROM EMPLEADOS", ref parametros, ref owner);
                // AS_Execute returns nothing, so its effect is read from owner, which the sample
                // server sets to the command text.
                Console.WriteLine("AS_Execute: " + owner);
                Console.WriteLine("Generic: " + servidor.Generic(new object[] { "uno", "dos" }, out datos) + " " + Texto(datos));
                Console.WriteLine("BuscarFechaServidor: " + servidor.BuscarFechaServidor());
                servidor.ActualizarSalidas("KNMNCRCC");
                Console.WriteLine("ActualizarSalidas: hecho");
                servidor.BuscarPathProgramaArreglo(new object[] { "P1", "P2" }, "params", "A", args[1], out datos);
                Console.WriteLine("BuscarPathProgramaArreglo: " + Texto(datos));
                Console.WriteLine("GenerarRMT: " + servidor.GenerarRMT(new object[] { "r1", "r2", "r3" }));
                servidor.AsignaEmpresa(new object[] { "EMP01" });
                Console.WriteLine("AsignaEmpresa: hecho");
                resultado = servidor.EjecutarSQL(new object[] { "SELECT 1" }, out datos, out error);
                Console.WriteLine("EjecutarSQL: " + resultado + " " + Texto(datos) + " " + error);
            }
            catch (COMException ex)
            {
                // Only COMException is caught; other exceptions, such as the one from giving fewer
                // than three arguments, propagate after Dispose has run.
                Console.WriteLine(ex.Message);
            }
            finally
            {
                servidor.Dispose();
            }
        }

        private static string Texto(object valor)
        {
            // Arrays print as their joined elements, so byte[] {1, 2, 3} becomes "[1,2,3]"; any
            // other value goes through Convert.ToString, which gives an empty string for null and
            // DBNull.
            return valor is Array ? "[" + string.Join(",", ((Array)valor).Cast<object>()) + "]" : Convert.ToString(valor);
        }
    }
}
