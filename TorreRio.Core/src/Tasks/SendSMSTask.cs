using System;
using System.Threading.Tasks;
using TorreRio.Core.Infrastructure;
using TorreRio.Core.Services;
using TorreRio.Core.Services.Platforms;

namespace TorreRio.Core.Tasks
{
    /// <summary>
    /// Fetches one message for the slot from the server and sends it, after checks on queue id,
    /// permissions, signal and internet.
    /// </summary>
    public class SendSMSTask : TaskBase
    {
        public readonly int Slot;

        #region [constructor]

        public SendSMSTask(int slot)
        {
            Slot = slot;
        }

        #endregion

        #region [methodes]

        /// <summary>
        /// The parameterless run always sends as SMSSender.SENDER.
        /// </summary>
        public override async Task<bool> Run()
        {
            return await Run(SMSSender.SENDER);
        }

        public async Task<bool> Run(SMSSender sender)
        {
            try
            {
                OnLog("Run");
                var applicationSettings = EngineContext.Current.ApplicationSettings;
                var diagnostics = EngineContext.Current.ApplicationDiagnosticsSendSMS.GetValue(Slot);
                var settingsService = EngineContext.Current.Resolve<ISettingsService>();
                // The attempt time is saved first, so every early exit below still records it.
                diagnostics.LastSendAttemp = DateTime.Now;
                await settingsService.SaveSettingsPart(diagnostics);

                #region [checker]

                if (string.IsNullOrEmpty(applicationSettings.GetQueueId(Slot)))
                {
                    OnLog("QueueId is not set!");
                    return false;
                }
                // Short-circuit: a later permission is only checked once the earlier ones are
                // granted.
                if (!CheckPermission(PlatformPermission.ReadPhoneState) || !CheckPermission(PlatformPermission.SendSMS)
                    || !CheckPermission(PlatformPermission.AccessNetworkState))
                {
                    OnLog("Cannot send SMS!");
                    return false;
                }
                var deviceService = EngineContext.Current.Resolve<IDeviceService>();
                var signalStrength = await deviceService.GetSignalStrength(Slot);
                // Relies on SignalLevelType being ordered from weakest to strongest.
                if (signalStrength < SignalLevelType.Weak)
                {
                    OnLog($"Signal strength is {signalStrength}!");
                    return false;
                }
                if (!await deviceService.HasInternetConnection())
                {
                    OnLog($"No internet connection!");
                    return false;
                }

                #endregion

                var galraVexClient = EngineContext.Current.Resolve<IGalraVexClient>();
                var message = await galraVexClient.GetMessageToSend(Slot);
                if (message == null)
                {
                    OnLog("No message");
                    return false;
                }
                // The waiting count is stored even when the message turns out to have no data.
                applicationSettings.SetSlotSmsWaiting(message.QueueCount, Slot);

                #region [checker]

                // A hash mismatch means the server's gateway settings changed, so they are
                // refetched before sending.
                if (message.SettingsHash != applicationSettings.GetGatewaySettingsHash(Slot))
                {
                    OnLog("Get settings");
                    var settingsResponse = await galraVexClient.GetSettings(Slot);
                    if (settingsResponse?.Settings != null)
                    {
                        // Hash and settings change together, and only when settings came back;
                        // otherwise the old hash stays and the next run refetches.
                        applicationSettings.SetGatewaySettingsHash(settingsResponse.Hash, Slot);
                        applicationSettings.SetGatewaySettings(settingsResponse.Settings, Slot);
                    }
                }
                // Saved every time, to persist the waiting count and any new settings.
                await settingsService.SaveSettings(applicationSettings);
                // Checked after saving, so settings still update for a message without data.
                if (message.Data == null)
                {
                    OnLog("No message data ");
                    return false;
                }

                #endregion

                var messageData = message.Data;
                var number = messageData.Number;
                OnLog("Send SMS");
                if (!await deviceService.SendSMS(sender, messageData.Id, Slot, number, messageData.Text))
                {
                    OnLog("Send SMS error!");
                    return false;
                }
                // LastSend moves only after the device reports success.
                diagnostics.LastSend = DateTime.Now;
                await settingsService.SaveSettingsPart(diagnostics);

                return true;
            }
            catch (Exception ex)
            {
                OnError("Send SMS error", ex);
            }
            return false;
        }

        /// <summary>
        /// Requests a missing permission once and checks again straight after; false means it is
        /// still not granted.
        /// </summary>
        private bool CheckPermission(PlatformPermission permission)
        {
            var permissionService = EngineContext.Current.Resolve<IPermissionService>();
            if (!permissionService.HasPermission(permission))
            {
                permissionService.RequestPermission(permission);
                if (!permissionService.HasPermission(permission))
                {
                    OnLog($"CheckPermission: Permission {permission} denied!");
                    return false;
                }
            }
            return true;
        }

        #endregion
    }
}
