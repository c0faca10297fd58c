using System;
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
                // Timeout is in milliseconds and is applied to sends, and to the connect, which
                // is abandoned when it has not completed in that time.
                tcpingSocket.SendTimeout = Timeout;
                IAsyncResult connect = tcpingSocket.BeginConnect(Host, Port, null, null);
                if (!connect.AsyncWaitHandle.WaitOne(Timeout))
                    return false;
                tcpingSocket.EndConnect(connect);
            }
            catch
            {
                // All exceptions are reported as unreachable, with no detail passed to the caller.
                return false;
            }
            finally
            {
                // The connection was only a test, so it is closed either way.
                tcpingSocket.Close();
            }

            return true;
        }

    }
}
