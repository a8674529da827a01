using System;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TorreRio.Core.Infrastructure;
using TorreRio.Core.Services.Platforms;

namespace TorreRio.Tests
{
    /// <summary>
    /// The server stand-in of the test process, on a free loopback port; the phone reaches it through
    /// the proxy setting, as a run does, and the tests feed and read it through its admin calls.
    /// </summary>
    public static class ServerFixture
    {
        /// <summary>
        /// Several test classes may call Ensure at once; the lock lets only one of them start the
        /// server.
        /// </summary>
        private static readonly object _lock = new object();
        /// <summary>
        /// Bypasses the default proxy that Ensure sets, so admin calls go straight to the server
        /// and are not sent as proxy requests.
        /// </summary>
        private static readonly HttpClient _admin = new HttpClient(new HttpClientHandler { UseProxy = false });
        private static string _address;

        public static void Ensure()
        {
            lock (_lock)
            {
                if (_address != null)
                {
                    return;
                }
                // Port 0 asks the system for a free loopback port. The listener is stopped again
                // at once so the server can bind that port.
                var listener = new TcpListener(IPAddress.Loopback, 0);
                listener.Start();
                var port = ((IPEndPoint)listener.LocalEndpoint).Port;
                listener.Stop();
                _address = $"http://127.0.0.1:{port}";
                // Every HttpClient in the process that keeps its default proxy, the app's
                // included, now routes through this server.
                HttpClient.DefaultProxy = new WebProxy(_address);
                // Blocks until the server listens, so no test can send before it is up.
                GalraVexServer.Program.Build(new[] { "--urls", _address }).StartAsync().Wait();
            }
        }

        public static string NewQueueId()
        {
            // The range gives a ten-digit id, from 1000000000 to 2147483646. The welcome page
            // refuses an id of another length.
            return new Random().Next(1000000000, int.MaxValue).ToString();
        }

        public static Task CreateQueue(string queueId, object settings = null)
        {
            return Send(HttpMethod.Post, "/admin/queues", new { QueueId = queueId, Settings = settings });
        }

        public static async Task<Guid> AddMessage(string queueId, string number, string text)
        {
            return (await Send(HttpMethod.Post, $"/admin/queues/{queueId}/messages", new { Number = number, Text = text }))["Id"].ToObject<Guid>();
        }

        public static Task SetVersion(string version, string url)
        {
            return Send(HttpMethod.Put, "/admin/version", new { Version = version, Released = DateTime.Today, Url = url });
        }

        public static JObject Queue(string queueId)
        {
            // Synchronous so it can be used inside WaitUntil conditions. Like every admin call, it
            // throws when the server answers with a non-success status.
            return (JObject)Send(HttpMethod.Get, $"/admin/queues/{queueId}", null).Result;
        }

        /// <summary>
        /// Creates a queue on the server and pairs the phone's SIM 1 with it.
        /// </summary>
        public static async Task<string> PairSlot1(object settings = null)
        {
            var queueId = NewQueueId();
            await CreateQueue(queueId, settings);
            await SetSlot1Queue(queueId);
            return queueId;
        }

        public static async Task SetSlot1Queue(string queueId)
        {
            var settings = EngineContext.Current.ApplicationSettings;
            settings.SetQueueId(queueId, 1);
            await EngineContext.Current.Resolve<ISettingsService>().SaveSettings(settings);
        }

        private static async Task<JToken> Send(HttpMethod method, string path, object body)
        {
            var request = new HttpRequestMessage(method, _address + path);
            if (body != null)
            {
                request.Content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
            }
            var response = await _admin.SendAsync(request);
            response.EnsureSuccessStatusCode();
            var text = await response.Content.ReadAsStringAsync();
            // An empty body becomes null rather than a parse error.
            return string.IsNullOrEmpty(text) ? null : JToken.Parse(text);
        }
    }
}
