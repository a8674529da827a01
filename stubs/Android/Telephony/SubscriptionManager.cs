// Stands in for android.telephony.SubscriptionManager: the subscription of the SIM in a slot.
using Android.StandIn;

namespace Android.Telephony
{
    public sealed class SubscriptionManager : Java.Lang.Object
    {
        /// <summary>
        /// Null for a slot without a SIM.
        /// </summary>
        public SubscriptionInfo GetActiveSubscriptionInfoForSimSlotIndex(int slotIndex) =>
            Phone.HasSim(slotIndex + 1) ? new SubscriptionInfo(Phone.SubscriptionId(slotIndex + 1), slotIndex) : null;
    }

    public sealed class SubscriptionInfo : Java.Lang.Object
    {
        internal SubscriptionInfo(int subscriptionId, int simSlotIndex)
        {
            SubscriptionId = subscriptionId;
            SimSlotIndex = simSlotIndex;
        }

        public int SubscriptionId { get; }
        public int SimSlotIndex { get; }
    }
}
