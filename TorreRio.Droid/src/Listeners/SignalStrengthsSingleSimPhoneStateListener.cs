/*
 * Keeps one static signal level for a single-SIM device, starting as Unknown.
 */
using System;
using Android.Telephony;
using Android.Runtime;
using TorreRio.Core.Services.Platforms;

namespace TorreRio.Droid.Listeners
{
	class SignalStrengthsSingleSimPhoneStateListener : PhoneStateListener
	{
		public static SignalLevelType SignalLevel = SignalLevelType.Unknown;

		public static event EventHandler SignalStrengthsChanged;

		public SignalStrengthsSingleSimPhoneStateListener()
		{
		}
		public override void OnSignalStrengthsChanged(SignalStrength signalStrength)
		{
			base.OnSignalStrengthsChanged(signalStrength);

			var level = (SignalLevelType)signalStrength.Level;

			// Both the write and the event happen only on a real change, so subscribers see each
			// new level once.
			if (level != SignalLevel)
			{
				SignalLevel = level;
				SignalStrengthsChanged?.Invoke(this, EventArgs.Empty);
			}
		}
	}
}
