using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Telephony;
using TorreRio.Core.Services.Platforms;
using TorreRio.Droid.Listeners;

namespace TorreRio.Droid.Services.Platforms
{
    /// <summary>
    /// A phone with one SIM slot, whose SIM is the default one.
    /// </summary>
    public class DroidDeviceSingleSimService : DroidDeviceService
    {
        public override int GetSimSlotCount()
        {
            return 1;
        }

        public override bool HasActiveSubscription(int slot)
        {
            var telephonyManager = (TelephonyManager)Application.Context.GetSystemService(Context.TelephonyService);
            return slot == 1 && telephonyManager.SimState == SimState.Ready;
        }

        /// <summary>
        /// Known only while a listener from GetPhoneStateListener is registered.
        /// </summary>
        public override Task<SignalLevelType> GetSignalStrength(int slot)
        {
            return Task.FromResult(SignalStrengthsSingleSimPhoneStateListener.SignalLevel);
        }

        public override PhoneStateListener GetPhoneStateListener(int slot, out PhoneStateListenerFlags flags)
        {
            // Calls come from the phone-state broadcast, so only the signal is listened to.
            flags = PhoneStateListenerFlags.SignalStrengths;
            return new SignalStrengthsSingleSimPhoneStateListener();
        }

        protected override int? GetSubscriptionId(int slot)
        {
            return null;
        }
    }
}
