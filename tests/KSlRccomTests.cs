/*
 * Checks KSlRccom against the AppServer host over loopback net.tcp; xUnit makes a new instance per
 * test, so each test gets its own port, host and login as "ana", which Dispose closes again. The
 * AppServer keeps packets and ini values in static dictionaries that survive a host restart and
 * are shared by all tests, while user and company live per session and vanish with it. Tests that
 * restart the host store the new one in host so that Dispose closes the live one.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using Xunit;

namespace KSlRccomBD.Tests
{
    // Each test hosts the application server's stand-in on its own loopback port and goes through
    // KSlRccom as a MIDAS client does: Set_Appserver, ProgramLogin, then the call under test.
    public class KSlRccomTests : IDisposable
    {
        readonly int port = FreePort();
        readonly KSlRccom com = new KSlRccom();
        ServiceHost host;

        public KSlRccomTests()
        {
            host = AppServer.AppServer.Open(port);
            com.Set_Appserver("127.0.0.1", port.ToString());
            object dataOut;
            string error;
            // The result is not checked, but later asserts rely on "ana" being the session user,
            // since the AppServer refuses every call except ProgramLogin and BuscarFechaServidor
            // until a login.
            com.ProgramLogin(new object[] { "ana" }, out dataOut, out error);
        }

        public void Dispose()
        {
            com.Dispose();
            host.Close();
        }

        /// <summary>
        /// Binding to port 0 lets the OS pick an unused loopback port; the listener is stopped at
        /// once so that the AppServer or a test can bind that number next.
        /// </summary>
        static int FreePort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int free = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return free;
        }

        /// <summary>
        /// Sends packet as the delta for provider with no error limit (-1) and empty owner data;
        /// the AppServer stores it under the provider name.
        /// </summary>
        object Apply(string provider, byte[] packet)
        {
            int errorCount;
            object ownerData = "";
            return com.AS_ApplyUpdates(provider, packet, -1, out errorCount, ref ownerData);
        }

        /// <summary>
        /// Asks for all records (-1) with no command text; parameters goes by ref so that tests can
        /// see what KSlRccom hands back.
        /// </summary>
        object GetRecords(string provider, out int recsOut, ref object parameters)
        {
            object ownerData = "";
            return com.AS_GetRecords(provider, -1, out recsOut, 0, null, ref parameters, ref ownerData);
        }

        [Fact]
        public void SetAppserverConnectsToTheHostAndPortGiven()
        {
            // No one listens on a freshly probed port, so the expected exception shows that
            // Set_Appserver fails at once rather than on the first call.
            Assert.ThrowsAny<Exception>(() => new KSlRccom().Set_Appserver("127.0.0.1", FreePort().ToString()));
            KSlRccom other = new KSlRccom();
            other.Set_Appserver("127.0.0.1", port.ToString());
            // BuscarFechaServidor needs no login on the AppServer, so this client can call it
            // without ProgramLogin.
            other.BuscarFechaServidor();
            other.Dispose();
        }

        [Fact]
        public void BuscarFechaServidorReturnsTheServersDate()
        {
            DateTime before = DateTime.Now;
            Assert.InRange(com.BuscarFechaServidor(), before, DateTime.Now);
        }

        [Fact]
        public void ProgramLoginReturnsZeroAndTheServersData()
        {
            object dataOut;
            string error;
            Assert.Equal(0, com.ProgramLogin(new object[] { "luis" }, out dataOut, out error));
            Assert.Equal(new object[] { "luis" }, dataOut);
        }

        [Fact]
        public void ProgramLoginFailureReturnsOneAndTheErrorText()
        {
            object dataOut;
            string error;
            Assert.Equal(1, com.ProgramLogin(new object[] { "" }, out dataOut, out error));
            Assert.Equal("Usuario no indicado", error);

            // Restarting the host drops the session under KSlRccom; a login then is expected back
            // as 1 with some error text rather than as a COMException.
            host.Close();
            host = AppServer.AppServer.Open(port);
            Assert.Equal(1, com.ProgramLogin(new object[] { "ana" }, out dataOut, out error));
            Assert.NotEqual("", error);
        }

        [Fact]
        public void GetRecordsReturnsThePacketAndHandsParamsBackEmpty()
        {
            byte[] packet = { 1, 2, 3, 4 };
            Apply("clientes", packet);
            int recsOut;
            object parameters = new object[] { "p1" };
            Assert.Equal(packet, GetRecords("clientes", out recsOut, ref parameters));
            // The AppServer reports the packet's byte count as RecsOut, so four bytes give 4.
            Assert.Equal(4, recsOut);
            // The AppServer leaves Params as sent, so the empty string is what KSlRccom puts
            // there.
            Assert.Equal("", parameters);
        }

        [Fact]
        public void ApplyUpdatesTurnsTheServersNullIntoDBNull()
        {
            int errorCount;
            object ownerData = "";
            Assert.Equal(DBNull.Value, com.AS_ApplyUpdates("pedidos", new byte[] { 9 }, -1, out errorCount, ref ownerData));
            Assert.Equal(0, errorCount);
            int recsOut;
            object parameters = DBNull.Value;
            Assert.Equal(new byte[] { 9 }, GetRecords("pedidos", out recsOut, ref parameters));
        }

        [Fact]
        public void GetProviderNamesReturnsTheServersAnswer()
        {
            Apply("nombres", new byte[] { 5 });
            // The assert uses Contains, not equality, because the static packet store also holds
            // providers from other tests; the names come joined by commas in sorted order.
            Assert.Contains("nombres", ((string)com.AS_GetProviderNames()).Split(','));
        }

        [Fact]
        public void GetParamsReturnsTheServersAnswer()
        {
            object ownerData = "dueno";
            Assert.Equal("dueno", com.AS_GetParams("clientes", ref ownerData));
        }

        [Fact]
        public void RowRequestReturnsTheServersAnswer()
        {
            object ownerData = "";
            Assert.Equal(new byte[] { 7, 8 }, com.AS_RowRequest("clientes", new byte[] { 7, 8 }, 1, ref ownerData));
        }

        [Fact]
        public void DataRequestSendsDataAndDBNullAsEmptyItem()
        {
            Assert.Equal("a,b", com.AS_DataRequest("clientes", new object[] { "a", "b" }));
            Assert.Equal("", com.AS_DataRequest("clientes", DBNull.Value));
        }

        [Fact]
        public void ExecuteHandsParamsBack()
        {
            object parameters = "";
            object ownerData = "";
            com.AS_Execute("clientes", "DELETE", ref parameters, ref ownerData);
            Assert.Equal("DELETE", parameters);
        }

        [Fact]
        public void GenericReturnsItsCodeAndDataAndSendsDBNullAsEmptyItem()
        {
            object dataOut;
            Assert.Equal(2, com.Generic(new object[] { "x", "y" }, out dataOut));
            // The AppServer puts user and company ahead of the input: "ana" from the constructor's
            // login, then null because no company was chosen, then "x" and "y"; it returns the
            // input's item count.
            Assert.Equal(new object[] { "ana", null, "x", "y" }, dataOut);
            // DBNull.Value is expected to arrive as a one-item array holding an empty string: the
            // count is 1 and "" is the last item.
            Assert.Equal(1, com.Generic(DBNull.Value, out dataOut));
            Assert.Equal(new object[] { "ana", null, "" }, dataOut);
        }

        [Fact]
        public void AsignaEmpresaSetsTheSessionsCompany()
        {
            object dataOut;
            com.AsignaEmpresa(new object[] { "E01" });
            com.Generic(new object[0], out dataOut);
            Assert.Equal(new object[] { "ana", "E01" }, dataOut);
        }

        [Fact]
        public void ActualizarSalidasReachesTheServer()
        {
            // The AppServer runs in this process and logs each call to Console as operation, user
            // and arguments, so capturing Console.Out proves the call arrived; finally restores
            // the console.
            TextWriter console = Console.Out;
            StringWriter log = new StringWriter();
            Console.SetOut(log);
            try
            {
                com.ActualizarSalidas("KNMCONTR");
            }
            finally
            {
                Console.SetOut(console);
            }
            Assert.Contains("ActualizarSalidas ana KNMCONTR", log.ToString());
        }

        [Fact]
        public void BuscarPathProgramaArregloReturnsThePaths()
        {
            object dataOut;
            com.BuscarPathProgramaArreglo(new object[] { "KNMA", "KNMB" }, "/p", "U", "ana", out dataOut);
            Assert.Equal(new object[] { "KNMA.exe /p", "KNMB.exe /p" }, dataOut);
        }

        [Fact]
        public void GenerarRMTReturnsTheServersCode()
        {
            Assert.Equal(3, com.GenerarRMT(new object[] { 1, 2, 3 }));
        }

        [Fact]
        public void EjecutarSQLReturnsCodeDataAndError()
        {
            object dataOut;
            string error;
            Assert.Equal(0, com.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error));
            // Company is null because this test's session never called AsignaEmpresa.
            Assert.Equal(new object[] { null, "SELECT 1" }, dataOut);
            Assert.Equal(1, com.EjecutarSQL(new object[] { "" }, out dataOut, out error));
            Assert.Equal("Sentencia SQL vacia", error);
        }

        [Fact]
        public void AdministrarIniWritesAndReadsValues()
        {
            object dataOut;
            string error;
            // A first item of "W" stores item 3 under "item1/item2", here "RUTAS/TEMP"; any other
            // first item reads that key, and a key never written gives 1 with the key in the
            // error.
            Assert.Equal(0, com.AdministrarIni(new object[] { "W", "RUTAS", "TEMP", "/tmp" }, out dataOut, out error));
            Assert.Equal(0, com.AdministrarIni(new object[] { "R", "RUTAS", "TEMP" }, out dataOut, out error));
            Assert.Equal(new object[] { "/tmp" }, dataOut);
            Assert.Equal(1, com.AdministrarIni(new object[] { "R", "RUTAS", "NADA" }, out dataOut, out error));
            Assert.Equal("Clave no escrita: RUTAS/NADA", error);
        }

        [Fact]
        public void DroppedSessionIsReopenedAndTheCallAnswered()
        {
            // The packet lands in the AppServer's static store, so it is still there after the
            // restart below.
            Apply("reconexion", new byte[] { 4, 2 });
            host.Close();
            host = AppServer.AppServer.Open(port);
            int recsOut;
            object parameters = "";
            // The new session has no user, and the AppServer refuses AS_GetRecords without one, so
            // getting the packet back requires that KSlRccom logged in again on the reopened
            // session.
            Assert.Equal(new byte[] { 4, 2 }, GetRecords("reconexion", out recsOut, ref parameters));

            // Mono reports a dropped session as a timeout: updates and SQL the server may have carried out are
            // not sent again, the caller is told and the session is re-opened for the next call.
            host.Close();
            host = AppServer.AppServer.Open(port);
            Assert.Contains("TimeoutException", Assert.Throws<COMException>(() => Apply("reconexion", new byte[] { 5 })).Message);
            // The result is still {4,2}, so the {5} update was not resent after the timeout.
            Assert.Equal(new byte[] { 4, 2 }, GetRecords("reconexion", out recsOut, ref parameters));

            host.Close();
            host = AppServer.AppServer.Open(port);
            object dataOut;
            string error;
            Assert.Contains("TimeoutException", Assert.Throws<COMException>(() => com.EjecutarSQL(new object[] { "SELECT 2" }, out dataOut, out error)).Message);
            // The same statement now succeeds, because the failed call left a reopened session
            // behind.
            Assert.Equal(0, com.EjecutarSQL(new object[] { "SELECT 2" }, out dataOut, out error));
        }

        [Fact]
        public void ServerFaultReachesTheCallerAsCOMException()
        {
            int recsOut;
            object parameters = "";
            COMException ex = Assert.Throws<COMException>(() => GetRecords("desconocido", out recsOut, ref parameters));
            Assert.Equal("Proveedor sin datos: desconocido", ex.Message);
        }

        [Fact]
        public void DisposeClosesTheChannel()
        {
            com.Dispose();
            // After Dispose, calls fail with a COMException whose message names
            // ObjectDisposedException.
            COMException ex = Assert.Throws<COMException>(() => com.BuscarFechaServidor());
            Assert.Contains("ObjectDisposedException", ex.Message);
        }
    }
}
