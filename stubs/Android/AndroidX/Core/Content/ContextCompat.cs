// Stands in for androidx.core.content.ContextCompat: whether a permission is granted to the app.
using Android.Content;
using Android.Content.PM;
using Android.StandIn;

namespace AndroidX.Core.Content
{
    public static class ContextCompat
    {
        public static Permission CheckSelfPermission(Context context, string permission) => Phone.IsPermissionGranted(permission) ? Permission.Granted : Permission.Denied;
    }
}
