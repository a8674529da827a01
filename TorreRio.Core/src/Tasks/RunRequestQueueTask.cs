using System;
using System.Threading.Tasks;
using TorreRio.Core.Infrastructure;
using TorreRio.Core.Services;
using TorreRio.Core.Services.Platforms;

namespace TorreRio.Core.Tasks
{
    /// <summary>
    /// Kicks off sending of the slot's queued requests when the phone is online.
    /// </summary>
    public class RunRequestQueueTask : TaskBase
    {
        #region [properties]

        public int Slot { get; private set; }

        #endregion

        #region [constructor]

        public RunRequestQueueTask(int slot)
        {
            Slot = slot;
        }

        #endregion

        #region [methodes]

        public override async Task<bool> Run()
        {
            try
            {
                OnLog("Run");
                var diagnostics = EngineContext.Current.ApplicationDiagnosticsRunRequestQueue.GetValue(Slot);
                var settingsService = EngineContext.Current.Resolve<ISettingsService>();
                // Recorded before the connectivity check, so offline runs still show an attempt.
                diagnostics.LastRunRequestQueueAttemp = DateTime.Now;
                await settingsService.SaveSettingsPart(diagnostics);
                var deviceService = EngineContext.Current.Resolve<IDeviceService>();
                if (!await deviceService.HasInternetConnection())
                {
                    OnLog("No internet!");
                    return false;
                }
                var galraVexClient = EngineContext.Current.Resolve<IGalraVexClient>();
                // RunQueue is not awaited; true means the queue was started, not that it finished.
                galraVexClient.RunQueue(Slot);
                return true;
            }
            catch (Exception ex)
            {
                OnError("Run request queue error", ex);
            }
            return false;
        }

        #endregion
    }
}
