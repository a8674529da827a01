/*
 * After boot, starts the SMS background task if it is allowed and not yet running, then schedules
 * the periodic task checker.
 */
using System;
using Android.Content;
using Android.OS;
using Android.App;
using TorreRio.Core.Services;
using TorreRio.Core.Models;
using TorreRio.Core.Infrastructure;
using TorreRio.Core.Services.Logging;

namespace TorreRio.Droid.Receivers
{
	[BroadcastReceiver(Exported = true)]
	[IntentFilter(new[] { "android.intent.action.BOOT_COMPLETED" })]
	public class StartEndlessReceiver : BroadcastReceiver
	{
		public override async void OnReceive(Context context, Intent intent)
		{
			if (intent.Action == "android.intent.action.BOOT_COMPLETED")
			{
				// The engine must be set up before anything is resolved from it, as the process
				// may have just started.
				EngineContext.Initialize();

				var logger = EngineContext.Current.Resolve<ILogger>();
				logger.Debug(0, "EndlessReceiver.Boot");
				try
				{
					var deviceService = EngineContext.Current.Resolve<Core.Services.Platforms.IDeviceService>();

					// The task is started only when it is allowed and not already running;
					// otherwise only an info line is logged.
					if (deviceService.CanSendSMSBackgroundTaskStart() && (!await deviceService.IsSendSMSBackgroundTaskRunning()))
					{
						var startResult = await deviceService.StartSendSMSBackgroundTask("from boot");
						if (startResult)
						{
							logger.Debug(0, "EndlessReceiver.Boot.ServiceStarted");
						}
						else
						{
							logger.Fatal(0, "EndlessReceiver.Boot.ServiceCannotStart");
						}
					}
					else
					{
						logger.Info(0, "EndlessReceiver.Boot.NoAction");
					}

					// Scheduled whether or not the task started, but skipped if an earlier call
					// throws.
					deviceService.ScheduleTaskChecker();
				}
				catch (Exception ex)
				{
					logger.Error(0, "EndlessReceiver.Boot.Exception", ex);
				}
			}
		}
	}
}
