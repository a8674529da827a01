using TorreRio.Core.Services.Platforms;

namespace TorreRio
{
    public static class XamAppEngine
    {
        /// <summary>
        /// The permissions the background jobs check: sending and reading SMS, the phone state and
        /// call log for calls, and the network state. A new array each time, so callers cannot
        /// change the list.
        /// </summary>
        public static PlatformPermission[] RequiredPermissions => new[]
        {
            PlatformPermission.ReadPhoneState,
            PlatformPermission.SendSMS,
            PlatformPermission.AccessNetworkState,
            PlatformPermission.ReadSMS,
            PlatformPermission.ReadCallLog
        };
    }
}
