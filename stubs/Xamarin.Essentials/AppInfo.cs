// Stand-in for Xamarin.Essentials' AppInfo: answers from the manifest values that the Android
// stand-in puts into AppContext when it installs the app.
using System;

namespace Xamarin.Essentials
{
    public static class AppInfo
    {
        /// <summary>
        /// The manifest's android:label.
        /// </summary>
        public static string Name => (string)AppContext.GetData("android:label");

        /// <summary>
        /// The manifest's android:versionName; throws while no app is installed, since there is no
        /// version to compare.
        /// </summary>
        public static Version Version => Version.Parse((string)AppContext.GetData("android:versionName"));
    }
}
