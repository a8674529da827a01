using System;
using System.Threading.Tasks;
using TorreRio.Core.Infrastructure;
using TorreRio.Core.Services;
using TorreRio.Core.Services.Platforms;

namespace TorreRio.Core.Tasks
{
    /// <summary>
    /// Forwards SMS received on the slot since the last successful read to the server.
    /// </summary>
    public class ReadSMSTask : TaskBase
    {
        #region [properties]

        public int Slot { get; private set; }

        #endregion

        #region [constructor]

        public ReadSMSTask(int slot)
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
                if (!EngineContext.Current.ApplicationSettings.GetGatewaySettings(Slot).ReadSMS)
                {
                    // Disabled reading counts as success, not failure.
                    return true;
                }
                var diagnostics = EngineContext.Current.ApplicationDiagnosticsReadSMS.GetValue(Slot);
                var settingsService = EngineContext.Current.Resolve<ISettingsService>();
                // The attempt time is saved before any work, so it is recorded even if the read
                // later fails.
                diagnostics.LastReadAttemp = DateTime.Now;
                await settingsService.SaveSettingsPart(diagnostics);
                // Taken before reading so texts arriving during the upload fall in the next
                // window.
                DateTime readAt = DateTime.Now;
                // On the first run the window starts now, so older texts already on the phone are
                // skipped.
                DateTime readFrom = diagnostics.LastReadAt == DateTime.MinValue ? readAt : diagnostics.LastReadAt;
                var messages = await EngineContext.Current.Resolve<IDeviceService>().ReadSMS(Slot, readFrom);
                var galraVexClient = EngineContext.Current.Resolve<IGalraVexClient>();
                OnLog($"Readed {messages.Count} sms from: {readFrom:dd.MM.yyyy HH:mm:ss.fff}");
                foreach (var m in messages)
                {
                    var result = await galraVexClient.IncommingMessage(Slot, m);
                    if (!result)
                    {
                        // One failed upload aborts the run before LastReadAt moves, so the whole
                        // window is read again next time and earlier texts in it are sent twice.
                        throw new Exception("Incomming message not created!");
                    }
                }
                // Saved only after every message was accepted.
                diagnostics.LastReadAt = readAt;
                await settingsService.SaveSettingsPart(diagnostics);
                OnLog("End");
                return true;
            }
            catch (Exception ex)
            {
                OnError("Read SMS error", ex);
            }
            return false;
        }

        #endregion
    }
}
