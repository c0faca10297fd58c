/*
 * Holds one download job's name, queue slot and megabytes left and total, plus a flag marking
 * whether the job has yet to be reported as new.
 */
namespace SABnzbdMonitor
{
    class SABnzbdJob
    {
        string _jobName;
        int _queueSlot;
        decimal _mbLeft;
        decimal _mbTotal;
        bool _newInQueue;

        // Constructor

        public SABnzbdJob(string JobName, int queueSlot, decimal mbLeft, decimal mbTotal)
        {
            _jobName = JobName;
            _queueSlot = queueSlot;
            _mbLeft = mbLeft;
            _mbTotal = mbTotal;
            // Every job starts flagged as new; the flag stays set until the queue's GetNewJobs
            // reports it.
            _newInQueue = true;
        }

        public string JobName
        { get { return _jobName; } }

        public bool NewInQueue
        {
            get { return _newInQueue; }
            set { _newInQueue = value; }
        }

        public int QueueSlot
        {
            get { return _queueSlot; }
            set { _queueSlot = value; }
        }

        public decimal MBLeft
        {
            get { return _mbLeft; }
            set { _mbLeft = value; }
        }

        public decimal MBTotal
        {
            get { return _mbTotal; }
            set { _mbTotal = value; }
        }
    }
}
