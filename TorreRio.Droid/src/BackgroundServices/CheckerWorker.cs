/*
 * Starts the SMS background task from a WorkManager run, but only when the device service allows a
 * start and the task is not already running. Each run resolves its logger and device service from
 * the engine context, and reports success even when the start fails.
 */
using System;
using Android.Content;
using Android.OS;
using Android.App;
using System.Threading.Tasks;
using TorreRio.Core.Services;
using TorreRio.Core.Models;
using TorreRio.Core.Infrastructure;
using Android.App.Job;
using AndroidX.Work;
using TorreRio.Core.Services.Logging;

namespace TorreRio.Droid.BackgroundServices
{
	public class CheckerWorker : Worker
	{
		/// <summary>
		/// Identifies this worker instance in debug logs.
		/// </summary>
		Guid _guid = Guid.NewGuid();

		public CheckerWorker(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
		{
		}

		public CheckerWorker(Context context, WorkerParameters workerParams) : base(context, workerParams)
		{
		}

		/// <summary>
		/// StartNew with an async lambda returns Task&lt;Task&gt;. Unwrap makes Wait block until
		/// the awaited start call finishes, not just until the lambda's first await.
		/// </summary>
		public override ListenableWorker.Result DoWork()
		{
			var logger = EngineContext.Current.Resolve<ILogger>();
			logger.Debug(0, $"CheckerWorker.DoWork {_guid}");

			// DoWork runs on a background thread, so it waits for the start attempt before it
			// returns success; failures are only logged.
			Task.Factory.StartNew(async () =>
			{
				try
				{
					var deviceService = EngineContext.Current.Resolve<Core.Services.Platforms.IDeviceService>();
					if (deviceService.CanSendSMSBackgroundTaskStart() && (!await deviceService.IsSendSMSBackgroundTaskRunning()))
					{
						var startResult = await deviceService.StartSendSMSBackgroundTask("from checker");
						if (!startResult)
						{
							logger.Fatal(0, $"CheckerWorker.Fatal: Cannot start service!");
						}
					}
				}
				catch (Exception ex)
				{
					logger.Fatal(0, $"CheckerWorker.Fatal: {ex.Message}");
				}
			}).Unwrap().Wait();

			return Result.InvokeSuccess();
		}
	}
}
