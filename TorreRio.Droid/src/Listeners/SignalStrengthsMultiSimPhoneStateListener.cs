/*
 * Tracks the signal level and incoming rings for one SIM slot per instance. The constructor binds
 * the listener to the SIM in the given 1-based slot by writing that SIM's subscription id into the
 * base listener through reflection. Signal levels from all instances go into one static dictionary
 * keyed by slot, so GetSignalLevel can read any slot. Ringing events are passed to CallStateHelper
 * with this listener's slot.
 */
using Android.App;
using Android.Runtime;
using Android.Telephony;
using TorreRio.Core.Services.Platforms;
using TorreRio.Droid.Receivers;
using Java.Lang.Reflect;
using System.Collections.Generic;
using Field = Java.Lang.Reflect.Field;

namespace TorreRio.Droid.Listeners
{
	class SignalStrengthsMultiSimPhoneStateListener : PhoneStateListener
	{
		int _slot;
		/// <summary>
		/// Shared by every instance; a slot with no entry yet reads as Unknown.
		/// </summary>
		static Dictionary<int, SignalLevelType> _levels = new Dictionary<int, SignalLevelType>();

		public static SignalLevelType GetSignalLevel(int slot)
		{
			if (_levels.ContainsKey(slot))
			{
				return _levels[slot];
			}
			return SignalLevelType.Unknown;
		}

		/// <summary>
		/// Stores the level under this instance's slot, adding the key first if it is absent.
		/// </summary>
		void SetSignalLevel(SignalLevelType level)
		{
			if (!_levels.ContainsKey(_slot))
			{
				_levels.Add(_slot, SignalLevelType.Unknown);
			}
			_levels[_slot] = level;
		}

		public SignalStrengthsMultiSimPhoneStateListener(int slot)
		{
			var subscriptionManager = (SubscriptionManager)Application.Context.GetSystemService("telephony_subscription_service");
			// Slots are 1-based here, and the lookup index is 0-based, so slot 1 asks for index 0.
			var subscriptionInfo = subscriptionManager.GetActiveSubscriptionInfoForSimSlotIndex(slot - 1);

			if (subscriptionInfo == null)
			{
				throw new System.Exception($"No active subscription for slot '{slot}'");
			}

			// The listener's private subscription id field is set by reflection to this SIM's
			// subscription id, so that callbacks come from this SIM.
			Field subIdField = Class.Superclass.GetDeclaredField("mSubId");

			if (subIdField == null)
			{
				throw new System.Exception("Field 'mSubId' does not exist!");
			}

			subIdField.Accessible = true;
			// The field is set before any callbacks are registered, so it applies from the first
			// callback.
			subIdField.Set(this, subscriptionInfo.SubscriptionId);

			_slot = slot;
		}

		public override void OnSignalStrengthsChanged(SignalStrength signalStrength)
		{
			base.OnSignalStrengthsChanged(signalStrength);

			// The platform level is cast straight to SignalLevelType, so the enum values must
			// match the platform's level numbers.
			var level = (SignalLevelType)signalStrength.Level;
			var savedLevel = GetSignalLevel(_slot);

			if (level != savedLevel)
			{
				SetSignalLevel(level);
			}
		}

		public override void OnCallStateChanged([GeneratedEnum] global::Android.Telephony.CallState state, string phoneNumber)
		{
			base.OnCallStateChanged(state, phoneNumber);

			if (state != global::Android.Telephony.CallState.Ringing)
			{
				return;
			}

			// Only ringing is forwarded, and with a non-zero slot, so CallStateHelper records an
			// incoming call for this SIM.
			CallStateHelper.CallStateChanged(_slot, phoneNumber, state);
		}
	}
}
