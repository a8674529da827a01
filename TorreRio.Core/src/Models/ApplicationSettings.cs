/*
 * Holds per-SIM-slot settings for up to two slots: gateway settings, a waiting SMS count, a
 * should-run flag, a queue id and a gateway settings hash, each stored in a pair of private
 * fields. Those fields are written to and read from JSON under fixed names. The slot count is read
 * from the device service at construction and is not stored. Every getter and setter checks the
 * slot against that count, then picks field 1 or 2. The helper methods build on the getters to
 * answer whether any slot is configured or should run.
 */
using System;
using TorreRio.Core.Infrastructure;
using TorreRio.Core.Services.Platforms;
using Newtonsoft.Json;

namespace TorreRio.Core.Models
{
	public partial class ApplicationSettings : ISettings
	{
		#region Ctor & Members

		/// <summary>
		/// Serialized under this explicit name, so renaming the field does not change the JSON key.
		/// </summary>
		[JsonProperty(nameof(GatewaySettings))]
		private GatewaySettings _gatewaySettings;
		[JsonProperty(nameof(GatewaySettings2))]
		private GatewaySettings _gatewaySettings2;

		[JsonProperty(nameof(SmsWaiting1))]
		private int _smsWaiting1;
		[JsonProperty(nameof(SmsWaiting2))]
		private int _smsWaiting2;

		[JsonProperty(nameof(ShouldServiceRun1))]
		private bool _shouldServiceRun1;
		[JsonProperty(nameof(ShouldServiceRun2))]
		private bool _shouldServiceRun2;

		/// <summary>
		/// Not serialized; the constructor sets it on every instance, including instances created
		/// during deserialization.
		/// </summary>
		[JsonIgnore]
		private int _slotCount;

		[JsonProperty(nameof(QueueId))]
		private string _queueId = "";
		[JsonProperty(nameof(QueueId2))]
		private string _queueId2 = "";
		[JsonProperty(nameof(GatewaySettingsHash))]
		private string _gatewaySettingsHash = "";
		[JsonProperty(nameof(GatewaySettingsHash2))]
		private string _gatewaySettingsHash2 = "";

		/// <summary>
		/// The engine context must already be able to resolve IDeviceService, or construction
		/// fails. The default gateway objects are replaced when JSON supplies values.
		/// </summary>
		public ApplicationSettings()
		{
			_gatewaySettings = new GatewaySettings();
			_gatewaySettings2 = new GatewaySettings();

			IDeviceService deviceService = EngineContext.Current.Resolve<IDeviceService>();
			_slotCount = deviceService.GetSimSlotCount();
		}

		#endregion

		#region Methods

		/// <summary>
		/// Slots above the device count yield an empty default instead of an error. Slot 1 or 2
		/// within the count returns its field. Anything else throws, such as 0 or negative slots.
		/// For example, with a count of 1, slot 2 returns "" but slot 0 throws.
		/// </summary>
		public string GetQueueId(int slot)
		{
			if (slot > _slotCount)
			{
				return "";
			}

			switch (slot)
			{
				case 1:
					return _queueId;
				case 2:
					return _queueId2;
				default:
					throw new Exception($"Slot [{slot}] is not exist!");
			}
		}
		/// <summary>
		/// Writes to slots above the device count are dropped silently, so a later get for that
		/// slot still returns the default.
		/// </summary>
		public void SetQueueId(string value, int slot)
		{
			if (slot > _slotCount)
			{
				return;
			}

			switch (slot)
			{
				case 1:
					_queueId = value;
					break;
				case 2:
					_queueId2 = value;
					break;
				default:
					throw new Exception($"Slot [{slot}] is not exist!");
			}
		}

		public string GetGatewaySettingsHash(int slot)
		{
			if (slot > _slotCount)
			{
				return "";
			}

			switch (slot)
			{
				case 1:
					return _gatewaySettingsHash;
				case 2:
					return _gatewaySettingsHash2;
				default:
					throw new Exception($"Slot [{slot}] is not exist!");
			}
		}
		public void SetGatewaySettingsHash(string value, int slot)
		{
			if (slot > _slotCount)
			{
				return;
			}

			switch (slot)
			{
				case 1:
					_gatewaySettingsHash = value;
					break;
				case 2:
					_gatewaySettingsHash2 = value;
					break;
				default:
					throw new Exception($"Slot [{slot}] is not exist!");
			}
		}

		/// <summary>
		/// For a slot above the count, this returns a fresh object each call, so changes made to it
		/// are not kept.
		/// </summary>
		public GatewaySettings GetGatewaySettings(int slot)
		{
			if (slot > _slotCount)
			{
				return new GatewaySettings();
			}

			switch (slot)
			{
				case 1:
					return _gatewaySettings;
				case 2:
					return _gatewaySettings2;
				default:
					throw new Exception($"Slot [{slot}] is not exist!");
			}
		}
		public void SetGatewaySettings(GatewaySettings value, int slot)
		{
			if (slot > _slotCount)
			{
				return;
			}

			switch (slot)
			{
				case 1:
					_gatewaySettings = value;
					break;
				case 2:
					_gatewaySettings2 = value;
					break;
				default:
					throw new Exception($"Slot [{slot}] is not exist!");
			}
		}

		public int GetSlotSmsWaiting(int slot)
		{
			if (slot > _slotCount)
			{
				return 0;
			}

			switch (slot)
			{
				case 1:
					return _smsWaiting1;
				case 2:
					return _smsWaiting2;
				default:
					throw new Exception($"Slot [{slot}] is not exist!");
			}
		}
		public void SetSlotSmsWaiting(int value, int slot)
		{
			if (slot > _slotCount)
			{
				return;
			}

			switch (slot)
			{
				case 1:
					_smsWaiting1 = value;
					break;
				case 2:
					_smsWaiting2 = value;
					break;
				default:
					throw new Exception($"Slot [{slot}] is not exist!");
			}
		}

		public bool GetShouldServiceRun(int slot)
		{
			if (slot > _slotCount)
			{
				return false;
			}

			switch (slot)
			{
				case 1:
					return _shouldServiceRun1;
				case 2:
					return _shouldServiceRun2;
				default:
					throw new Exception($"Slot [{slot}] is not exist!");
			}
		}
		public void SetShouldServiceRun(bool value, int slot)
		{
			if (slot > _slotCount)
			{
				return;
			}

			switch (slot)
			{
				case 1:
					_shouldServiceRun1 = value;
					break;
				case 2:
					_shouldServiceRun2 = value;
					break;
				default:
					throw new Exception($"Slot [{slot}] is not exist!");
			}
		}

		/// <summary>
		/// Checks slots 1 through the slot count and stops at the first true. With zero slots it
		/// returns false.
		/// </summary>
		public bool ShouldAnyServiceRun()
		{
			for (int i = 0; i < _slotCount; i++)
			{
				if (GetShouldServiceRun(i + 1))
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// A slot counts as set only when its queue id is non-null and non-empty. Slots above the
		/// count return "", so they are never set.
		/// </summary>
		public bool IsSlotSet(int slot)
		{
			string queueId = GetQueueId(slot);
			return !string.IsNullOrEmpty(queueId);
		}

		public bool IsAnySlotSet()
		{
			for (int i = 0; i < _slotCount; i++)
			{
				string queueId = GetQueueId(i + 1);
				if (!string.IsNullOrEmpty(queueId))
				{
					return true;
				}
			}

			return false;
		}
		#endregion

		#region Basic

		public void Init()
		{
		}

		#endregion
	}
}
