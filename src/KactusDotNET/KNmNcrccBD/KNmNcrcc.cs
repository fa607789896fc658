/*
 * Exposes a COM-visible class that forwards the IAppServer and facade calls to a WCF channel of
 * type IKNmNcrccWCF. Along the way it turns COM values such as DBNull and single objects into the
 * object arrays the contract expects. Set_Appserver builds the channel from an address and service
 * name and must run before any other call. ProgramLogin stores its input so the session can be
 * rebuilt later. On CommunicationException or TimeoutException some methods call InicializaServer,
 * which reconnects and replays that stored login, then repeat the call once; others report the
 * failure as a COMException. Dispose closes or aborts the channel.
 */
using Midas;
using System;
using System.Runtime.InteropServices;

namespace KNmNcrccBD
{
    /// <summary>
    /// COM-facing contract for the operations outside IAppServer; KNmNcrcc implements it, and each
    /// member except Set_Appserver forwards to the IKNmNcrccWCF operation of the same name.
    /// </summary>
    [Guid("AD2A29A9-2C9A-4C98-A1DA-94109FDCA7C5"), ComVisible(true)]
    public interface IAppServerFacade
    {
        void Set_Appserver(string direccion, string servicio);
        /// <summary>
        /// Returns the service's result code; when the connection fails or times out, the class's
        /// own catch blocks return 1, which InicializaServer treats as a failed login.
        /// </summary>
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(String pStCodProg);
        void BuscarPathProgramaArreglo(Object pArrPrograma, String pStParams, String pStTipUsua, String pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out String pStError);
    }

    [ComVisible(true), ClassInterface(ClassInterfaceType.AutoDual),
    ProgId("KNmNcrccBD.KNmNcrcc"), Guid("B28048F9-F14A-4428-B56B-B4161DF01FA8")]
    public class KNmNcrcc : IDisposable, IAppServer, IAppServerFacade
    {
        /// <summary>
        /// Channel created by Set_Appserver and replaced on each reconnect; it is null until
        /// Set_Appserver runs, so an earlier call fails inside its try and reaches the caller as a
        /// COMException naming System.NullReferenceException.
        /// </summary>
        private ServiceReference.IKNmNcrccWCF com;

        /// <summary>
        /// Last login input given to ProgramLogin, kept so InicializaServer can replay it on a new
        /// channel.
        /// </summary>
        private object g_data_in;
        /// <summary>
        /// Receive the output and error text of the replayed login; only g_Txterror is read, and
        /// only when the replay returns 1.
        /// </summary>
        private object g_data_out;
        private string g_Txterror;
        /// <summary>
        /// Address and service of the current channel, saved so InicializaServer can rebuild it.
        /// </summary>
        private string g_direccion;
        private string g_servicio;

        /// <summary>
        /// Fixed message saying the inactivity time was exceeded, appended to the exception type
        /// name when a failure is reported instead of retried.
        /// </summary>
        private string MensajeInactividad = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";


        public KNmNcrcc()
        {
        }

        /// <summary>
        /// Passes the delta through unchanged; on a connection failure or timeout it reconnects
        /// through InicializaServer and repeats the call once, and an exception from that repeat
        /// leaves the method as it is, not wrapped in a COMException.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
                object objetoRetornar = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result becomes DBNull.Value so the COM caller receives an empty variant
                // rather than a null reference.
                return objetoRetornar == null ? DBNull.Value : objetoRetornar;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                // Service faults keep only their message; the catch below prefixes the full type
                // name with no separator, e.g. "System.InvalidCastException" directly followed by
                // the message.
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            { InicializaServer(); object objetoRetornar = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData); return objetoRetornar == null ? DBNull.Value : objetoRetornar; }
            catch (TimeoutException)
            { InicializaServer(); object objetoRetornar = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData); return objetoRetornar == null ? DBNull.Value : objetoRetornar; }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }

        }

        /// <summary>
        /// Same reconnect-and-repeat-once policy as AS_ApplyUpdates for connection failures and
        /// timeouts.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // The contract takes a string, so a missing command text is sent as an empty string.
            if (CommandText == null)
                CommandText = "";

            if (Params is DBNull)
                Params = "";

            object[] oParams;
            // Shapes Params into the object[] the contract needs: an array passes as is, DBNull
            // (already turned into "") becomes { "" }, and a single value such as 5 becomes { 5 }.
            if (Params is object[] && !(Params is DBNull))
                oParams = (Object[])Params;
            else
                oParams = new object[] { Params };

            try
            {
                object objetoRetornar = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref oParams, ref OwnerData);
                // Params is reset to an empty string after the call, so the caller's ref argument
                // never receives the array passed back by the service.
                Params = "";
                return objetoRetornar;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            { InicializaServer(); object objetoRetornar = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref oParams, ref OwnerData); Params = ""; return objetoRetornar; }
            catch (TimeoutException)
            { InicializaServer(); object objetoRetornar = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref oParams, ref OwnerData); Params = ""; return objetoRetornar; }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }

        }

        /// <summary>
        /// Retries once after reconnecting on a communication failure, but reports a timeout as a
        /// COMException without retrying.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {

            object[] objeData;
            // The cast sits outside the try, so a non-DBNull Data that is not an object[] throws
            // InvalidCastException straight to the caller, unwrapped.
            if (!(Data is DBNull))
                objeData = (Object[])Data;
            else
                objeData = new Object[] { "" };

            try
            {
                return com.AS_DataRequest(ProviderName, objeData);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_DataRequest(ProviderName, objeData);
            }
            catch (TimeoutException tex)
            {
                throw new COMException(tex.GetType().FullName + MensajeInactividad);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }

        }

        /// <summary>
        /// Reconnects and retries once on a communication failure; a timeout is reported with the
        /// inactivity message instead.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException tex)
            {
                throw new COMException(tex.GetType().FullName + MensajeInactividad);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Same reconnect-once policy as AS_GetProviderNames; OwnerData travels by ref, so the
        /// service's value comes back to the caller.
        /// </summary>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException tex)
            {
                throw new COMException(tex.GetType().FullName + MensajeInactividad);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Row is forwarded untouched, with no DBNull or array shaping, under the same
        /// reconnect-once policy.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException tex)
            {
                throw new COMException(tex.GetType().FullName + MensajeInactividad);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }

        }

        /// <summary>
        /// Never reconnects: both communication failures and timeouts become COMExceptions, and
        /// Params and OwnerData carry the service's values back only when the call succeeds.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException cex)
            {
                throw new COMException(cex.Message);
            }
            catch (TimeoutException tex)
            {
                throw new COMException(tex.GetType().FullName + MensajeInactividad);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // Stored before the call, so even input that then fails to log in becomes the data
                // InicializaServer replays.
                g_data_in = p_data_in;
                // p_data_in must be an object[]; any other value throws InvalidCastException,
                // which becomes a COMException carrying only the message.
                object[] oParams = (Object[])p_data_in;
                object[] pParams;
                // On a connection failure or timeout, the catch blocks return 1 with p_data_out
                // set to 0 and the exception message in p_txtError instead of throwing, which lets
                // InicializaServer detect a failed replay.
                int valorRetornar = com.ProgramLogin(oParams, out pParams, out p_txtError);
                p_data_out = pParams;
                return valorRetornar;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException cex)
            { p_data_out = 0; p_txtError = cex.Message; return 1; }
            catch (TimeoutException tex)
            { p_data_out = 0; p_txtError = tex.Message; return 1; }
            catch (Exception ex)
            {
                throw new COMException(ex.Message);
            }

        }

        /// <summary>
        /// DBNull input is sent as { "" }, and any other value must be an object[]; connection
        /// failures and timeouts are not retried and surface with the inactivity message.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] oDataIN;
            if (pDataIN is DBNull)
                oDataIN = new Object[] { "" };
            else
                oDataIN = (Object[])pDataIN;

            try
            {
                object[] dataOUT;
                int valorRetornar = com.Generic(oDataIN, out dataOUT);
                pDataOUT = dataOUT;
                return valorRetornar;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException cex)
            { throw new COMException(cex.GetType().FullName + MensajeInactividad); }
            catch (TimeoutException tex)
            { throw new COMException(tex.GetType().FullName + MensajeInactividad); }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Rebuilds the channel from the saved address and service, then replays the saved login; a
        /// result of 1 throws a COMException carrying the login error, so the caller's repeat never
        /// runs. Because ProgramLogin catches connection errors itself, a second connection failure
        /// arrives here as that 1, not as an exception.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_direccion, g_servicio);
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
                throw new COMException(g_Txterror);
        }

        /// <summary>
        /// Saves the address and service and points com at a new channel from ServiceWrapper; it
        /// does not log in, and InicializaServer calls it and then ProgramLogin in that order.
        /// </summary>
        public void Set_Appserver(string direccion, string servicio)
        {
            g_direccion = direccion;
            g_servicio = servicio;
            com = new KactusDiscovery.ServiceWrapper<ServiceReference.IKNmNcrccWCF>(direccion, servicio).Channel;
        }

        /// <summary>
        /// Returns the server's date and time; from here on the wrappers separate type name and
        /// message with two spaces and do not retry, except EjecutarSQL.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException cex)
            { throw new COMException(cex.GetType().FullName + "  " + MensajeInactividad); }
            catch (TimeoutException tex)
            { throw new COMException(tex.GetType().FullName + "  " + MensajeInactividad); }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void ActualizarSalidas(String pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException cex)
            { throw new COMException(cex.GetType().FullName + "  " + MensajeInactividad); }
            catch (TimeoutException tex)
            { throw new COMException(tex.GetType().FullName + "  " + MensajeInactividad); }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// pArrPrograma must be an object[]; the cast is inside the try, so a wrong type reaches
        /// the caller as a COMException naming System.InvalidCastException.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] oParams = (Object[])pArrPrograma;
                object[] dataOUT;
                com.BuscarPathProgramaArreglo(oParams, pStParams, pStTipUsua, pStCodUsua, out dataOUT);
                pDataOUT = dataOUT;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException cex)
            { throw new COMException(cex.GetType().FullName + "  " + MensajeInactividad); }
            catch (TimeoutException tex)
            { throw new COMException(tex.GetType().FullName + "  " + MensajeInactividad); }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// pDataIN must be an object[]; the service's integer result is returned unchanged.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                object[] oParams = (Object[])pDataIN;
                return com.GenerarRMT(oParams);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException cex)
            { throw new COMException(cex.GetType().FullName + "  " + MensajeInactividad); }
            catch (TimeoutException tex)
            { throw new COMException(tex.GetType().FullName + "  " + MensajeInactividad); }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Same object[] requirement and error reporting as GenerarRMT, with nothing returned.
        /// </summary>
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                object[] oParams = (Object[])pDataIN;
                com.AsignaEmpresa(oParams);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException cex)
            { throw new COMException(cex.GetType().FullName + "  " + MensajeInactividad); }
            catch (TimeoutException tex)
            { throw new COMException(tex.GetType().FullName + "  " + MensajeInactividad); }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Reconnects and repeats once on a connection failure or timeout; the catch blocks cast
        /// pDataIN again because the variables declared inside the try are out of scope there.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT , out string pStError)
        {
            try
            {
                object[] oParams = (Object[])pDataIN;
                object[] dataOUT;
                int valorRetornar = com.EjecutarSQL(oParams, out dataOUT, out pStError);
                pDataOUT = dataOUT;
                return valorRetornar;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                object[] oParams = (Object[])pDataIN;
                object[] dataOUT;
                int valorRetornar = com.EjecutarSQL(oParams, out dataOUT, out pStError);
                pDataOUT = dataOUT;
                return valorRetornar;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                object[] oParams = (Object[])pDataIN;
                object[] dataOUT;
                int valorRetornar = com.EjecutarSQL(oParams, out dataOUT, out pStError);
                pDataOUT = dataOUT;
                return valorRetornar;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Aborts a faulted channel because WCF's Close throws on a faulted channel, and otherwise
        /// closes it gracefully; the cast expects the channel object to also implement
        /// IClientChannel and throws InvalidCastException otherwise.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                System.ServiceModel.IClientChannel channel = (System.ServiceModel.IClientChannel)com;
                if (channel.State == System.ServiceModel.CommunicationState.Faulted)
                    channel.Abort();
                else
                    channel.Close();
            }
        }
    }
}
