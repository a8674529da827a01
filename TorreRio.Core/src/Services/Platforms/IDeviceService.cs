using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using TorreRio.Core.Models;

namespace TorreRio.Core.Services.Platforms
{
    /// <summary>
    /// The phone: its SIM slots (numbered from 1), network, SMS, identity and the background task.
    /// </summary>
    public interface IDeviceService
    {
        int GetSimSlotCount();
        bool HasActiveSubscription(int slot);
        Task<SignalLevelType> GetSignalStrength(int slot);
        Task<bool> HasInternetConnection();

        /// <summary>
        /// The SMS received on the slot from the given time on.
        /// </summary>
        Task<List<SMS>> ReadSMS(int slot, DateTime from);
        Task<bool> SendSMS(SMSSender sender, Guid id, int slot, string number, string text);

        string MemoryInfo();
        string GetDeviceId();
        string GetDeviceManufacturer();
        string GetDeviceModel();
        string GetAppVersion();
        string GetOSVersion();

        void ScheduleTaskChecker();
        bool CanSendSMSBackgroundTaskStart();
        Task<bool> IsSendSMSBackgroundTaskRunning();
        Task<bool> StartSendSMSBackgroundTask(string reason);
        Task<bool> StopSendSMSBackgroundTask(string reason);
        Task ShowIgnoreBatteryOptimizationSettings();
    }
}
