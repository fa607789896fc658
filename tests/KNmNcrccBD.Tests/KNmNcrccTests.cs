/*
 * Tests KNmNcrcc end to end against a ServidorKactus host running in the same process, checking
 * both return values and what the host writes to the console for each call. xUnit builds a new
 * instance for each test, so each test gets its own port, host and client, and Dispose tears them
 * down afterwards. Some tests stop or replace the host partway through to check how the client
 * behaves when its connection is lost.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KactusServer;
using KNmNcrccBD;
using Xunit;

namespace KNmNcrccBD.Tests
{
    public class KNmNcrccTests : IDisposable
    {
        private readonly string direccion;
        private ServiceHost host;
        private readonly KNmNcrcc servidor = new KNmNcrcc();

        public KNmNcrccTests()
        {
            // Binding to port 0 lets the system pick an unused port; the listener is stopped so
            // the ServiceHost can take that port.
            TcpListener libre = new TcpListener(IPAddress.Loopback, 0);
            libre.Start();
            direccion = "net.tcp://127.0.0.1:" + ((IPEndPoint)libre.LocalEndpoint).Port;
            libre.Stop();
            // Set_Appserver is given the same address and the service name the host appends, so
            // the client reaches this host.
            host = ServidorKactus.Abrir(direccion);
            servidor.Set_Appserver(direccion, "KNmNcrcc");
        }

        public void Dispose()
        {
            servidor.Dispose();
            // Abort tears the host down without waiting for open sessions, and it is used because
            // some tests have already aborted or replaced the host.
            host.Abort();
        }

        /// <summary>
        /// Console.Out is process-wide, so the host's log lines land in the captured writer; the
        /// finally block restores the previous writer even when the call throws.
        /// </summary>
        private static string Consola(Action llamada)
        {
            TextWriter anterior = Console.Out;
            StringWriter salida = new StringWriter();
            Console.SetOut(salida);
            try { llamada(); } finally { Console.SetOut(anterior); }
            return salida.ToString();
        }

        [Fact]
        public void ProgramLogin_AceptaUsuarioYRechazaUsuarioVacio()
        {
            object datos;
            string error;
            Assert.Equal(0, servidor.ProgramLogin(new object[] { "ana", "clave" }, out datos, out error));
            Assert.Equal(new object[] { "ana" }, (object[])datos);
            Assert.Equal(1, servidor.ProgramLogin(new object[] { "", "clave" }, out datos, out error));
            Assert.Equal("Usuario no valido", error);
            // With the host gone, ProgramLogin is expected to report failure through its return
            // value and error text rather than by throwing.
            host.Abort();
            Assert.Equal(1, servidor.ProgramLogin(new object[] { "ana", "clave" }, out datos, out error));
            Assert.NotEmpty(error);
        }

        [Fact]
        public void Generic_EnviaArregloYDBNullComoVacio()
        {
            object datos;
            Assert.Equal(2, servidor.Generic(new object[] { "uno", "dos" }, out datos));
            Assert.Equal(new object[] { "uno", "dos" }, (object[])datos);
            // The host echoes its input and returns its length, so 1 and {""} show that
            // DBNull.Value was sent as a one-element array holding an empty string.
            Assert.Equal(1, servidor.Generic(DBNull.Value, out datos));
            Assert.Equal(new object[] { "" }, (object[])datos);
        }

        [Fact]
        public void LlamadasDelServidor()
        {
            // The host returns its own DateTime.Now, and it runs in this process, so a one-minute
            // window on either side is enough.
            Assert.InRange(servidor.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
            // Void calls have no return value to check, so the test looks for the line the host
            // logs, which is the operation name followed by its arguments.
            Assert.Contains("ActualizarSalidas KNMNCRCC", Consola(() => servidor.ActualizarSalidas("KNMNCRCC")));
            Assert.Contains("AsignaEmpresa EMP01", Consola(() => servidor.AsignaEmpresa(new object[] { "EMP01" })));
            Assert.Equal(3, servidor.GenerarRMT(new object[] { "r1", "r2", "r3" }));

            object datos;
            servidor.BuscarPathProgramaArreglo(new object[] { "P1", "P2" }, "params", "A", "ana", out datos);
            // The host joins each program with the parameters, user type and user code using "/",
            // giving one path per input element.
            Assert.Equal(new object[] { "P1/params/A/ana", "P2/params/A/ana" }, (object[])datos);

            string error;
            Assert.Equal(0, servidor.EjecutarSQL(new object[] { "SELECT 1" }, out datos, out error));
            Assert.Equal(new object[] { "SELECT 1" }, (object[])datos);
        }

        [Fact]
        public void Proveedores_AplicanYDevuelvenElPaquete()
        {
            object owner = null, parametros = DBNull.Value;
            int errores, registros;
            // The host returns null, and it reaches the caller as DBNull.Value.
            Assert.Equal(DBNull.Value, servidor.AS_ApplyUpdates("Empleados", new byte[] { 1, 2, 3 }, 0, out errores, ref owner));
            Assert.Equal(0, errores);
            // The bytes stored by AS_ApplyUpdates come back for the same provider, even with a
            // null command text, and the host always reports one record.
            Assert.Equal(new byte[] { 1, 2, 3 }, servidor.AS_GetRecords("Empleados", -1, out registros, 0, null, ref parametros, ref owner));
            Assert.Equal(1, registros);
            Assert.Equal("", parametros);
            parametros = new object[] { "p" };
            servidor.AS_GetRecords("Empleados", -1, out registros, 0, "", ref parametros, ref owner);
            // Whether DBNull or a one-element array was sent, parametros comes back as an empty
            // string.
            Assert.Equal("", parametros);
            // Contains is used rather than Equal because the host's provider table is static and
            // is shared by every host opened in the process.
            Assert.Contains("Empleados", ((string)servidor.AS_GetProviderNames()).Split(','));

            owner = "dueño";
            Assert.Equal("dueño", servidor.AS_GetParams("Empleados", ref owner));
            Assert.Equal("fila", servidor.AS_RowRequest("Empleados", "fila", 0, ref owner));
            Assert.Equal(2, servidor.AS_DataRequest("Empleados", new object[] { "a", "b" }));
            // DBNull.Value is sent as a one-element array here as well, giving a count of 1.
            Assert.Equal(1, servidor.AS_DataRequest("Empleados", DBNull.Value));
            servidor.AS_Execute("Empleados", "DELETE FROM EMPLEADOS", ref parametros, ref owner);
            Assert.Equal("DELETE FROM EMPLEADOS", owner);
        }

        [Fact]
        public void ErrorDelServidor_LlegaComoCOMException()
        {
            object owner = null, parametros = DBNull.Value;
            int registros;
            // The host's FaultException for an unknown provider reaches the caller as a
            // COMException whose message still names the provider.
            COMException ex = Assert.Throws<COMException>(() => servidor.AS_GetRecords("Desconocido", -1, out registros, 0, "", ref parametros, ref owner));
            Assert.Contains("Desconocido", ex.Message);
        }

        [Fact]
        public void SesionCaida_ReconectaConElUltimoLogin()
        {
            object datos;
            string error;
            servidor.ProgramLogin(new object[] { "ana", "clave" }, out datos, out error);
            host.Close();
            // The new host is stored in the field so that Dispose aborts it rather than the closed
            // one.
            host = ServidorKactus.Abrir(direccion);
            int resultado = 1;
            // Capturing the console only around EjecutarSQL shows that the client logs in again
            // with the last user and password during that call, after its old session was lost.
            string consola = Consola(() => resultado = servidor.EjecutarSQL(new object[] { "SELECT 1" }, out datos, out error));
            Assert.Equal(0, resultado);
            Assert.Equal(new object[] { "SELECT 1" }, (object[])datos);
            Assert.Contains("ProgramLogin ana clave", consola);
        }

        [Fact]
        public void Dispose_CierraElCanal()
        {
            servidor.Dispose();
            object datos;
            // After Dispose, calls fail with COMException.
            Assert.Throws<COMException>(() => servidor.Generic(new object[] { "uno" }, out datos));
        }
    }
}
