using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using TorreRio.Core.Services.Platforms;

namespace TorreRio.Core.Models
{
	/// <summary>
	/// Diagnostics kept per SIM slot; GetValue gives the slot's part, created on first use, and
	/// saving the part saves the whole settings object.
	/// </summary>
	public abstract class ApplicationDiagnostics<TPart> : ISettings where TPart : ApplicationDiagnosticsPart, new()
	{
		public Dictionary<int, TPart> Values { get; set; } = new Dictionary<int, TPart>();

		public TPart GetValue(int slot)
		{
			lock (Values)
			{
				if (!Values.TryGetValue(slot, out var part))
				{
					part = new TPart();
					Values[slot] = part;
				}
				part.Settings = this;
				return part;
			}
		}

		public void Init()
		{
			foreach (var part in Values.Values)
			{
				part.Settings = this;
			}
		}
	}

	public abstract class ApplicationDiagnosticsPart : ISettingsPart
	{
		[JsonIgnore]
		public ISettings Settings { get; set; }
	}

	public class ApplicationDiagnosticsSendSMS : ApplicationDiagnostics<ApplicationDiagnosticsSendSMSPart> { }

	public class ApplicationDiagnosticsSendSMSPart : ApplicationDiagnosticsPart
	{
		public DateTime LastSendAttemp { get; set; }
		public DateTime LastSend { get; set; }
		public DateTime LastSendLoop { get; set; }
	}

	public class ApplicationDiagnosticsReadSMS : ApplicationDiagnostics<ApplicationDiagnosticsReadSMSPart> { }

	public class ApplicationDiagnosticsReadSMSPart : ApplicationDiagnosticsPart
	{
		public DateTime LastReadAttemp { get; set; }
		public DateTime LastReadAt { get; set; }
		public DateTime LastReadLoop { get; set; }
	}

	public class ApplicationDiagnosticsRunRequestQueue : ApplicationDiagnostics<ApplicationDiagnosticsRunRequestQueuePart> { }

	public class ApplicationDiagnosticsRunRequestQueuePart : ApplicationDiagnosticsPart
	{
		public DateTime LastRunRequestQueueAttemp { get; set; }
		public DateTime LastRunRequestQueueLoop { get; set; }
	}

	public class ApplicationDiagnosticsLog : ApplicationDiagnostics<ApplicationDiagnosticsLogPart> { }

	public class ApplicationDiagnosticsLogPart : ApplicationDiagnosticsPart
	{
		public DateTime LastLogAttemp { get; set; }
		public DateTime LastLogLoop { get; set; }
	}
}
