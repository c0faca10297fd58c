/*
 * Polls a SABnzbd daemon for queue status on a timer and exposes the parsed figures as read-only
 * properties. Each timer tick calls PollSABnzbd, which checks the daemon's TCP port, fetches the
 * qstatus XML over HTTP, fills the status fields and job queue, sets DaemonStatus, then raises
 * SABStatusChangeEvent. Pause and resume send their command and then poll at once so subscribers
 * see the new state; shutdown only sends its command. Callers set DaemonAddress, credentials and
 * the API key before the first tick, since every request URL is built from them at call time.
 */
using System;
using System.Net;
using System.Windows.Forms;
using System.Xml;

namespace SABnzbdMonitor
{
    public class Poller
    {
        // Define SABStatusChange event delegate
        public delegate void SABStatusChangeDelegate();

        // Define SABStatusChange event signature
        public event SABStatusChangeDelegate SABStatusChangeEvent; // event is of type SABStatusChangeDelegate

        #region "Declarations"
        // Timer
        System.Timers.Timer pollTimer;
        /// <summary>
        /// Milliseconds, as PollInterval takes them.
        /// </summary>
        int _pollInterval = 5000;

        // SABnzbd settings
        string _daemonAddress = "http://localhost:8080/";
        /// <summary>
        /// _daemonHost and _daemonPort are derived from DaemonAddress and used only for the TCP
        /// check; the defaults match the default address.
        /// </summary>
        string _daemonHost = "localhost";
        int _daemonPort = 8080;
        /// <summary>
        /// An empty username selects the request URLs without the ma_username and ma_password
        /// parameters.
        /// </summary>
        string _daemonUsername = "";
        string _daemonPassword = "";
        string _daemonAPIKey = "";

        // Private status variables
        bool _pausedDownload = false;
        /// <summary>
        /// Written by PollSABnzbd, which may run on a thread-pool thread from the timer, and read
        /// through the getters below without locking; _downloadSpeed holds the daemon's kbpersec
        /// value, the size fields its megabyte values.
        /// </summary>
        Decimal _downloadSpeed = 0.0m;
        Decimal _totalMbLeft = 0.0m;
        Decimal _totalMbTotal = 0.0m;
        int _queueSlots = 0;
        Decimal _freeIncomplete = 0.0m;
        Decimal _freeComplete = 0.0m;
        /// <summary>
        /// Updated only after a full successful parse, so during errors it keeps the time of the
        /// last good poll; before any poll it holds the construction time.
        /// </summary>
        DateTime _lastPoll = DateTime.Now;
        /// <summary>
        /// Stays idle until the first poll sets a real status.
        /// </summary>
        SABStatus _daemonStatus = SABStatus.STATUS_IDLE;

        // Current download status variables
        string _currentName = "";
        Decimal _currentMbLeft = 0.0m;
        Decimal _currentMbTotal = 0.0m;

        //Job queue
        SABnzbdJobQueue _jobQueue = new SABnzbdJobQueue();
        #endregion

        #region "Constructor"
        /// <summary>
        /// The timer is enabled at once, so the first automatic poll comes one interval (5000 ms by
        /// default) after construction; Elapsed fires on a thread-pool thread since no
        /// SynchronizingObject is set.
        /// </summary>
        public Poller()
        {
            pollTimer = new System.Timers.Timer();
            pollTimer.Elapsed += new System.Timers.ElapsedEventHandler(pollTimer_Elapsed);
            pollTimer.Interval = _pollInterval;
            pollTimer.Enabled = true;
        }
        #endregion

        #region "Properties"
        public string DaemonAddress
        {
            get { return _daemonAddress; }
            set
            {
                // Append "http://" if not prefixed
                if (!(value.StartsWith("http://", StringComparison.CurrentCultureIgnoreCase)))
                    _daemonAddress = "http://" + value;
                else
                    _daemonAddress = value;

                // Append "/" if the entire address does not end with "/"
                if (!_daemonAddress.EndsWith("/", StringComparison.CurrentCultureIgnoreCase))
                    _daemonAddress += "/";

                // Extract host and port
                // Uri gives HTTP's port 80 to an address without one.
                Uri daemonUri = new Uri(_daemonAddress);
                _daemonHost = daemonUri.Host;
                _daemonPort = daemonUri.Port;
            }
        }
        public string DaemonUsername
        {
            set { _daemonUsername = value; }
        }
        public string DaemonPassword
        {
            set { _daemonPassword = value; }
        }
        public string DaemonAPIKey
        {
            set { _daemonAPIKey = value; }
        }
        public int PollInterval
        {
            set
            {
                // Milliseconds, as the config's pollinterval gives them: 5000 is 5 seconds.
                _pollInterval = value;
                // Takes effect on the running timer; PollSABnzbd keeps this interval when it
                // re-enables the timer.
                pollTimer.Interval = _pollInterval;
            }
        }
        /**********************************************/
        public bool PausedDownload
        {
            get { return _pausedDownload; }
        }
        /**********************************************/
        public decimal DownloadSpeed
        {
            get { return _downloadSpeed; }
        }
        /**********************************************/
        public string CurrentDownloadName
        {
            get { return _currentName; }
        }
        /**********************************************/
        public decimal CurrentDownloadMBLeft
        {
            get { return _currentMbLeft; }
        }
        /**********************************************/
        public decimal CurrentDownloadMBTotal
        {
            get { return _currentMbTotal; }
        }
        /**********************************************/
        public decimal TotalDownloadMBLeft
        {
            get { return _totalMbLeft; }
        }
        /**********************************************/
        public decimal TotalDownloadMBTotal
        {
            get { return _totalMbTotal; }
        }
        /**********************************************/
        public int JobsInQueue
        {
            get { return _queueSlots; }
        }
        /**********************************************/
        public decimal HDFreeIncomplete
        {
            get { return _freeIncomplete; }
        }
        /**********************************************/
        public decimal HDFreeComplete
        {
            get { return _freeComplete; }
        }
        /**********************************************/
        public DateTime LastPoll
        {
            get { return _lastPoll; }
        }
        /**********************************************/
        public SABStatus DaemonStatus
        {
            get { return _daemonStatus; }
        }
        /**********************************************/
        public bool NewJobsInQueue
        {
            // Both accessors pass straight through to _jobQueue, which PollSABnzbd fills.
            get { return _jobQueue.NewJobsInQueue; }
            set { _jobQueue.NewJobsInQueue = value; }
        }
        /**********************************************/
        public string[] NewJobs
        {
            // Asks the job queue on every read; nothing is cached here.
            get { return _jobQueue.GetNewJobs(); }
        }
        #endregion

        #region "Methods"
        /// <summary>
        /// Runs on a thread-pool thread; PollSABnzbd disables the timer first so ticks stop while a
        /// poll with its 2000 ms timeouts is in progress.
        /// </summary>
        void pollTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            PollSABnzbd();
        }
        /**********************************************/
        public void PollSABnzbd()
        {
            // The TCP check runs first with a 2000 ms timeout; if it fails no HTTP request is made
            // and the status becomes STATUS_NOTRUNNING.
            TCPinger pinger = new TCPinger();
            // Marks a response that would not load as XML, reported as STATUS_ERRORPOLLING rather
            // than as a login or daemon-down state.
            bool fatalError = false;

            // Stop polling timer
            pollTimer.Enabled = false;

            // First we ping the SABnzbd box
            if (pinger.TCPing(_daemonHost, _daemonPort, 2000))
            {
                // HTTPRequest returns an empty string on a web error, which LoadXml then rejects,
                // so an unreachable API ends as STATUS_ERRORPOLLING.
                string HTTPresponse = "";
                XmlDocument xmlResponse = new XmlDocument();
                XmlNode node;
                // en-US parsing makes "1.5" read as one and a half even where the machine's
                // culture uses a decimal comma.
                System.Globalization.CultureInfo provider = new System.Globalization.CultureInfo("en-US");

                // Get SABnzbd status XML string
                if (_daemonUsername != "")
                    HTTPresponse = HTTPRequest(string.Format("{0}sabnzbd/api?mode=qstatus&output=xml&ma_username={1}&ma_password={2}&apikey={3}", _daemonAddress, Uri.EscapeDataString(_daemonUsername), Uri.EscapeDataString(_daemonPassword), _daemonAPIKey), 2000);
                else
                    HTTPresponse = HTTPRequest(string.Format("{0}sabnzbd/api?mode=qstatus&output=xml&apikey={1}", _daemonAddress, _daemonAPIKey), 2000);

                // Parse XML
                try
                {
                    xmlResponse.LoadXml(HTTPresponse);
                }
                catch
                {
                    fatalError = true;
                }

                // Process XML
                if (!fatalError)
                {
                    // Login error?
                    if (xmlResponse.GetElementsByTagName("form").Count > 0)
                    {
                        // Any form element in the XML is treated as a failed login; the queue is
                        // not parsed and the other fields keep their old values.
                        _daemonStatus = SABStatus.STATUS_WRONGLOGIN;
                    }
                    else
                    {
                        try
                        {
                            // Fields are assigned one by one, so a failure partway leaves earlier
                            // fields with new values and later ones with the previous poll's.
                            node = xmlResponse["queue"];

                            // Any missing element here makes node null and throws, as does an
                            // unparsable number; the catch below reports either as a polling error.
                            if (node["paused"].InnerText.ToLower() == "true") _pausedDownload = true; else _pausedDownload = false;
                            _downloadSpeed = decimal.Parse(node["kbpersec"].InnerText, provider);
                            _totalMbLeft = decimal.Parse(node["mbleft"].InnerText, provider);
                            _totalMbTotal = decimal.Parse(node["mb"].InnerText, provider);
                            _queueSlots = int.Parse(node["noofslots"].InnerText, provider);
                            _freeIncomplete = decimal.Parse(node["diskspace1"].InnerText, provider);
                            _freeComplete = decimal.Parse(node["diskspace2"].InnerText, provider);
                            // With noofslots 0 no jobs element is read; otherwise the first job
                            // child is taken as the current download.
                            if (_queueSlots >= 1)
                            {
                                // count numbers jobs from 1 in document order, e.g. three jobs are
                                // added at positions 1, 2 and 3.
                                int count = 1;
                                node = node["jobs"];
                                _currentName = node.FirstChild["filename"].InnerText;
                                _currentMbLeft = decimal.Parse(node.FirstChild["mbleft"].InnerText, provider);
                                _currentMbTotal = decimal.Parse(node.FirstChild["mb"].InnerText, provider);
                                // Each child of jobs is expected to hold filename, mbleft and mb;
                                // a missing one throws and ends the poll as STATUS_ERRORPOLLING.
                                foreach (XmlNode childNode in node.ChildNodes)
                                {
                                    _jobQueue.AddJobToQueue(childNode["filename"].InnerText, count, decimal.Parse(childNode["mbleft"].InnerText, provider), decimal.Parse(childNode["mb"].InnerText, provider));
                                    count++;
                                }
                            }
                            // After a full parse the time is stamped and the status chosen, with
                            // paused winning: paused with 120 MB left gives STATUS_PAUSED,
                            // unpaused with 120 MB gives STATUS_DOWNLOADING, unpaused with 0 MB
                            // gives STATUS_IDLE.
                            _lastPoll = System.DateTime.Now;

                            // Find the current status
                            if (_pausedDownload)
                                _daemonStatus = SABStatus.STATUS_PAUSED;
                            else if (_totalMbLeft > 0.0m)
                                _daemonStatus = SABStatus.STATUS_DOWNLOADING;
                            else
                                _daemonStatus = SABStatus.STATUS_IDLE;
                        }
                        catch
                        {
                            // Catches missing elements, null nodes and number format errors alike.
                            _daemonStatus = SABStatus.STATUS_ERRORPOLLING;
                        }
                    }
                }
                else
                {
                    _daemonStatus = SABStatus.STATUS_ERRORPOLLING;
                }

            }
            else
            {
                _daemonStatus = SABStatus.STATUS_NOTRUNNING;
            }

            // Raised after every poll whatever the outcome, on the calling thread, which is a
            // thread-pool thread when the timer drove the poll; UI subscribers must marshal to
            // their own thread.
            if (!(SABStatusChangeEvent == null)) //Checks for subscribers
            {
                SABStatusChangeEvent(); // Raises event
            }

            // Restart timer
            pollTimer.Enabled = true;
        }
        /**********************************************/
        public void PauseSABnzbd()
        {
            // Credentials go into the query only when a username is set, escaped with
            // Uri.EscapeDataString; the API key is inserted as is.
            string URL;
            if (_daemonUsername != "")
                URL = string.Format("{0}sabnzbd/api?mode=pause&ma_username={1}&ma_password={2}&apikey={3}", _daemonAddress, Uri.EscapeDataString(_daemonUsername), Uri.EscapeDataString(_daemonPassword), _daemonAPIKey);
            else
                URL = string.Format("{0}sabnzbd/api?mode=pause&apikey={1}", _daemonAddress, _daemonAPIKey);

            // A failed request returns an empty string, so it fails the "ok" test and shows the
            // message; the poll afterwards runs on the caller's thread and refreshes the status.
            if (!(HTTPRequest(URL, 2000).ToLower().StartsWith("ok")))
                MessageBox.Show("An error occured pausing SABnzbd");

            PollSABnzbd();
        }
        /**********************************************/
        public void ResumeSABnzbd()
        {
            string URL;
            if (_daemonUsername != "")
                URL = string.Format("{0}sabnzbd/api?mode=resume&ma_username={1}&ma_password={2}&apikey={3}", _daemonAddress, Uri.EscapeDataString(_daemonUsername), Uri.EscapeDataString(_daemonPassword), _daemonAPIKey);
            else
                URL = string.Format("{0}sabnzbd/api?mode=resume&apikey={1}", _daemonAddress, _daemonAPIKey);

            // Same check as pausing: any reply not starting with "ok", in any case, counts as
            // failure.
            if (!(HTTPRequest(URL, 2000).ToLower().StartsWith("ok")))
                MessageBox.Show("An error occured un-pausing SABnzbd");

            PollSABnzbd();
        }
        /**********************************************/
        public void ShutdownSABnzbd()
        {
            string URL;
            if (_daemonUsername != "")
                URL = string.Format("{0}sabnzbd/api?mode=shutdown&ma_username={1}&ma_password={2}&apikey={3}", _daemonAddress, Uri.EscapeDataString(_daemonUsername), Uri.EscapeDataString(_daemonPassword), _daemonAPIKey);
            else
                URL = string.Format("{0}sabnzbd/api?mode=shutdown&apikey={1}", _daemonAddress, _daemonAPIKey);

            // The reply is ignored and no poll follows, so the status changes only at the next
            // timer tick.
            HTTPRequest(URL, 2000);
        }
        /**********************************************/
        string HTTPRequest(string URL, int Timeout)
        {
            // Setup new HTTP request
            HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(URL);
            HttpWebResponse response = null;
            System.IO.StreamReader stream = null;
            // Returns the body as text, or an empty string when the request throws a WebException,
            // timeouts included; other exceptions propagate.
            string responseHTML = "";

            // Timeout is in milliseconds; every caller here passes 2000.
            request.Timeout = Timeout;
            request.Method = "GET";
            // A null proxy sends the request directly to the daemon, bypassing any system proxy
            // setting.
            request.Proxy = null;

            try
            {
                // Get response HTML
                response = (HttpWebResponse)request.GetResponse();
                System.IO.Stream receiveStream = response.GetResponseStream();
                // Encoding.Default decodes with the system's default encoding.
                stream = new System.IO.StreamReader(receiveStream, System.Text.Encoding.Default);
                responseHTML = stream.ReadToEnd();
            }
            catch (WebException)
            {
                // Webserver not responding
                // Just return empty string
            }
            finally
            {
                // Closing the response in finally releases the connection even when reading fails.
                if (!(response == null)) response.Close();
                if (!(stream == null)) stream.Close();
            }

            return responseHTML;
        }
        #endregion

    }

    #region "Enumerations"
    /// <summary>
    /// Daemon state set by PollSABnzbd: the first three come from a parsed queue, the rest from a
    /// login form, a failed parse or a failed TCP check.
    /// </summary>
    public enum SABStatus
    {
        STATUS_IDLE = 0,
        STATUS_DOWNLOADING = 1,
        STATUS_PAUSED = 2,
        STATUS_WRONGLOGIN = 3,
        STATUS_ERRORPOLLING = 4,
        STATUS_NOTRUNNING = 5
    }
    #endregion
}
