using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Runtime;
using TorreRio.Core.Infrastructure;
using TorreRio.Core.Models;
using TorreRio.Core.Services;
using TorreRio.Core.Services.Logging;
using TorreRio.Core.Services.Platforms;

namespace TorreRio.Droid
{
    /// <summary>
    /// The app's process. Keeps the crash report of an unhandled exception until it reaches the
    /// server, and sends the device info, both on EndlessService's start.
    /// </summary>
    [Application]
    public class MainApplication : Application
    {
        /// <summary>
        /// In the app's files folder, so the report outlives the process that crashed.
        /// </summary>
        private static string CrashReportFile => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "crash.log");

        /// <summary>
        /// One send at a time, so two starts do not both send the same report.
        /// </summary>
        private static readonly SemaphoreSlim _crashReportLock = new SemaphoreSlim(1, 1);

        #region [constructor]

        public MainApplication(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer)
        {
        }

        #endregion

        #region [static methodes]

        public static void LogUnhandledException(Exception exception)
        {
            try
            {
                EngineContext.Current.Resolve<ILogger>().Error(0, "MainApplication.UnhandledException", exception);

                // The process may end before the log is uploaded, so the trace is kept in a file as
                // well; a later report replaces an earlier one that was not sent yet.
                File.WriteAllText(CrashReportFile, ILoggerExtensions.GetFullTrace(exception));
            }
            catch
            {
            }
        }

        /// <summary>
        /// Runs in the background and sends the kept report for the first set slot; the file is
        /// deleted only once the server accepted it, so a failed send is retried on the next start.
        /// </summary>
        public static Task SendCrashReport()
        {
            return Task.Run(async () =>
            {
                var logger = EngineContext.Current.Resolve<ILogger>();
                await _crashReportLock.WaitAsync();
                try
                {
                    if (!File.Exists(CrashReportFile))
                    {
                        return;
                    }

                    var settings = EngineContext.Current.ApplicationSettings;
                    int slotCount = EngineContext.Current.Resolve<IDeviceService>().GetSimSlotCount();
                    int slot = Enumerable.Range(1, slotCount).FirstOrDefault(settings.IsSlotSet);
                    if (slot == 0)
                    {
                        return;
                    }

                    var log = new LogRequestData
                    {
                        Level = LogLevel.FATAL,
                        Message = "CrashReport :: " + File.ReadAllText(CrashReportFile),
                        TimeStamp = File.GetLastWriteTime(CrashReportFile)
                    };
                    if (await EngineContext.Current.Resolve<IGalraVexClient>().LogInnerTask(slot, new[] { log }))
                    {
                        File.Delete(CrashReportFile);
                    }
                }
                catch (Exception ex)
                {
                    logger.Warning(0, "MainApplication.SendCrashReport.Error", ex);
                }
                finally
                {
                    _crashReportLock.Release();
                }
            });
        }

        /// <summary>
        /// Runs in the background, so the service's start does not wait on the network.
        /// </summary>
        public static Task SendDeviceInfo()
        {
            return Task.Run(async () =>
            {
                var logger = EngineContext.Current.Resolve<ILogger>();
                try
                {
                    var settings = EngineContext.Current.ApplicationSettings;
                    int slotCount = EngineContext.Current.Resolve<IDeviceService>().GetSimSlotCount();
                    foreach (int slot in Enumerable.Range(1, slotCount).Where(settings.IsSlotSet))
                    {
                        if (!await EngineContext.Current.Resolve<IGalraVexClient>().SendDeviceInfo(slot))
                        {
                            logger.Warning(slot, "MainApplication.SendDeviceInfo: not sent");
                        }
                    }
                }
                catch (Exception ex)
                {
                    logger.Warning(0, "MainApplication.SendDeviceInfo.Error", ex);
                }
            });
        }

        #endregion
    }
}
