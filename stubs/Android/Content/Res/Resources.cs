// Stands in for android.content.res.Resources: the display metrics of the phone's screen.
using Android.Util;

namespace Android.Content.Res
{
    public class Resources : Java.Lang.Object
    {
        public DisplayMetrics DisplayMetrics { get; } = new DisplayMetrics { Density = Android.StandIn.Phone.Density };
    }
}
