// Stands in for android.telephony.TelephonyManager, PhoneStateListener and SignalStrength: the
// phone's SIM slots, and listeners that get the signal level and the call state of one SIM, the one
// whose subscription id their private mSubId holds (the default SIM when it is not set).
using System;
using Android.Runtime;
using Android.StandIn;

namespace Android.Telephony
{
    public enum CallState
    {
        Idle = 0,
        Ringing = 1,
        Offhook = 2
    }

    public enum SimState
    {
        Unknown = 0,
        Absent = 1,
        Ready = 5
    }

    [Flags]
    public enum PhoneStateListenerFlags
    {
        None = 0,
        CallState = 0x20,
        SignalStrengths = 0x100
    }

    public class TelephonyManager : Java.Lang.Object
    {
        public const string ActionPhoneStateChanged = "android.intent.action.PHONE_STATE";
        public const string ExtraIncomingNumber = "incoming_number";
        public const string ExtraState = "state";
        public const string ExtraStateIdle = "IDLE";
        public const string ExtraStateOffhook = "OFFHOOK";
        public const string ExtraStateRinging = "RINGING";

        /// <summary>
        /// The number of SIM slots.
        /// </summary>
        public int PhoneCount => Phone.SlotCount;

        /// <summary>
        /// The state of the default SIM, the one in the first slot.
        /// </summary>
        public SimState SimState => Phone.HasSim(1) ? SimState.Ready : SimState.Absent;

        /// <summary>
        /// Listening with None stops the listener.
        /// </summary>
        public void Listen(PhoneStateListener listener, PhoneStateListenerFlags events) => Phone.Listen(listener, events);
    }

    public class PhoneStateListener : Java.Lang.Object
    {
        // Set by reflection by apps that listen to another SIM than the default one, as on Android.
#pragma warning disable 0649
        private int? mSubId;
#pragma warning restore 0649

        internal int? SubscriptionId => mSubId;

        public virtual void OnSignalStrengthsChanged(SignalStrength signalStrength)
        {
        }

        public virtual void OnCallStateChanged([GeneratedEnum] CallState state, string phoneNumber)
        {
        }
    }

    public sealed class SignalStrength : Java.Lang.Object
    {
        internal SignalStrength(int level)
        {
            Level = level;
        }

        /// <summary>
        /// 0 (none) to 4 (great).
        /// </summary>
        public int Level { get; }
    }
}
