/*
 * Reports the sent or delivered outcome of an outgoing SMS through IGalraVexClient. The base
 * receiver checks the action prefix, reads the message id, sender kind, part count and SIM slot
 * from extras, and asks the subclass to turn the broadcast result code into a status. It then
 * sends the update and unregisters the receiver for that exact action. The two subclasses differ
 * only in the action prefix and the pair of statuses they return.
 */
using System;
using Android.Content;
using Android.OS;
using Android.App;
using TorreRio.Core.Services;
using TorreRio.Core.Models;
using TorreRio.Core.Infrastructure;
using TorreRio.Core.Services.Platforms;
using static TorreRio.Core.Models.UpdateMessageRequestData;
using TorreRio.Droid.Services.Platforms;
using TorreRio.Core.Services.Logging;

namespace TorreRio.Droid.Receivers
{
	public abstract class SMSStatusReceiver : BroadcastReceiver
	{
		/// <summary>
		/// Broadcasts whose sender extra differs from this value are ignored, so one receiver
		/// handles one sender kind.
		/// </summary>
		public SMSSender SMSSender { get; set; } = SMSSender.Message;

		protected abstract string ActionPattern { get; }
		protected abstract UpdateMessageStatus GetStatus();

		public override async void OnReceive(Context context, Intent intent)
		{
			// Declared outside the try so the error log can name the slot.
			int slot = 0;

			try
			{
				if (!intent.Action.StartsWith(ActionPattern))
				{
					return;
				}

				Guid id = Guid.Empty;
				// A missing or malformed id extra leaves Guid.Empty, and the broadcast is then
				// dropped.
				try
				{
					var byteId = intent.GetByteArrayExtra("api_sms_id");
					id = new Guid(byteId);
				}
				catch { }

				var sender = (SMSSender)intent.GetIntExtra("api_sms_sender", (int)SMSSender.Message);

				if (id == Guid.Empty)
				{
					return;
				}

				if (sender != SMSSender)
				{
					return;
				}

				var totalParts = intent.GetIntExtra("api_sms_part_total", 0);
				// A missing slot extra defaults to SIM slot 1.
				slot = intent.GetIntExtra("api_sms_sim_slot", 1);

				var status = GetStatus();

				var client = EngineContext.Current.Resolve<IGalraVexClient>();
				var request = new UpdateMessageRequestData()
				{
					Id = id,
					TimeStamp = DateTime.Now,
					TotalParts = totalParts,
					Status = status
				};
				await client.UpdateMessage(slot, request);

				var deviceService = EngineContext.Current.Resolve<IDroidDeviceService>();
				// Reached only after the update succeeds; if it throws, the receiver stays
				// registered.
				deviceService.UnregisterSMSStatusReceiver(intent.Action);
			}
			catch (Exception ex)
			{
				var logger = EngineContext.Current.Resolve<ILogger>();
				logger.Fatal(slot, $"SMSStatusReceiver.OnReceive: {ex.Message}");
			}
		}
	}

	[BroadcastReceiver(Exported = false)]
	public class SMSSentStatusReceiver : SMSStatusReceiver
	{
		protected override string ActionPattern => "TorreRio.Droid.Contants.Intent.SMS_SEND";

		protected override UpdateMessageStatus GetStatus()
		{
			// ResultCode is the result attached to the broadcast, read when GetStatus is called.
			if (ResultCode == Android.App.Result.Ok)
			{
				return UpdateMessageStatus.Sent;
			}
			return UpdateMessageStatus.NotSent;
		}
	}

	[BroadcastReceiver(Exported = false)]
	public class SMSDeliveredStatusReceiver : SMSStatusReceiver
	{
		protected override string ActionPattern => "TorreRio.Droid.Contants.Intent.SMS_DELIVERED";

		protected override UpdateMessageStatus GetStatus()
		{
			if (ResultCode == Android.App.Result.Ok)
			{
				return UpdateMessageStatus.Delivered;
			}
			return UpdateMessageStatus.NotDelivered;
		}
	}
}
