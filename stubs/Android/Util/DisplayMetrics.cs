// Stands in for android.util.DisplayMetrics: the screen density of the stand-in phone.
namespace Android.Util
{
    public class DisplayMetrics : Java.Lang.Object
    {
        public float Density { get; internal set; }
    }
}
