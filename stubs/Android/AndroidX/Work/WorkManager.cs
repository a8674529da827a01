// Stands in for androidx.work: the WorkManager keeps periodic work by its unique name and runs its
// Worker on a background thread at every interval (or when the tester runs it at once).
using System;
using Android.Content;
using Android.Runtime;
using Android.StandIn;

namespace AndroidX.Work
{
    public enum ExistingPeriodicWorkPolicy
    {
        Replace,
        Keep
    }

    public sealed class WorkerParameters : Java.Lang.Object
    {
        internal WorkerParameters()
        {
        }
    }

    public abstract class ListenableWorker : Java.Lang.Object
    {
        protected ListenableWorker(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        protected ListenableWorker(Context appContext, WorkerParameters workerParams)
        {
            ApplicationContext = appContext;
        }

        public Context ApplicationContext { get; }

        public class Result : Java.Lang.Object
        {
            private Result(string outcome)
            {
                Outcome = outcome;
            }

            internal string Outcome { get; }

            public static Result InvokeSuccess() => new Result("success");
            public static Result InvokeFailure() => new Result("failure");
            public static Result InvokeRetry() => new Result("retry");
        }
    }

    public abstract class Worker : ListenableWorker
    {
        protected Worker(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        protected Worker(Context context, WorkerParameters workerParams) : base(context, workerParams)
        {
        }

        public abstract Result DoWork();
    }

    public sealed class PeriodicWorkRequest : Java.Lang.Object
    {
        /// <summary>
        /// WorkManager's shortest interval; a shorter one is raised to it.
        /// </summary>
        public static readonly TimeSpan MinPeriodicInterval = TimeSpan.FromMinutes(15);

        private PeriodicWorkRequest(Type workerType, TimeSpan repeatInterval)
        {
            WorkerType = workerType;
            RepeatInterval = repeatInterval < MinPeriodicInterval ? MinPeriodicInterval : repeatInterval;
        }

        internal Type WorkerType { get; }
        internal TimeSpan RepeatInterval { get; }

        public sealed class Builder : Java.Lang.Object
        {
            private readonly PeriodicWorkRequest _request;

            private Builder(PeriodicWorkRequest request)
            {
                _request = request;
            }

            public static Builder From<TWorker>(TimeSpan repeatInterval) where TWorker : ListenableWorker => new Builder(new PeriodicWorkRequest(typeof(TWorker), repeatInterval));

            public PeriodicWorkRequest Build() => _request;
        }
    }

    public sealed class WorkManager : Java.Lang.Object
    {
        private WorkManager()
        {
        }

        public static WorkManager GetInstance(Context context) => new WorkManager();

        public void EnqueueUniquePeriodicWork(string uniqueWorkName, ExistingPeriodicWorkPolicy existingPeriodicWorkPolicy, PeriodicWorkRequest periodicWork) =>
            Phone.EnqueuePeriodicWork(uniqueWorkName, existingPeriodicWorkPolicy == ExistingPeriodicWorkPolicy.Replace, periodicWork);

        public void CancelAllWork() => Phone.CancelPeriodicWork();
    }
}
