using System.Net.Sockets;

namespace SABnzbdMonitor
{
    class TCPinger
    {
        /// <summary>
        /// Returns true only if a TCP connection to Host:Port was opened. Any exception, such as
        /// DNS failure or refusal, gives false.
        /// </summary>
        public bool TCPing(string Host, int Port, int Timeout)
        {
            Socket tcpingSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.IP);

            try
            {
                // Timeout is in milliseconds and is applied to sends.
                tcpingSocket.SendTimeout = Timeout;
                tcpingSocket.Connect(Host, Port);
            }
            catch
            {
                // All exceptions are reported as unreachable, with no detail passed to the caller.
                return false;
            }

            return true;
        }

    }
}
