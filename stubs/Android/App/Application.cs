// Stands in for android.app.Application: the app's process-wide context, created by the phone
// before any other component of the app.
using System;
using Android.Content;
using Android.Runtime;
using Android.StandIn;

namespace Android.App
{
    public class Application : Context
    {
        public Application()
        {
        }

        public Application(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// The running app's Application; null while the app's process is not started.
        /// </summary>
        public static Context Context => Phone.Application;

        public virtual void OnCreate()
        {
        }
    }
}
