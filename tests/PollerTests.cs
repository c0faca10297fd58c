using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using NUnit.Framework;

namespace SABnzbdMonitor.Tests
{
    [TestFixture]
    public class PollerTests
    {
        [Test]
        public void ParsesDownloadingQueueThenIdleWhenItEmpties()
        {
            using (StubServer server = new StubServer("350 700 First.Job\n1200.5 1200.5 Second Job\n"))
            {
                Poller poller = server.NewPoller();

                poller.PollSABnzbd();
                Assert.AreEqual(SABStatus.STATUS_DOWNLOADING, poller.DaemonStatus);
                Assert.IsFalse(poller.PausedDownload);
                Assert.AreEqual(750m, poller.DownloadSpeed);
                Assert.AreEqual(1550.5m, poller.TotalDownloadMBLeft);
                Assert.AreEqual(1900.5m, poller.TotalDownloadMBTotal);
                Assert.AreEqual(2, poller.JobsInQueue);
                // The current download is the first job in the file.
                Assert.AreEqual("First.Job", poller.CurrentDownloadName);
                Assert.AreEqual(350m, poller.CurrentDownloadMBLeft);
                Assert.AreEqual(700m, poller.CurrentDownloadMBTotal);

                File.WriteAllText(server.QueueFile, "");
                poller.PollSABnzbd();
                Assert.AreEqual(SABStatus.STATUS_IDLE, poller.DaemonStatus);
                Assert.AreEqual(0, poller.JobsInQueue);
                Assert.AreEqual(0m, poller.DownloadSpeed);
            }
        }

        [Test]
        public void TimerPollsByItself()
        {
            using (StubServer server = new StubServer("350 700 First.Job\n"))
            {
                Poller poller = server.NewPoller();
                ManualResetEvent polled = new ManualResetEvent(false);
                // Nothing in this test calls PollSABnzbd, so the event can only come from a poll
                // the interval starts.
                poller.SABStatusChangeEvent += delegate { polled.Set(); };

                // Setting PollInterval is expected to start polling by itself; the 3 s wait allows
                // about ten 300 ms intervals.
                poller.PollInterval = 300;
                Assert.IsTrue(polled.WaitOne(3000));
                Assert.AreEqual(SABStatus.STATUS_DOWNLOADING, poller.DaemonStatus);
            }
        }

        [Test]
        public void PauseThenResume()
        {
            using (StubServer server = new StubServer("350 700 First.Job\n"))
            {
                Poller poller = server.NewPoller();

                poller.PauseSABnzbd();
                Assert.AreEqual(SABStatus.STATUS_PAUSED, poller.DaemonStatus);
                Assert.IsTrue(poller.PausedDownload);

                poller.ResumeSABnzbd();
                Assert.AreEqual(SABStatus.STATUS_DOWNLOADING, poller.DaemonStatus);
                Assert.IsFalse(poller.PausedDownload);
            }
        }

        [Test]
        public void WrongLoginAndWrongApiKey()
        {
            // "&" is an ordinary character in a password, and must reach the server as one.
            using (StubServer server = new StubServer("350 700 First.Job\n", "user", "se&cret"))
            {
                Poller poller = server.NewPoller();
                poller.DaemonUsername = "user";
                poller.DaemonPassword = "wrong";
                poller.PollSABnzbd();
                Assert.AreEqual(SABStatus.STATUS_WRONGLOGIN, poller.DaemonStatus);

                poller.DaemonPassword = "se&cret";
                poller.DaemonAPIKey = "wrong";
                poller.PollSABnzbd();
                Assert.AreEqual(SABStatus.STATUS_ERRORPOLLING, poller.DaemonStatus);

                poller.DaemonAPIKey = StubServer.APIKey;
                poller.PollSABnzbd();
                Assert.AreEqual(SABStatus.STATUS_DOWNLOADING, poller.DaemonStatus);
            }
        }

        [Test]
        public void NotRunningWhenNothingListens()
        {
            Poller poller = new Poller();
            // FreePort releases the port it finds, so nothing listens there and the connection is
            // refused.
            poller.DaemonAddress = "http://localhost:" + StubServer.FreePort() + "/";

            poller.PollSABnzbd();
            Assert.AreEqual(SABStatus.STATUS_NOTRUNNING, poller.DaemonStatus);
        }

        [Test]
        public void ErrorPollingWhenTheReplyLacksAnElement()
        {
            int port = StubServer.FreePort();
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://localhost:" + port + "/");
            listener.Start();
            // Answers one request only, with a queue that has paused but none of the figures; the
            // poller must report ERRORPOLLING and still raise its event.
            listener.BeginGetContext(delegate(IAsyncResult result)
            {
                HttpListenerResponse response = listener.EndGetContext(result).Response;
                byte[] body = Encoding.UTF8.GetBytes("<queue><paused>False</paused></queue>");
                response.OutputStream.Write(body, 0, body.Length);
                response.Close();
            }, null);
            Poller poller = new Poller();
            poller.DaemonAddress = "localhost:" + port;
            bool raised = false;
            poller.SABStatusChangeEvent += delegate { raised = true; };

            poller.PollSABnzbd();
            Assert.AreEqual(SABStatus.STATUS_ERRORPOLLING, poller.DaemonStatus);
            Assert.IsTrue(raised);
            listener.Close();
        }

        [Test]
        public void AddressWithoutPortIsTaken()
        {
            Poller poller = new Poller();

            Assert.DoesNotThrow(delegate { poller.DaemonAddress = "localhost"; });
            // A bare host name is expected to come back with the scheme and a trailing slash
            // added.
            Assert.AreEqual("http://localhost/", poller.DaemonAddress);
        }

        [Test]
        public void ShutdownStopsTheServer()
        {
            using (StubServer server = new StubServer(""))
            {
                Poller poller = server.NewPoller();

                poller.ShutdownSABnzbd();
                Assert.IsTrue(server.HasExited(5000));

                poller.PollSABnzbd();
                Assert.AreEqual(SABStatus.STATUS_NOTRUNNING, poller.DaemonStatus);
            }
        }

        [Test]
        public void NewJobsAreReportedOnce()
        {
            using (StubServer server = new StubServer("350 700 First.Job\n100 100 Second.Job\n"))
            {
                Poller poller = server.NewPoller();

                poller.PollSABnzbd();
                // The poller keeps the names it has seen between polls: both jobs are new at
                // first, none on the next poll, then only the appended one.
                Assert.IsTrue(poller.NewJobsInQueue);
                CollectionAssert.AreEqual(new string[] { "First.Job", "Second.Job" }, poller.NewJobs);

                poller.PollSABnzbd();
                Assert.IsFalse(poller.NewJobsInQueue);
                Assert.IsEmpty(poller.NewJobs);

                File.AppendAllText(server.QueueFile, "50 50 Third.Job\n");
                poller.PollSABnzbd();
                Assert.IsTrue(poller.NewJobsInQueue);
                CollectionAssert.AreEqual(new string[] { "Third.Job" }, poller.NewJobs);
            }
        }
    }
}
