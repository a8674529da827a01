// Stands in for Android.Manifest.Permission: the names of the permissions the app maps.
namespace Android
{
    public static class Manifest
    {
        public static class Permission
        {
            public const string AccessCoarseLocation = "android.permission.ACCESS_COARSE_LOCATION";
            public const string AccessNetworkState = "android.permission.ACCESS_NETWORK_STATE";
            public const string BatteryStats = "android.permission.BATTERY_STATS";
            public const string ReadCallLog = "android.permission.READ_CALL_LOG";
            public const string ReadContacts = "android.permission.READ_CONTACTS";
            public const string ReadExternalStorage = "android.permission.READ_EXTERNAL_STORAGE";
            public const string ReadPhoneState = "android.permission.READ_PHONE_STATE";
            public const string ReadSms = "android.permission.READ_SMS";
            public const string ReadVoicemail = "com.android.voicemail.permission.READ_VOICEMAIL";
            public const string SendSms = "android.permission.SEND_SMS";
            public const string WriteCallLog = "android.permission.WRITE_CALL_LOG";
            public const string WriteExternalStorage = "android.permission.WRITE_EXTERNAL_STORAGE";
            public const string WriteSms = "android.permission.WRITE_SMS";
            public const string WriteVoicemail = "com.android.voicemail.permission.WRITE_VOICEMAIL";
        }
    }
}
