// Stands in for android.content.Context: the app's access to the phone's system services, its
// preferences, content and package, and to starting services and activities and broadcasting.
using System;
using Android.Content.PM;
using Android.Content.Res;
using Android.Runtime;
using Android.StandIn;

namespace Android.Content
{
    [Flags]
    public enum FileCreationMode
    {
        Private = 0,
        MultiProcess = 4
    }

    public class Context : Java.Lang.Object
    {
        public const string ActivityService = "activity";
        public const string ConnectivityService = "connectivity";
        public const string JobSchedulerService = "jobscheduler";
        public const string NotificationService = "notification";
        public const string PowerService = "power";
        public const string TelephonyService = "phone";
        public const string TelephonySubscriptionService = "telephony_subscription_service";

        public Context()
        {
        }

        public Context(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer)
        {
        }

        public string PackageName => Phone.App.Package;

        public PackageManager PackageManager => new PackageManager();

        public ContentResolver ContentResolver => new ContentResolver();

        public Resources Resources => new Resources();

        public Context ApplicationContext => Android.App.Application.Context;

        public Java.Lang.Object GetSystemService(string name) => Phone.GetSystemService(name);

        public ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode) => Phone.GetSharedPreferences(name);

        public ComponentName StartService(Intent service) => Phone.StartService(service);

        public ComponentName StartForegroundService(Intent service) => Phone.StartService(service);

        public bool StopService(Intent service) => Phone.StopService(service.Component?.Type);

        public void StartActivity(Intent intent) => Phone.StartActivity(intent, null, 0);

        public void SendBroadcast(Intent intent) => Phone.SendBroadcast(intent);

        public Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter)
        {
            Phone.RegisterReceiver(receiver, filter);
            return null;
        }

        public void UnregisterReceiver(BroadcastReceiver receiver) => Phone.UnregisterReceiver(receiver);
    }
}
