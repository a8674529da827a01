// Stands in for android.app.job: the JobScheduler keeps each job by id and runs it once its
// minimum latency has passed (or when the tester runs the jobs at once), on the main thread
// through the JobService the job names; a job whose OnStartJob returns true runs until JobFinished.
using System;
using Android.Content;
using Android.OS;
using Android.StandIn;

namespace Android.App.Job
{
    public abstract class JobService : Service
    {
        public abstract bool OnStartJob(JobParameters @params);

        public abstract bool OnStopJob(JobParameters @params);

        /// <summary>
        /// The job's work is done: it no longer runs, and it is scheduled again if asked.
        /// </summary>
        public void JobFinished(JobParameters @params, bool wantsReschedule) => Phone.FinishJob(@params.JobId, wantsReschedule);

        public sealed override IBinder OnBind(Intent intent) => null;
    }

    public sealed class JobParameters : Java.Lang.Object
    {
        internal JobParameters(int jobId)
        {
            JobId = jobId;
        }

        public int JobId { get; }
    }

    public sealed class JobInfo : Java.Lang.Object
    {
        private JobInfo()
        {
        }

        public int Id { get; private set; }
        public ComponentName Service { get; private set; }
        public long MinLatencyMillis { get; private set; }

        public sealed class Builder : Java.Lang.Object
        {
            private readonly JobInfo _info = new JobInfo();

            public Builder(int jobId, ComponentName jobService)
            {
                _info.Id = jobId;
                _info.Service = jobService;
            }

            public Builder SetMinimumLatency(long minLatencyMillis)
            {
                _info.MinLatencyMillis = minLatencyMillis;
                return this;
            }

            public JobInfo Build() => _info;
        }
    }

    public sealed class JobScheduler : Java.Lang.Object
    {
        public const int ResultSuccess = 1;

        /// <summary>
        /// A job scheduled with the id of a pending one replaces it.
        /// </summary>
        public int Schedule(JobInfo job)
        {
            Phone.ScheduleJob(job);
            return ResultSuccess;
        }

        public void CancelAll() => Phone.CancelJobs();
    }
}
