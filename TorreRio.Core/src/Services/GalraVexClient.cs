using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using TorreRio.Core.Entities.Sys;
using TorreRio.Core.Infrastructure;
using TorreRio.Core.Models;
using TorreRio.Core.Services.Logging;
using TorreRio.Core.Services.Platforms;

namespace TorreRio.Core.Services
{
    /// <summary>
    /// JSON over HTTP to the slot's ApiBaseUrl, every call under the slot's queue. A failed call
    /// is logged as a warning for the slot and comes back as false or null, never as an exception.
    /// </summary>
    public class GalraVexClient : IGalraVexClient
    {
        /// <summary>
        /// Created on first use, so a proxy set before it (HttpClient.DefaultProxy, http_proxy) is
        /// the one taken; the timeout keeps a silent server from holding a loop for long.
        /// </summary>
        private static readonly Lazy<HttpClient> _httpClient = new Lazy<HttpClient>(() => new HttpClient { Timeout = TimeSpan.FromSeconds(15) });

        /// <summary>
        /// Status reports not yet accepted by the server, per slot, oldest first; kept in memory only.
        /// </summary>
        private readonly Dictionary<int, Queue<UpdateMessageRequestData>> _requestQueues = new Dictionary<int, Queue<UpdateMessageRequestData>>();
        private readonly Dictionary<int, SemaphoreSlim> _requestQueueLocks = new Dictionary<int, SemaphoreSlim>();

        #region [methodes]

        public async Task<bool> ExistSettings(int slot, string queueId)
        {
            try
            {
                // An unknown queue answers 404, which throws like any other error status.
                await Send(HttpMethod.Get, GetQueueUrl(slot, queueId, "exists"), null);
                return true;
            }
            catch (Exception ex)
            {
                Warning(slot, nameof(ExistSettings), ex);
            }
            return false;
        }

        public async Task<GetSettingsResponse> GetSettings(int slot)
        {
            try
            {
                var json = await Send(HttpMethod.Get, GetQueueUrl(slot, "settings"), null);
                return JsonConvert.DeserializeObject<GetSettingsResponse>(json);
            }
            catch (Exception ex)
            {
                Warning(slot, nameof(GetSettings), ex);
            }
            return null;
        }

        public async Task<GetMessageToSendResponse> GetMessageToSend(int slot)
        {
            try
            {
                // POST, since taking the message removes it from the queue's outbox.
                var json = await Send(HttpMethod.Post, GetQueueUrl(slot, "messages/next"), null);
                return JsonConvert.DeserializeObject<GetMessageToSendResponse>(json);
            }
            catch (Exception ex)
            {
                Warning(slot, nameof(GetMessageToSend), ex);
            }
            return null;
        }

        public async Task<bool> IncommingMessage(int slot, SMS sms)
        {
            try
            {
                await Send(HttpMethod.Post, GetQueueUrl(slot, "incoming"), sms);
                return true;
            }
            catch (Exception ex)
            {
                Warning(slot, nameof(IncommingMessage), ex);
            }
            return false;
        }

        public async Task<bool> UpdateMessage(int slot, UpdateMessageRequestData data)
        {
            lock (_requestQueues)
            {
                GetRequestQueue(slot).Enqueue(data);
            }
            return await RunQueue(slot);
        }

        /// <summary>
        /// Runs of one slot wait for each other, so a report is never sent twice at once. The first
        /// refused report stops the run, keeping it and the later ones in order for the next run.
        /// </summary>
        public async Task<bool> RunQueue(int slot)
        {
            SemaphoreSlim queueLock;
            lock (_requestQueues)
            {
                if (!_requestQueueLocks.TryGetValue(slot, out queueLock))
                {
                    queueLock = new SemaphoreSlim(1, 1);
                    _requestQueueLocks[slot] = queueLock;
                }
            }
            await queueLock.WaitAsync();
            try
            {
                while (true)
                {
                    UpdateMessageRequestData data;
                    lock (_requestQueues)
                    {
                        var queue = GetRequestQueue(slot);
                        if (queue.Count == 0)
                        {
                            return true;
                        }
                        data = queue.Peek();
                    }
                    try
                    {
                        await Send(HttpMethod.Post, GetQueueUrl(slot, "status"), data);
                    }
                    catch (Exception ex)
                    {
                        Warning(slot, nameof(RunQueue), ex);
                        return false;
                    }
                    lock (_requestQueues)
                    {
                        GetRequestQueue(slot).Dequeue();
                    }
                }
            }
            finally
            {
                queueLock.Release();
            }
        }

        public async Task<bool> Log(int slot, IEnumerable<LogRequestData> logs)
        {
            try
            {
                return await LogInnerTask(slot, logs.ToArray());
            }
            catch (Exception ex)
            {
                Warning(slot, nameof(Log), ex);
            }
            return false;
        }

        public async Task<bool> LogInnerTask(int slot, LogRequestData[] logs)
        {
            try
            {
                await Send(HttpMethod.Post, GetQueueUrl(slot, "logs"), logs);
                return true;
            }
            catch
            {
                // Not logged: the logger keeps the refused batch and notes the failure itself, and
                // a warning written here would start another upload of the same batch.
            }
            return false;
        }

        public async Task<bool> SendDeviceInfo(int slot)
        {
            try
            {
                var deviceService = EngineContext.Current.Resolve<IDeviceService>();
                await Send(HttpMethod.Post, GetQueueUrl(slot, "device"), new
                {
                    Slot = slot,
                    DeviceId = deviceService.GetDeviceId(),
                    Manufacturer = deviceService.GetDeviceManufacturer(),
                    Model = deviceService.GetDeviceModel(),
                    OSVersion = deviceService.GetOSVersion(),
                    AppVersion = deviceService.GetAppVersion()
                });
                return true;
            }
            catch (Exception ex)
            {
                Warning(slot, nameof(SendDeviceInfo), ex);
            }
            return false;
        }

        /// <summary>
        /// Asks slot 1's server, since the version is the same for every queue.
        /// </summary>
        public async Task<GetVersionInfoResponse> GetVersionInfo()
        {
            try
            {
                var json = await Send(HttpMethod.Get, GetUrl(1, "version"), null);
                return JsonConvert.DeserializeObject<GetVersionInfoResponse>(json);
            }
            catch (Exception ex)
            {
                Warning(0, nameof(GetVersionInfo), ex);
            }
            return null;
        }

        public async Task<bool> ReportCall(int slot, CallStateItem call)
        {
            try
            {
                await Send(HttpMethod.Post, GetQueueUrl(slot, "calls"), new
                {
                    Slot = slot,
                    call.Number,
                    Status = call.ActualCallStatus,
                    call.History,
                    call.StartedAt,
                    call.EndedAt,
                    call.Primary
                });
                return true;
            }
            catch (Exception ex)
            {
                Warning(slot, nameof(ReportCall), ex);
            }
            return false;
        }

        /// <summary>
        /// Only called under the _requestQueues lock.
        /// </summary>
        private Queue<UpdateMessageRequestData> GetRequestQueue(int slot)
        {
            if (!_requestQueues.TryGetValue(slot, out var queue))
            {
                queue = new Queue<UpdateMessageRequestData>();
                _requestQueues[slot] = queue;
            }
            return queue;
        }

        /// <summary>
        /// The base address may be given with or without its trailing slash.
        /// </summary>
        private static string GetUrl(int slot, string path)
        {
            string baseUrl = EngineContext.Current.ApplicationSettings.GetGatewaySettings(slot).ApiBaseUrl;
            return baseUrl.TrimEnd('/') + "/" + path;
        }

        private static string GetQueueUrl(int slot, string action)
        {
            return GetQueueUrl(slot, EngineContext.Current.ApplicationSettings.GetQueueId(slot), action);
        }

        private static string GetQueueUrl(int slot, string queueId, string action)
        {
            return GetUrl(slot, $"queues/{Uri.EscapeDataString(queueId ?? "")}/{action}");
        }

        /// <summary>
        /// Gives the answer's body; an error status throws like no answer does, so both end in the
        /// caller's catch.
        /// </summary>
        private static async Task<string> Send(HttpMethod method, string url, object data)
        {
            using (var request = new HttpRequestMessage(method, url))
            {
                if (data != null)
                {
                    request.Content = new StringContent(JsonConvert.SerializeObject(data), Encoding.UTF8, "application/json");
                }
                using (var response = await _httpClient.Value.SendAsync(request))
                {
                    response.EnsureSuccessStatusCode();
                    return await response.Content.ReadAsStringAsync();
                }
            }
        }

        /// <summary>
        /// A logger that fails is ignored, so a failed call still never throws.
        /// </summary>
        private static void Warning(int slot, string caller, Exception ex)
        {
            try
            {
                EngineContext.Current.Resolve<ILogger>().Warning(slot, $"GalraVexClient.{caller}: {ex.Message}", ex);
            }
            catch
            {
            }
        }

        #endregion
    }
}
