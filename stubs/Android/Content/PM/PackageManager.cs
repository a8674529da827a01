// Stands in for android.content.pm.PackageManager: the installed app's package info, read from its
// manifest, and the results of a permission check.
using System;
using Android.StandIn;

namespace Android.Content.PM
{
    public enum Permission
    {
        Denied = -1,
        Granted = 0
    }

    [Flags]
    public enum PackageInfoFlags
    {
    }

    public class PackageInfo : Java.Lang.Object
    {
        public string PackageName { get; internal set; }
        public string VersionName { get; internal set; }
        public long LongVersionCode { get; internal set; }
    }

    public class PackageManager : Java.Lang.Object
    {
        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
        {
            var app = Phone.App;
            if (packageName != app.Package)
            {
                throw new Java.Lang.Throwable("NameNotFoundException: " + packageName);
            }
            return new PackageInfo { PackageName = app.Package, VersionName = app.VersionName, LongVersionCode = app.VersionCode };
        }
    }
}
