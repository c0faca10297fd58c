// Stand-in for the SABnzbd server, for running and testing SABnzbd Monitor where no SABnzbd can
// be had. It serves only the API calls that the monitor's Poller makes:
//   /sabnzbd/api?mode=qstatus&output=xml, mode=pause, mode=resume and mode=shutdown,
// checking apikey and, when started with them, ma_username and ma_password.
// The queue is read from the queue file at each request, one job a line: "MBLEFT MB NAME".
//
// Usage: mono SABnzbdStub.exe PORT APIKEY QUEUEFILE KBPERSEC [USERNAME PASSWORD]
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using System.Xml;

namespace SABnzbdStub
{
    static class Program
    {
        static string _apiKey;
        static string _queueFile;
        static decimal _kbPerSec;
        static string _username = "";
        static string _password = "";
        static bool _paused = false;

        static int Main(string[] args)
        {
            if (args.Length != 4 && args.Length != 6)
            {
                Console.Error.WriteLine("Usage: mono SABnzbdStub.exe PORT APIKEY QUEUEFILE KBPERSEC [USERNAME PASSWORD]");
                return 2;
            }
            _apiKey = args[1];
            _queueFile = args[2];
            _kbPerSec = decimal.Parse(args[3], CultureInfo.InvariantCulture);
            if (args.Length == 6)
            {
                _username = args[4];
                _password = args[5];
            }

            // HttpListener reads its connections asynchronously, so a connection that is opened
            // and left idle (the monitor's TCP ping) does not hold up the requests on others.
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://localhost:" + int.Parse(args[0]) + "/");
            listener.Start();
            Console.WriteLine("SABnzbd stand-in listening on http://localhost:" + args[0] + "/");

            bool running = true;
            while (running)
            {
                running = Answer(listener.GetContext());
            }
            listener.Close();
            return 0;
        }

        /// <summary>
        /// Answers one request; returns false once the server has been told to shut down.
        /// </summary>
        static bool Answer(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            string reply;
            string contentType = "text/plain";
            bool running = true;

            if (request.Url.AbsolutePath.TrimEnd('/') != "/sabnzbd/api")
            {
                context.Response.StatusCode = 404;
                reply = "Not found\n";
            }
            else if (_username != "" && (request.QueryString["ma_username"] != _username || request.QueryString["ma_password"] != _password))
            {
                contentType = "text/html";
                reply = "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<html xmlns=\"http://www.w3.org/1999/xhtml\">\n<head><title>Login</title></head>\n<body>\n<form method=\"post\" action=\"/sabnzbd/\">\n<p>Username <input type=\"text\" name=\"ma_username\" /></p>\n<p>Password <input type=\"password\" name=\"ma_password\" /></p>\n<p><input type=\"submit\" value=\"Login\" /></p>\n</form>\n</body>\n</html>\n";
            }
            else if (request.QueryString["apikey"] != _apiKey)
            {
                reply = "error: API Key Incorrect\n";
            }
            else
            {
                switch (request.QueryString["mode"])
                {
                    case "qstatus":
                        contentType = "text/xml";
                        reply = QueueStatus();
                        break;
                    case "pause":
                        _paused = true;
                        reply = "ok\n";
                        break;
                    case "resume":
                        _paused = false;
                        reply = "ok\n";
                        break;
                    case "shutdown":
                        running = false;
                        reply = "ok\n";
                        break;
                    default:
                        reply = "error: not implemented\n";
                        break;
                }
            }

            byte[] body = new UTF8Encoding(false).GetBytes(reply);
            context.Response.ContentType = contentType + "; charset=utf-8";
            context.Response.ContentLength64 = body.Length;
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
            return running;
        }

        /// <summary>
        /// The qstatus XML, computed from the queue file as it is now.
        /// </summary>
        static string QueueStatus()
        {
            // Name, MB left and MB of each job, first job first.
            List<Tuple<string, decimal, decimal>> jobs = new List<Tuple<string, decimal, decimal>>();
            decimal mbLeft = 0.0m;
            decimal mb = 0.0m;

            if (File.Exists(_queueFile))
            {
                foreach (string line in File.ReadAllLines(_queueFile))
                {
                    string[] job = line.Trim().Split(new char[] { ' ', '\t' }, 3, StringSplitOptions.RemoveEmptyEntries);
                    if (job.Length == 3)
                    {
                        jobs.Add(Tuple.Create(job[2], decimal.Parse(job[0], CultureInfo.InvariantCulture), decimal.Parse(job[1], CultureInfo.InvariantCulture)));
                        mbLeft += jobs[jobs.Count - 1].Item2;
                        mb += jobs[jobs.Count - 1].Item3;
                    }
                }
            }

            // Free space in GB of the disk this runs on, for both the incomplete and complete
            // folders.
            decimal freeGB = new DriveInfo(Environment.CurrentDirectory).AvailableFreeSpace / 1073741824.0m;

            StringBuilder xml = new StringBuilder();
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            settings.OmitXmlDeclaration = true;
            using (XmlWriter writer = XmlWriter.Create(xml, settings))
            {
                writer.WriteStartElement("queue");
                writer.WriteElementString("paused", _paused ? "True" : "False");
                writer.WriteElementString("kbpersec", Number(!_paused && mbLeft > 0.0m ? _kbPerSec : 0.0m));
                writer.WriteElementString("mbleft", Number(mbLeft));
                writer.WriteElementString("mb", Number(mb));
                writer.WriteElementString("noofslots", jobs.Count.ToString(CultureInfo.InvariantCulture));
                writer.WriteElementString("diskspace1", Number(freeGB));
                writer.WriteElementString("diskspace2", Number(freeGB));
                writer.WriteStartElement("jobs");
                foreach (Tuple<string, decimal, decimal> job in jobs)
                {
                    writer.WriteStartElement("job");
                    writer.WriteElementString("filename", job.Item1);
                    writer.WriteElementString("mbleft", Number(job.Item2));
                    writer.WriteElementString("mb", Number(job.Item3));
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
                writer.WriteEndElement();
            }
            return "<?xml version=\"1.0\" encoding=\"UTF-8\" ?>\n" + xml.ToString() + "\n";
        }

        static string Number(decimal value)
        {
            return value.ToString("0.00", CultureInfo.InvariantCulture);
        }
    }
}
