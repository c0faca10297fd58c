/*
 * Checks that SABnzbdJobQueue reports each job name once: GetNewJobs clears the pending names, and
 * adding a known name again, even with other figures or position, adds nothing new.
 */
using NUnit.Framework;

namespace SABnzbdMonitor.Tests
{
    [TestFixture]
    public class SABnzbdJobQueueTests
    {
        [Test]
        public void NewJobIsReportedOnceAndKnownJobOnlyUpdates()
        {
            SABnzbdJobQueue jobQueue = new SABnzbdJobQueue();

            jobQueue.AddJobToQueue("first", 1, 10m, 20m);
            Assert.IsTrue(jobQueue.NewJobsInQueue);
            CollectionAssert.AreEqual(new string[] { "first" }, jobQueue.GetNewJobs());
            Assert.IsFalse(jobQueue.NewJobsInQueue);

            jobQueue.AddJobToQueue("first", 1, 5m, 20m);
            jobQueue.AddJobToQueue("second", 2, 30m, 30m);
            CollectionAssert.AreEqual(new string[] { "second" }, jobQueue.GetNewJobs());

            jobQueue.AddJobToQueue("second", 1, 25m, 30m);
            Assert.IsFalse(jobQueue.NewJobsInQueue);
            Assert.IsEmpty(jobQueue.GetNewJobs());
        }
    }
}
