using System;
using Android.Content;
using Android.OS;
using Android.App;
using System.Threading.Tasks;
using TorreRio.Core.Services;
using TorreRio.Core.Models;
using TorreRio.Core.Infrastructure;
using Android.App.Job;
using TorreRio.Core.Services.Logging;

namespace TorreRio.Droid.BackgroundServices
{
	[Service(Permission = "android.permission.BIND_JOB_SERVICE", Enabled = true)]
	public class CheckerJobService : JobService
	{
		public override bool OnStartJob(JobParameters @params)
		{
			var logger = EngineContext.Current.Resolve<ILogger>();
			logger.Debug(0, "CheckerJobService.OnStartJob");

			var deviceService = EngineContext.Current.Resolve<Core.Services.Platforms.IDeviceService>();
			// Reschedules the next check first, so the chain of checks continues even if starting
			// the task fails.
			deviceService.ScheduleTaskChecker();

			// The work runs on a separate task; returning true tells the scheduler the job is
			// still running until JobFinished is called when the work ends.
			Task.Factory.StartNew(async () =>
			{
				try
				{
					if (deviceService.CanSendSMSBackgroundTaskStart() && (!await deviceService.IsSendSMSBackgroundTaskRunning()))
					{
						await deviceService.StartSendSMSBackgroundTask("from checker");
					}
				}
				catch (Exception ex)
				{
					logger.Fatal(0, $"CheckerJobService.Fatal: {ex.Message}");
				}
				finally
				{
					// The next check is already scheduled, so this run asks for no reschedule.
					JobFinished(@params, false);
				}
			});

			return true;
		}

		public override bool OnStopJob(JobParameters @params)
		{
			try
			{
				var logger = EngineContext.Current.Resolve<ILogger>();
				logger.Info(0, "CheckerJobService.OnStopJob");
			}
			catch { }
			// Returning true asks the scheduler to reschedule the job.
			return true;
		}
	}
}
