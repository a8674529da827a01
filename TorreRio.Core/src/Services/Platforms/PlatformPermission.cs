namespace TorreRio.Core.Services.Platforms
{
    public enum PlatformPermission
    {
        ReadPhoneState,
        /// <summary>
        /// The same permission as ReadPhoneState under its other name.
        /// </summary>
        ReadPhoneStatus = ReadPhoneState,
        SendSMS,
        AccessLocation,
        AccessNetworkState,
        ReadSMS,
        WriteSMS,
        ReadBatteryStats,
        ReadContacts,
        ReadCallLog,
        WriteCallLog,
        ReadVoicemail,
        WriteVoicemail,
        READ_EXTERNAL_STORAGE,
        WRITE_EXTERNAL_STORAGE
    }
}
