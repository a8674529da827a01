// Stands in for androidx.core.app.ActivityCompat and NotificationCompat: asking for permissions
// (the user taps Allow, so every permission the manifest declares is granted) and the priority
// constant of the pre-channel notifications.
using System.Linq;
using Android.App;
using Android.Content.PM;
using Android.StandIn;

namespace AndroidX.Core.App
{
    public static class ActivityCompat
    {
        public static void RequestPermissions(Activity activity, string[] permissions, int requestCode)
        {
            if (activity == null)
            {
                throw new System.ArgumentNullException(nameof(activity));
            }
            var results = permissions.Select(Phone.RequestPermission).ToArray();
            Phone.Post(() => activity.OnRequestPermissionsResult(requestCode, permissions, results));
        }
    }

    public static class NotificationCompat
    {
        public const int PriorityMax = 2;
    }
}
