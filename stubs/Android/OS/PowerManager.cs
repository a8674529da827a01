// Stands in for android.os.PowerManager: wake locks, which the phone keeps while they are held.
using System;
using Android.StandIn;

namespace Android.OS
{
    [Flags]
    public enum WakeLockFlags
    {
        Partial = 1
    }

    public sealed class PowerManager : Java.Lang.Object
    {
        public WakeLock NewWakeLock(WakeLockFlags levelAndFlags, string tag) => new WakeLock(tag);

        public sealed class WakeLock : Java.Lang.Object
        {
            private int _count;

            internal string Tag { get; }

            internal WakeLock(string tag)
            {
                Tag = tag;
            }

            public bool IsHeld => _count > 0;

            public void Acquire()
            {
                if (_count++ == 0)
                {
                    Phone.WakeLockChanged(this, true);
                }
            }

            public void Release()
            {
                // As on Android, releasing a lock that is not held is an error.
                if (_count == 0)
                {
                    throw new Java.Lang.Throwable("WakeLock under-locked " + Tag);
                }
                if (--_count == 0)
                {
                    Phone.WakeLockChanged(this, false);
                }
            }
        }
    }
}
