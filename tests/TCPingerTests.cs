using System.Net;
using System.Net.Sockets;
using NUnit.Framework;

namespace SABnzbdMonitor.Tests
{
    [TestFixture]
    public class TCPingerTests
    {
        [Test]
        public void ClosesTheConnectionItOpened()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();

            Assert.IsTrue(new TCPinger().TCPing("localhost", ((IPEndPoint)listener.LocalEndpoint).Port, 2000));
            using (Socket accepted = listener.AcceptSocket())
            {
                // Nothing to read and the end of the stream: the pinger has closed its side.
                accepted.ReceiveTimeout = 2000;
                Assert.AreEqual(0, accepted.Receive(new byte[1]));
            }
            listener.Stop();
        }
    }
}
