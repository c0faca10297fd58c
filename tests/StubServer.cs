using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;

namespace SABnzbdMonitor.Tests
{
    /// <summary>
    /// Runs the SABnzbd stand-in (stubs/) on a free port for one test, its queue in a temp file.
    /// </summary>
    class StubServer : IDisposable
    {
        public const string APIKey = "test-key";

        Process _process;
        public int Port;
        public string QueueFile;

        /// <summary>
        /// When login is given, it is a username and password placed after the stub's other
        /// arguments. When none is given, string.Join adds nothing.
        /// </summary>
        public StubServer(string queue, params string[] login)
        {
            Port = FreePort();
            QueueFile = Path.GetTempFileName();
            File.WriteAllText(QueueFile, queue);

            string stubExe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../stubs/bin/SABnzbdStub.exe");
            // The arguments are port, key, queue file and then 750, which the pollers report as
            // the speed in KB/s.
            ProcessStartInfo startInfo = new ProcessStartInfo("mono", string.Format("\"{0}\" {1} {2} \"{3}\" 750 {4}", stubExe, Port, APIKey, QueueFile, string.Join(" ", login)));
            startInfo.UseShellExecute = false;
            startInfo.RedirectStandardOutput = true;
            _process = Process.Start(startInfo);
            // The stand-in writes its first line once it listens.
            _process.StandardOutput.ReadLine();
        }

        public static int FreePort()
        {
            // Port 0 lets the system pick an unused loopback port. The listener is stopped so the
            // caller can bind that port.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public Poller NewPoller()
        {
            Poller poller = new Poller();
            poller.DaemonAddress = "localhost:" + Port;
            poller.DaemonAPIKey = APIKey;
            return poller;
        }

        public bool HasExited(int milliseconds)
        {
            return _process.WaitForExit(milliseconds);
        }

        /// <summary>
        /// This can run twice, as TrayTests does. Kill happens only while the process is running,
        /// and File.Delete doesn't throw for a file that is already gone.
        /// </summary>
        public void Dispose()
        {
            if (!_process.HasExited)
                _process.Kill();
            // The stub must exit before its queue file is deleted.
            _process.WaitForExit();
            File.Delete(QueueFile);
        }
    }
}
