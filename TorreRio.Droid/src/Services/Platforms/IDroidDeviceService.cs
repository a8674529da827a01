/*
 * Adds Android calls to the device service: a slot's phone-state listener with its flags, and SMS
 * status receiver removal.
 */
using Android.Telephony;
using TorreRio.Core.Services.Platforms;

namespace TorreRio.Droid.Services.Platforms
{
    public interface IDroidDeviceService : IDeviceService
    {
        PhoneStateListener GetPhoneStateListener(int slot, out PhoneStateListenerFlags flags);
        
        bool UnregisterSMSStatusReceiver(string action);
    }
}
