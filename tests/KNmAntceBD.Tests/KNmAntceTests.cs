using System;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using Xunit;

namespace KNmAntceBD.Tests
{
    /// <summary>
    /// Drives KNmAntce as the desktop program does, against the stand-in service hosted in-process.
    /// </summary>
    public class KNmAntceTests : IDisposable
    {
        /// <summary>
        /// Field initializers run before the constructor, so the port is chosen before the host
        /// opens on it.
        /// </summary>
        readonly int port = FreePort();
        ServiceHost host;
        readonly KNmAntce backEnd = new KNmAntce();

        public KNmAntceTests()
        {
            host = KNmAntceServer.Program.Open(port);
            backEnd.Set_Appserver("localhost", port.ToString());
        }

        public void Dispose()
        {
            // The client channel is closed while the host is still open, and only then is the host
            // closed.
            backEnd.Dispose();
            host.Close();
        }

        static int FreePort()
        {
            // Port 0 makes the system pick a free loopback port, and the listener is stopped at
            // once so the host can bind it.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        [Fact]
        public void ProgramLogin_AcceptsUserAndRefusesEmptyPassword()
        {
            object dataOut;
            string error;
            Assert.Equal(1, backEnd.ProgramLogin(new object[] { "ana", "" }, out dataOut, out error));
            Assert.Equal("Usuario o clave no válidos", error);

            Assert.Equal(0, backEnd.ProgramLogin(new object[] { "ana", "clave" }, out dataOut, out error));
            Assert.Equal(new object[] { "ana" }, (object[])dataOut);
            Assert.Equal("", error);
        }

        void Login()
        {
            object dataOut;
            string error;
            Assert.Equal(0, backEnd.ProgramLogin(new object[] { "ana", "clave" }, out dataOut, out error));
        }

        [Fact]
        public void EjecutarSQL_RunsForTheChosenCompanyAndReportsAnEmptyStatement()
        {
            Login();
            backEnd.AsignaEmpresa(new object[] { "01" });
            object dataOut;
            string error;
            Assert.Equal(0, backEnd.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error));
            Assert.Equal(new object[] { "SELECT 1", "ana", "01" }, (object[])dataOut);

            Assert.Equal(1, backEnd.EjecutarSQL(new object[] { "" }, out dataOut, out error));
            Assert.Equal("Sentencia vacía", error);
        }

        [Fact]
        public void Generic_SendsDBNullAsOneEmptyItem()
        {
            Login();
            object dataOut;
            Assert.Equal(1, backEnd.Generic(DBNull.Value, out dataOut));
            Assert.Equal("", ((object[])dataOut)[((object[])dataOut).Length - 1]);
        }

        [Fact]
        public void BuscarFechaServidor_ReturnsTheServerDate()
        {
            // No login is needed because this member does not call RequireLogin. Host and test
            // share a clock, so a minute each way is enough.
            Assert.InRange(backEnd.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void ActualizarSalidas_RecordsTheUserAndProgram()
        {
            Login();
            backEnd.ActualizarSalidas("NM_SALIDA");
            int recsOut;
            object parameters = DBNull.Value;
            object ownerData = null;
            object records = backEnd.AS_GetRecords("SALIDAS", -1, out recsOut, 0, "", ref parameters, ref ownerData);
            Assert.Contains("ana;NM_SALIDA", ((string)records).Split('\n'));
        }

        [Fact]
        public void BuscarPathProgramaArreglo_GivesOnePathPerProgram()
        {
            Login();
            object dataOut;
            backEnd.BuscarPathProgramaArreglo(new object[] { "NMA", "NMB" }, "", "U", "ana", out dataOut);
            Assert.Equal(new object[] { "NMA.exe", "NMB.exe" }, (object[])dataOut);
        }

        [Fact]
        public void GenerarRMT_ReturnsTheServerCount()
        {
            Login();
            Assert.Equal(2, backEnd.GenerarRMT(new object[] { "R1", "R2" }));
        }

        [Fact]
        public void ApplyUpdatesThenGetRecordsAndProviderNames()
        {
            Login();
            int errorCount;
            object ownerData = "owner";
            Assert.Equal(DBNull.Value, backEnd.AS_ApplyUpdates("EMPLEADOS", "1;Ana\n2;Luis", 0, out errorCount, ref ownerData));
            Assert.Equal(0, errorCount);

            int recsOut;
            object parameters = 5;
            // Count 1 keeps only the first record. Parameters goes in as 5 and comes back as "",
            // while ownerData is left unchanged.
            Assert.Equal("1;Ana", backEnd.AS_GetRecords("EMPLEADOS", 1, out recsOut, 0, null, ref parameters, ref ownerData));
            Assert.Equal(1, recsOut);
            Assert.Equal("", parameters);
            Assert.Equal("owner", ownerData);

            // Names are joined with commas in ordinal order, and other tests may have added
            // providers.
            Assert.Contains("EMPLEADOS", ((string)backEnd.AS_GetProviderNames()).Split(','));
        }

        [Fact]
        public void ParamsRowRequestDataRequestAndExecute()
        {
            Login();
            int errorCount;
            object ownerData = null;
            backEnd.AS_ApplyUpdates("CARGOS", "10;Jefe\n20;Analista", 0, out errorCount, ref ownerData);

            Assert.Equal(2, backEnd.AS_GetParams("CARGOS", ref ownerData));
            Assert.Equal("20;Analista", backEnd.AS_RowRequest("CARGOS", "20", 0, ref ownerData));
            // DBNull arrives as an empty data array, which joins to "", while a plain string is
            // rejected with InvalidCastException.
            Assert.Equal("", backEnd.AS_DataRequest("CARGOS", DBNull.Value));
            Assert.Throws<InvalidCastException>(() => backEnd.AS_DataRequest("CARGOS", "10"));

            object parameters = "";
            backEnd.AS_Execute("CARGOS", "10;Jefe", ref parameters, ref ownerData);
            Assert.Equal(1, parameters);
            Assert.Equal(1, backEnd.AS_GetParams("CARGOS", ref ownerData));
        }

        [Fact]
        public void EjecutarSQL_ReplaysTheLoginOnANewChannelAfterTheServerRestarts()
        {
            Login();
            // Reopening on the same port drops the old session and its user. A result of 0 with
            // "ana" shows KNmAntce opened a new channel and logged in again, since RequireLogin
            // would otherwise fault.
            host.Close();
            host = KNmAntceServer.Program.Open(port);
            object dataOut;
            string error;
            Assert.Equal(0, backEnd.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error));
            Assert.Equal("ana", ((object[])dataOut)[1]);
        }

        [Fact]
        public void ServerErrorsReachTheCallerAsCOMException()
        {
            object dataOut;
            string error;
            Assert.Equal("Sesión no iniciada",
                Assert.Throws<COMException>(() => backEnd.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error)).Message);
            int errorCount;
            object ownerData = null;
            Assert.Equal("Sesión no iniciada",
                Assert.Throws<COMException>(() => backEnd.AS_ApplyUpdates("CARGOS", "1", 0, out errorCount, ref ownerData)).Message);
        }

        [Fact]
        public void Dispose_ClosesTheChannelAndIgnoresANeverConnectedInstance()
        {
            // An instance that never got a server disposes without error.
            new KNmAntce().Dispose();
            backEnd.Set_Appserver("localhost", port.ToString());
            backEnd.Dispose();
            // This member needs no login, so the exception comes from the closed channel, and no
            // established connection to the port remains.
            Assert.Throws<COMException>(() => backEnd.BuscarFechaServidor());
            Assert.DoesNotContain(IPGlobalProperties.GetIPGlobalProperties().GetActiveTcpConnections(),
                c => c.RemoteEndPoint.Port == port && c.State == TcpState.Established);
        }
    }
}
