using System;
using System.IO;
using System.Reflection;
using NUnit.Framework;

namespace SABnzbdMonitor.Tests
{
    /// <summary>
    /// The tooltip and balloon texts, through Program's own formatting with its static poller set.
    /// </summary>
    [TestFixture]
    public class TrayTextTests
    {
        const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Static;

        static string Call(string method, params object[] args)
        {
            return (string)typeof(Program).GetMethod(method, Private).Invoke(null, args);
        }

        static void SetPoller(Poller poller)
        {
            typeof(Program).GetField("poller", Private).SetValue(null, poller);
        }

        [TearDown]
        public void TearDown()
        {
            SetPoller(null);
        }

        [Test]
        public void TokensGiveThePolledFigures()
        {
            using (StubServer server = new StubServer("512 2048 First.Job\n0 1024 Second.Job\n"))
            {
                Poller poller = server.NewPoller();
                poller.PollSABnzbd();
                SetPoller(poller);

                // CURRENTDONE is 2048 − 512 = 1536 MB, shown as 1.50GB, and TOTALTOTAL is 2048 +
                // 1024 = 3072 MB, shown as 3.00GB; tokens match regardless of case.
                Assert.AreEqual("First.Job: 1.50GB of 2.00GB, 3.00GB @ 750.00KB/s, 2 jobs", Call("FormatBalloonPopup", "[!CURRENTNAME]: [!CURRENTDONE] of [!CURRENTTOTAL], [!TOTALTOTAL] @ [!DOWNLOADSPEED], [!jobsinqueue] [!JOBJOBS]"));
                // 512 MB left at 750 KB/s.
                Assert.AreEqual("done at " + poller.LastPoll.AddSeconds(512 * 1024 / 750.0), Call("FormatToolTip", "done at [!TOTALFINISH]"));
                Assert.AreEqual("New:\nFirst.Job\nSecond.Job.", Call("FormatBalloonPopup", "New:[!NEWLINE][!NEWJOBS]."));
                // In a tooltip here, [!NEWLINE] and [!NEWJOBS] give nothing, and an unknown token
                // stays as written.
                Assert.AreEqual("New: [!NOSUCH]", Call("FormatToolTip", "New:[!NEWLINE] [!NOSUCH][!NEWJOBS]"));

                File.WriteAllText(server.QueueFile, "512 2048 First.Job\n");
                poller.PauseSABnzbd();
                // Paused with one job, the word is singular and the finish time never.
                Assert.AreEqual("1 job, finish never", Call("FormatToolTip", "[!JOBSINQUEUE] [!JOBJOBS], finish [!TOTALFINISH]"));
            }
        }

        [Test]
        public void EveryTokenIsErrorWithoutPoller()
        {
            Assert.AreEqual("ERROR ERROR", Call("FormatBalloonPopup", "[!CURRENTNAME] [!NOSUCH]"));
        }

        [Test]
        public void DataSizesArePromotedToTheLargerUnit()
        {
            Type units = typeof(Program).GetNestedType("DataSizeUnits", BindingFlags.NonPublic);
            object mb = Enum.Parse(units, "MB");
            object kb = Enum.Parse(units, "KB");

            // A value moves to the larger unit only above 1024: 2048 MB becomes 2GB, while exactly
            // 1024 MB and 512 KB stay as they are.
            Assert.AreEqual("2GB", Call("ConvertDataSizeUnit", 2048m, mb, mb, true, true));
            Assert.AreEqual("512KB", Call("ConvertDataSizeUnit", 512m, kb, kb, true, true));
            Assert.AreEqual("1024MB", Call("ConvertDataSizeUnit", 1024m, mb, mb, true, true));
        }
    }
}
