// Stands in for android.app.PendingIntent: an intent that the phone sends later on the app's
// behalf. Like Android 12 and later, it must say whether it is mutable.
using System;
using Android.Content;
using Android.StandIn;

namespace Android.App
{
    [Flags]
    public enum PendingIntentFlags
    {
        OneShot = 0x40000000,
        NoCreate = 0x20000000,
        CancelCurrent = 0x10000000,
        UpdateCurrent = 0x08000000,
        Immutable = 0x04000000,
        Mutable = 0x02000000
    }

    public sealed class PendingIntent : Java.Lang.Object
    {
        private readonly Intent _intent;
        private readonly bool _broadcast;

        private PendingIntent(Intent intent, PendingIntentFlags flags, bool broadcast)
        {
            if ((flags & (PendingIntentFlags.Immutable | PendingIntentFlags.Mutable)) == 0)
            {
                throw new Java.Lang.IllegalArgumentException("Targeting S+ (version 31 and above) requires that one of FLAG_IMMUTABLE or FLAG_MUTABLE be specified when creating a PendingIntent.");
            }
            _intent = intent;
            _broadcast = broadcast;
        }

        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new PendingIntent(intent, flags, false);

        public static PendingIntent GetBroadcast(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new PendingIntent(intent, flags, true);

        /// <summary>
        /// Sends the intent as the phone does for the app, a broadcast with the given result code.
        /// </summary>
        internal void Send(Result code)
        {
            if (_broadcast)
            {
                Phone.SendBroadcast(_intent, code);
            }
            else
            {
                Phone.StartActivity(_intent, null, 0);
            }
        }
    }
}
