// Stands in for android.os.Build: the stand-in phone's maker, model and Android version (13, API 33).
namespace Android.OS
{
    public enum BuildVersionCodes
    {
        JellyBean = 16,
        O = 26,
        S = 31,
        Tiramisu = 33
    }

    public static class Build
    {
        public static string Manufacturer => "Stand-in";
        public static string Model => "Stand-in Phone";

        public static class VERSION
        {
            public static string Release => "13";
            public static BuildVersionCodes SdkInt => BuildVersionCodes.Tiramisu;
        }
    }
}
