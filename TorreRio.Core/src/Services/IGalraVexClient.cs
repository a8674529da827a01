using System.Collections.Generic;
using System.Threading.Tasks;
using TorreRio.Core.Entities.Sys;
using TorreRio.Core.Infrastructure;
using TorreRio.Core.Models;

namespace TorreRio.Core.Services
{
    /// <summary>
    /// The gateway's API, each call for a SIM slot's queue. A failed call gives false or null.
    /// </summary>
    public interface IGalraVexClient
    {
        Task<bool> ExistSettings(int slot, string queueId);
        Task<GetSettingsResponse> GetSettings(int slot);
        Task<GetMessageToSendResponse> GetMessageToSend(int slot);
        Task<bool> IncommingMessage(int slot, SMS sms);

        /// <summary>
        /// Queues the report and sends the slot's request queue.
        /// </summary>
        Task<bool> UpdateMessage(int slot, UpdateMessageRequestData data);

        /// <summary>
        /// Sends the slot's queued requests in order; true when none is left.
        /// </summary>
        Task<bool> RunQueue(int slot);
        Task<bool> Log(int slot, IEnumerable<LogRequestData> logs);
        Task<bool> LogInnerTask(int slot, LogRequestData[] logs);
        Task<bool> SendDeviceInfo(int slot);
        Task<GetVersionInfoResponse> GetVersionInfo();
        Task<bool> ReportCall(int slot, CallStateItem call);
    }
}
