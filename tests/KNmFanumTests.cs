using System;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using KNmFanumBD;
using StandIn;
using Xunit;

namespace KNmFanumBD.Tests
{
    /// <summary>
    /// Each test starts the stand-in application server on a free loopback port and logs in
    /// through KNmFanum as the Delphi client does.
    /// </summary>
    public class KNmFanumTests : IDisposable
    {
        private readonly int port;
        private ServiceHost host;

        public KNmFanumTests()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            host = AppServer.Start(port);
        }

        public void Dispose()
        {
            host.Abort();
        }

        [Fact]
        public void ProgramLoginAnswersTheServersDataOrTheReason()
        {
            KNmFanum fanum = new KNmFanum();
            fanum.Set_Appserver("127.0.0.1", port.ToString());
            object dataOut;
            string error;
            Assert.Equal(0, fanum.ProgramLogin(new object[] { "ana", "secreto" }, out dataOut, out error));
            Assert.Equal(new object[] { "ana" }, (object[])dataOut);
            Assert.Equal("", error);

            Assert.Equal(1, fanum.ProgramLogin(new object[] { "ana", "" }, out dataOut, out error));
            Assert.Equal("Usuario o contraseña vacíos", error);
        }
    }
}
