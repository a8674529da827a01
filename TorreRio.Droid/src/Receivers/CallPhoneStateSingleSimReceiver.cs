/*
 * Turns phone-state broadcasts into call records held by CallStateManager. Both receivers get the
 * same broadcasts, and each acts only when the resolved IDeviceService is its own single- or
 * multi-SIM kind. The single-SIM receiver, when ReadCalls is on for gateway 1, maps the state
 * extra to a CallState and runs the call lifecycle itself. The multi-SIM receiver drops ringing,
 * which the per-slot listeners report with their slot, and passes the rest to CallStateHelper with
 * slot 0. A call moves from Incoming or New through Outgoing and Started to Ended or Missed.
 */
using System;
using Android.Content;
using TorreRio.Core.Infrastructure;
using TorreRio.Core.Models;
using TorreRio.Core.Services.Logging;
using TorreRio.Core.Services.Platforms;
using static Android.Telephony.TelephonyManager;
using Android.App;
using TorreRio.Droid.Listeners;
using TorreRio.Droid.Services.Platforms;

namespace TorreRio.Droid.Receivers
{
	[BroadcastReceiver(Exported = true)]
	[IntentFilter(new[] { "android.intent.action.PHONE_STATE", "android.intent.action.NEW_OUTGOING_CALL" })]
	public class CallPhoneStateSingleSimReceiver : BroadcastReceiver
	{
		public override void OnReceive(Context context, Intent intent)
		{
			var deviceService = EngineContext.Current.Resolve<IDeviceService>();
			if (!(deviceService is DroidDeviceSingleSimService))
			{
				return;
			}

			try
			{
				// Call reading for the single-SIM receiver depends only on the settings of gateway
				// 1.
				var readCalls = EngineContext.Current.ApplicationSettings.GetGatewaySettings(1).ReadCalls;
				if (!readCalls)
				{
					return;
				}

				// New-outgoing-call broadcasts are ignored; the call is picked up later from its
				// phone-state broadcasts.
				if (intent.Action != "android.intent.action.NEW_OUTGOING_CALL")
				{
					var state = intent.Extras.GetString(ExtraState);
					var incomingNumber = intent.Extras.GetString(ExtraIncomingNumber);
					CallStateChanged(incomingNumber, TranslateCallState(state));
				}
			}
			catch (Exception ex)
			{
				var logger = EngineContext.Current.Resolve<ILogger>();
				logger.Fatal(0, $"CallPhoneStateReceiver.OnReceive: {ex.Message}");
			}
		}

		private void CallStateChanged(string number, Android.Telephony.CallState state)
		{
			// Broadcasts with no number are skipped, since calls are tracked by number.
			if (string.IsNullOrEmpty(number))
			{
				return;
			}

			var logger = EngineContext.Current.Resolve<ILogger>();
			var callStateItem = CallStateManager.Current.GetCallStateItem(number);

			logger.Debug(0, $"CallPhoneStateReceiver.OnCallStateChanged [{number}] (state: {state}, call: {(callStateItem != null ? $"{callStateItem.ActualCallStatus} / p: {callStateItem.Primary}" : "- no call -")})");

			// Idle with no record for this number clears every tracked call.
			if (callStateItem == null && state == Android.Telephony.CallState.Idle)
			{
				CallStateManager.Current.FlushCalls();
				return;
			}

			switch (state)
			{
				case Android.Telephony.CallState.Ringing:
					CallStateManager.Current.NewCall(0, number, CallStatus.Incoming);
					break;
				case Android.Telephony.CallState.Offhook:
					// An Outgoing or Incoming call that goes off-hook becomes Started, while a New
					// one becomes Outgoing. With no record and no other call, a Started call is
					// created on slot 0; if another call is in progress, only a log line is
					// written.
					if (callStateItem?.ActualCallStatus == CallStatus.Outgoing || callStateItem?.ActualCallStatus == CallStatus.Incoming)
					{
						CallStateManager.Current.UpdateCall(number, CallStatus.Started);
					}
					else if (callStateItem?.ActualCallStatus == CallStatus.New)
					{
						CallStateManager.Current.UpdateCall(number, CallStatus.Outgoing);
					}
					else if (!CallStateManager.Current.AnyCall())
					{
						CallStateManager.Current.NewCall(0, number, CallStatus.Started);
					}
					else
					{
						logger.Debug(0, $"CallPhoneStateReceiver.OnCallStateChanged -> CallStateManager.CallInProgress");
					}

					break;
				case Android.Telephony.CallState.Idle:
					// A call still New when the line goes idle is recorded as Missed; any other
					// record is recorded as Ended.
					if (callStateItem?.ActualCallStatus == CallStatus.New)
					{
						CallStateManager.Current.UpdateCall(number, CallStatus.Missed);
					}
					else
					{
						CallStateManager.Current.UpdateCall(number, CallStatus.Ended);
					}

					break;
			}
		}

		private Android.Telephony.CallState TranslateCallState(string s)
		{
			if (s == ExtraStateIdle)
			{
				return Android.Telephony.CallState.Idle;
			}
			if (s == ExtraStateOffhook)
			{
				return Android.Telephony.CallState.Offhook;
			}
			if (s == ExtraStateRinging)
			{
				return Android.Telephony.CallState.Ringing;
			}
			// A null or unknown state falls back to Idle, so it is handled as a hang-up.
			return Android.Telephony.CallState.Idle;
		}
	}

	[IntentFilter(new[] { "android.intent.action.PHONE_STATE", "android.intent.action.NEW_OUTGOING_CALL" })]
	[BroadcastReceiver(Exported = true)]
	public class CallPhoneStateMultiSimReceiver : BroadcastReceiver
	{
		public CallPhoneStateMultiSimReceiver()
		{
		}

		public override void OnReceive(Context context, Intent intent)
		{
			var deviceService = EngineContext.Current.Resolve<IDeviceService>();
			if (!(deviceService is DroidDeviceMultiSimService))
			{
				return;
			}

			try
			{
				// Unlike the single-SIM receiver, this path does not check the ReadCalls setting.
				var state = intent.Extras.GetString(ExtraState);

				var incomingNumber = intent.Extras.GetString(ExtraIncomingNumber);

				OnCallStateChanged(incomingNumber, TranslateCallState(state));
			}
			catch (Exception ex)
			{
				var logger = EngineContext.Current.Resolve<ILogger>();
				logger.Fatal(0, $"CallPhoneStateReceiver.OnReceive: {ex.Message}");
			}
		}

		public void OnCallStateChanged(string number, Android.Telephony.CallState state)
		{
			if (string.IsNullOrEmpty(number))
			{
				return;
			}

			// Rings are left to the per-slot listeners, which know which SIM is ringing.
			if (state == Android.Telephony.CallState.Ringing)
			{
				return;
			}

			CallStateHelper.CallStateChanged(0, number, state);
		}

		private Android.Telephony.CallState TranslateCallState(string s)
		{
			if (s == ExtraStateIdle)
			{
				return Android.Telephony.CallState.Idle;
			}
			if (s == ExtraStateOffhook)
			{
				return Android.Telephony.CallState.Offhook;
			}
			if (s == ExtraStateRinging)
			{
				return Android.Telephony.CallState.Ringing;
			}
			return Android.Telephony.CallState.Idle;
		}
	}

	public class CallStateHelper
	{
		/// <summary>
		/// Shared by the multi-SIM receiver (slot 0) and the per-slot listeners (slot from 1). For
		/// example, a ring on slot 2 creates an Incoming call on slot 2; the later off-hook
		/// broadcast comes with slot 0 and turns it into Started; idle then marks it Ended.
		/// </summary>
		public static void CallStateChanged(int slot, string number, Android.Telephony.CallState state)
		{
			var logger = EngineContext.Current.Resolve<ILogger>();
			var callStateItem = CallStateManager.Current.GetCallStateItem(number);

			logger.Debug(slot, $"CallStateHelper.CallStateChanged({slot}, {number}, {state})");

			// Unlike the single-SIM path, idle with no record does nothing and clears no other
			// calls.
			if (callStateItem == null && state == Android.Telephony.CallState.Idle)
			{
				return;
			}

			switch (state)
			{
				case Android.Telephony.CallState.Ringing:
					// Slot 0 means the slot is not known, so no incoming call is created.
					if (slot == 0)
					{
						return;
					}

					CallStateManager.Current.NewCall(slot, number, CallStatus.Incoming);
					break;
				case Android.Telephony.CallState.Offhook:
					if (callStateItem?.ActualCallStatus == CallStatus.Outgoing || callStateItem?.ActualCallStatus == CallStatus.Incoming)
					{
						CallStateManager.Current.UpdateCall(number, CallStatus.Started);
					}
					else if (callStateItem?.ActualCallStatus == CallStatus.New)
					{
						CallStateManager.Current.UpdateCall(number, CallStatus.Outgoing);
					}
					else
					{
						// With no matching record, a Started call is always created, even while
						// another call is tracked.
						CallStateManager.Current.NewCall(0, number, CallStatus.Started);
					}

					break;
				case Android.Telephony.CallState.Idle:
					if (callStateItem?.ActualCallStatus == CallStatus.New)
					{
						CallStateManager.Current.UpdateCall(number, CallStatus.Missed);
					}
					else
					{
						CallStateManager.Current.UpdateCall(number, CallStatus.Ended);
					}

					break;
			}
		}
	}
}
