// Stands in for android.os.Looper and Handler: a thread's message queue. The phone's main thread
// loops on one and runs every component callback; its SynchronizationContext posts back to it, so
// the continuations of async handlers run there as well.
using System;
using System.Collections.Concurrent;
using System.Threading;
using Android.StandIn;

namespace Android.OS
{
    public sealed class Looper : Java.Lang.Object
    {
        [ThreadStatic]
        private static Looper _myLooper;

        private readonly BlockingCollection<Action> _queue = new BlockingCollection<Action>();
        private System.Threading.Thread _thread;
        private int _pending;

        public static Looper MainLooper { get; private set; }

        public static Looper MyLooper() => _myLooper;

        /// <summary>
        /// Messages posted but not yet run, and when the queue last changed (Environment.TickCount64).
        /// </summary>
        internal int Pending => Volatile.Read(ref _pending);
        internal long LastChange { get; private set; }

        internal bool IsCurrentThread => System.Threading.Thread.CurrentThread == _thread;

        internal static Looper StartMainThread()
        {
            var looper = new Looper();
            looper._thread = new System.Threading.Thread(looper.Loop) { IsBackground = true, Name = "main" };
            looper._thread.Start();
            MainLooper = looper;
            return looper;
        }

        internal bool Post(Action action)
        {
            Interlocked.Increment(ref _pending);
            LastChange = Environment.TickCount64;
            if (!_queue.IsAddingCompleted)
            {
                try
                {
                    _queue.Add(action);
                    return true;
                }
                catch (InvalidOperationException)
                {
                }
            }
            // A looper that has quit drops the message, as Android's does.
            Interlocked.Decrement(ref _pending);
            return false;
        }

        internal void Quit() => _queue.CompleteAdding();

        private void Loop()
        {
            _myLooper = this;
            SynchronizationContext.SetSynchronizationContext(new LooperSynchronizationContext(this));
            foreach (var action in _queue.GetConsumingEnumerable())
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    Phone.OnUncaughtException(e);
                }
                finally
                {
                    LastChange = Environment.TickCount64;
                    Interlocked.Decrement(ref _pending);
                }
            }
        }

        private sealed class LooperSynchronizationContext : SynchronizationContext
        {
            private readonly Looper _looper;

            public LooperSynchronizationContext(Looper looper)
            {
                _looper = looper;
            }

            public override void Post(SendOrPostCallback d, object state) => _looper.Post(() => d(state));

            public override void Send(SendOrPostCallback d, object state) => Phone.RunOnMainThread(() => d(state));

            public override SynchronizationContext CreateCopy() => this;
        }
    }

    public class Handler : Java.Lang.Object
    {
        private readonly Looper _looper;

        public Handler(Looper looper)
        {
            _looper = looper;
        }

        public bool Post(Action action) => _looper.Post(action);

        /// <summary>
        /// Always returns true, unlike Android's postDelayed, which returns false when the looper
        /// is quitting. Here the message is only dropped later, when the timer fires.
        /// </summary>
        public bool PostDelayed(Action action, long delayMillis)
        {
            Timer timer = null;
            timer = new Timer(_ =>
            {
                timer.Dispose();
                _looper.Post(action);
            });
            timer.Change(Math.Max(0, delayMillis), Timeout.Infinite);
            return true;
        }
    }
}
