using System;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using KNmAntceBD;
using Xunit;

namespace KNmAntceBD.Tests
{
    /// <summary>
    /// Drives KNmAntce as the desktop program does, against the stand-in service hosted in-process.
    /// </summary>
    public class KNmAntceTests : IDisposable
    {
        readonly int port = FreePort();
        readonly ServiceHost host;
        readonly KNmAntce backEnd = new KNmAntce();

        public KNmAntceTests()
        {
            host = KNmAntceServer.Program.Open(port);
            backEnd.Set_Appserver("localhost", port.ToString());
        }

        public void Dispose()
        {
            backEnd.Dispose();
            host.Close();
        }

        static int FreePort()
        {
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
    }
}
