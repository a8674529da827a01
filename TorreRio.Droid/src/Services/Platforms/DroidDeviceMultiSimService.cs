using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Telephony;
using TorreRio.Core.Services.Platforms;
using TorreRio.Droid.Listeners;

namespace TorreRio.Droid.Services.Platforms
{
    /// <summary>
    /// A phone with several SIM slots: slot n is the SIM at slot index n - 1, and its SMS go through
    /// that SIM's subscription.
    /// </summary>
    public class DroidDeviceMultiSimService : DroidDeviceService
    {
        public override int GetSimSlotCount()
        {
            var telephonyManager = (TelephonyManager)Application.Context.GetSystemService(Context.TelephonyService);
            return telephonyManager.PhoneCount;
        }

        public override bool HasActiveSubscription(int slot)
        {
            return GetSubscriptionInfo(slot) != null;
        }

        /// <summary>
        /// Known only while the slot's listener from GetPhoneStateListener is registered.
        /// </summary>
        public override Task<SignalLevelType> GetSignalStrength(int slot)
        {
            return Task.FromResult(SignalStrengthsMultiSimPhoneStateListener.GetSignalLevel(slot));
        }

        /// <summary>
        /// The listener also takes the call state, since only it knows which SIM a ringing call
        /// comes to.
        /// </summary>
        public override PhoneStateListener GetPhoneStateListener(int slot, out PhoneStateListenerFlags flags)
        {
            flags = PhoneStateListenerFlags.SignalStrengths | PhoneStateListenerFlags.CallState;
            return new SignalStrengthsMultiSimPhoneStateListener(slot);
        }

        /// <summary>
        /// Throws for a slot without a SIM, so nothing is sent or read through another SIM.
        /// </summary>
        protected override int? GetSubscriptionId(int slot)
        {
            var subscriptionInfo = GetSubscriptionInfo(slot) ?? throw new Exception($"No active subscription for slot '{slot}'");
            return subscriptionInfo.SubscriptionId;
        }

        private SubscriptionInfo GetSubscriptionInfo(int slot)
        {
            var subscriptionManager = (SubscriptionManager)Application.Context.GetSystemService(Context.TelephonySubscriptionService);
            return subscriptionManager.GetActiveSubscriptionInfoForSimSlotIndex(slot - 1);
        }
    }
}
