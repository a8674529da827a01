// Stands in for android.net.ConnectivityManager: the active network, none while the phone's
// network is off.
using Android.StandIn;

namespace Android.Net
{
    public sealed class ConnectivityManager : Java.Lang.Object
    {
        public NetworkInfo ActiveNetworkInfo => Phone.NetworkOn ? new NetworkInfo() : null;
    }

    public sealed class NetworkInfo : Java.Lang.Object
    {
        internal NetworkInfo()
        {
        }

        public bool IsConnected => true;
    }
}
