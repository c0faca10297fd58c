/*
 * Keeps the jobs seen so far, keyed by job name, and notes when an unseen name arrives.
 * AddJobToQueue inserts a new job or refreshes an existing one's slot and sizes; GetNewJobs then
 * hands back each job still flagged new and clears every flag, so each name is reported once.
 */
using System.Collections.Generic;

namespace SABnzbdMonitor
{
    class SABnzbdJobQueue
    {
        Dictionary<string, SABnzbdJob> _jobs;
        bool _newJobsInQueue;

        public bool NewJobsInQueue
        {
            get { return _newJobsInQueue; }
            set { _newJobsInQueue = false; }
        }

        public SABnzbdJobQueue()
        {
            _jobs = new Dictionary<string, SABnzbdJob>();
            _newJobsInQueue = false;
        }

        public void AddJobToQueue(string jobName, int queueSlot, decimal mbLeft, decimal mbTotal)
        {
            if (!_jobs.ContainsKey(jobName))
            {
                SABnzbdJob sabnzbdJob = new SABnzbdJob(jobName, queueSlot, mbLeft, mbTotal);
                _jobs.Add(jobName, sabnzbdJob);
                _newJobsInQueue = true;
            }
            else
            {
                // A name already present is updated in place and keeps its flag, so it is not
                // reported as new again.
                _jobs[jobName].QueueSlot = queueSlot;
                _jobs[jobName].MBLeft = mbLeft;
                _jobs[jobName].MBTotal = mbTotal;
            }
        }

        public string[] GetNewJobs()
        {
            List<string> NewJobs = new List<string>();

            foreach (KeyValuePair<string, SABnzbdJob> jobEntry in _jobs)
            {
                if (jobEntry.Value.NewInQueue)
                {
                    NewJobs.Add(jobEntry.Key);
                    jobEntry.Value.NewInQueue = false;
                }
            }

            _newJobsInQueue = false;

            return NewJobs.ToArray();
        }
    }
}
