// Stands in for Android.Runtime, Xamarin's interop types: the handle ownership of the activation
// constructors, the GeneratedEnum marker and the ResourceIdManager the Resource partials call.
using System;

namespace Android.Runtime
{
    public enum JniHandleOwnership
    {
        DoNotTransfer = 0,
        TransferLocalRef = 1,
        TransferGlobalRef = 2
    }

    [AttributeUsage(AttributeTargets.ReturnValue | AttributeTargets.Parameter)]
    public sealed class GeneratedEnumAttribute : Attribute
    {
    }

    public static class ResourceIdManager
    {
        /// <summary>
        /// The app is one assembly here, whose resource ids are already its final ones, so there
        /// are no library ids to update.
        /// </summary>
        public static void UpdateIdValues()
        {
        }
    }
}
