// Stands in for android.app.Service: a background component that the phone creates once, hands
// each start command on its main thread and destroys when stopped.
using System;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.StandIn;

namespace Android.App
{
    public enum StartCommandResult
    {
        NotSticky = 2,
        Sticky = 1
    }

    [Flags]
    public enum StartCommandFlags
    {
        Redelivery = 1,
        Retry = 2
    }

    public abstract class Service : Context
    {
        private int _foregroundId;

        protected Service()
        {
        }

        protected Service(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public abstract IBinder OnBind(Intent intent);

        public virtual void OnCreate()
        {
        }

        [return: GeneratedEnum]
        public virtual StartCommandResult OnStartCommand(Intent intent, [GeneratedEnum] StartCommandFlags flags, int startId) => StartCommandResult.Sticky;

        public virtual void OnDestroy()
        {
        }

        public void StartForeground(int id, Notification notification)
        {
            _foregroundId = id;
            Phone.SetNotification(id, notification);
        }

        public void StopForeground(bool removeNotification)
        {
            if (removeNotification && _foregroundId != 0)
            {
                Phone.SetNotification(_foregroundId, null);
            }
            _foregroundId = 0;
        }

        public void StopSelf() => Phone.StopService(GetType());
    }
}
