using System.IO;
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
                poller.SABStatusChangeEvent += delegate { polled.Set(); };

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

                poller.PauseSABnzdb();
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
            using (StubServer server = new StubServer("350 700 First.Job\n", "user", "secret"))
            {
                Poller poller = server.NewPoller();
                poller.DaemonUsername = "user";
                poller.DaemonPassword = "wrong";
                poller.PollSABnzbd();
                Assert.AreEqual(SABStatus.STATUS_WRONGLOGIN, poller.DaemonStatus);

                poller.DaemonPassword = "secret";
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
            poller.DaemonAddress = "http://localhost:" + StubServer.FreePort() + "/";

            poller.PollSABnzbd();
            Assert.AreEqual(SABStatus.STATUS_NOTRUNNING, poller.DaemonStatus);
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
