// Stands in for android.content.ComponentName: an app component named by package and class.
using System;

namespace Android.Content
{
    public sealed class ComponentName : Java.Lang.Object
    {
        public ComponentName(Context pkg, Java.Lang.Class cls)
        {
            PackageName = pkg.PackageName;
            Type = cls.Type;
        }

        internal Type Type { get; }

        public string PackageName { get; }

        public string ClassName => Type.FullName;
    }
}
