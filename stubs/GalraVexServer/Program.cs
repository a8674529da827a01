// Stands in for the gateway's API server: the queues the phones are paired with, each with its
// gateway settings, the messages waiting to be sent and everything the phones report back, all
// kept in memory; plus the mobile version info, the portal's two pages that the app shows and a
// few admin calls to feed and read it.
// The phone reaches it through its proxy setting, so requests arrive in absolute form
// (GET http://api.galravex.example/queues/... HTTP/1.1); Kestrel routes those by their path.

using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GalraVexServer
{
    public static class Program
    {
        /// <summary>
        /// Dates stay the text the phone sent, so the admin view shows them unchanged.
        /// </summary>
        private static readonly JsonSerializerSettings _readSettings = new JsonSerializerSettings { DateParseHandling = DateParseHandling.None };

        public static void Main(string[] args)
        {
            Build(args).Run();
        }

        /// <summary>
        /// A new server with empty state; the caller runs it (Run, or StartAsync/StopAsync in a
        /// test) on the address given by --urls.
        /// </summary>
        public static WebApplication Build(string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);
            builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
            var app = builder.Build();

            var queues = new Dictionary<string, GatewayQueue>();
            JToken mobileVersion = null;

            #region [phone calls]

            app.MapGet("/queues/{queueId}/exists", (string queueId) =>
            {
                lock (queues)
                {
                    return queues.ContainsKey(queueId) ? Results.Ok() : Results.NotFound();
                }
            });

            app.MapGet("/queues/{queueId}/settings", (string queueId) =>
            {
                lock (queues)
                {
                    return queues.TryGetValue(queueId, out var queue)
                        ? Json(new { queue.Settings, Hash = queue.SettingsHash })
                        : Results.NotFound();
                }
            });

            app.MapPost("/queues/{queueId}/messages/next", (string queueId) =>
            {
                lock (queues)
                {
                    if (!queues.TryGetValue(queueId, out var queue))
                    {
                        return Results.NotFound();
                    }
                    var message = queue.Outbox.FirstOrDefault();
                    if (message != null)
                    {
                        queue.Outbox.RemoveAt(0);
                        queue.Taken.Add(message);
                    }
                    return Json(new { QueueCount = queue.Outbox.Count, queue.SettingsHash, Data = message });
                }
            });

            // What the phone reports is kept as it came, under the queue; logs come as a batch.
            var reports = new (string Action, JTokenType Type, Func<GatewayQueue, List<JToken>> List)[]
            {
                ("incoming", JTokenType.Object, q => q.Incoming),
                ("status", JTokenType.Object, q => q.Statuses),
                ("logs", JTokenType.Array, q => q.Logs),
                ("device", JTokenType.Object, q => q.Devices),
                ("calls", JTokenType.Object, q => q.Calls)
            };
            foreach (var report in reports)
            {
                app.MapPost("/queues/{queueId}/" + report.Action, async (string queueId, HttpRequest request) =>
                {
                    var body = await ReadJson(request);
                    lock (queues)
                    {
                        if (!queues.TryGetValue(queueId, out var queue))
                        {
                            return Results.NotFound();
                        }
                        if (body?.Type != report.Type)
                        {
                            return Results.BadRequest();
                        }
                        report.List(queue).Add(body);
                        return Results.Ok();
                    }
                });
            }

            app.MapGet("/version", () =>
            {
                lock (queues)
                {
                    return Json(new { Mobile = mobileVersion });
                }
            });

            #endregion

            #region [portal pages]

            // The portal's pages that the app's tabs show in a web view: a plain page each, with a
            // file input, on the portal's host only.
            foreach (var (path, title) in new[] { ("/phone-sync", "Phone sync"), ("/statistics", "Statistics") })
            {
                app.MapGet(path, () => Results.Content($"<title>{title}</title><input type=\"file\" multiple>", "text/html"))
                    .RequireHost("www.galravex.example");
            }

            #endregion

            #region [admin calls]

            // Creates the queue, or gives an existing one new settings; no settings means the
            // app's defaults.
            app.MapPost("/admin/queues", async (HttpRequest request) =>
            {
                var body = await ReadJson(request) as JObject;
                var queueId = body?.GetValue("QueueId", StringComparison.OrdinalIgnoreCase)?.ToString();
                var settings = body?.GetValue("Settings", StringComparison.OrdinalIgnoreCase);
                if (string.IsNullOrEmpty(queueId) || (settings != null && settings.Type != JTokenType.Object && settings.Type != JTokenType.Null))
                {
                    return Results.BadRequest();
                }
                lock (queues)
                {
                    if (!queues.TryGetValue(queueId, out var queue))
                    {
                        queue = new GatewayQueue { QueueId = queueId };
                        queues[queueId] = queue;
                    }
                    if (settings is JObject || queue.Settings == null)
                    {
                        queue.SetSettings(settings as JObject ?? new JObject());
                    }
                    return Json(new { queue.QueueId, queue.SettingsHash });
                }
            });

            app.MapPost("/admin/queues/{queueId}/messages", async (string queueId, HttpRequest request) =>
            {
                var body = await ReadJson(request) as JObject;
                var number = body?.GetValue("Number", StringComparison.OrdinalIgnoreCase)?.ToString();
                if (string.IsNullOrEmpty(number))
                {
                    return Results.BadRequest();
                }
                lock (queues)
                {
                    if (!queues.TryGetValue(queueId, out var queue))
                    {
                        return Results.NotFound();
                    }
                    var message = new Message
                    {
                        Id = Guid.NewGuid(),
                        Number = number,
                        Text = body.GetValue("Text", StringComparison.OrdinalIgnoreCase)?.ToString() ?? ""
                    };
                    queue.Outbox.Add(message);
                    return Json(new { message.Id });
                }
            });

            app.MapPut("/admin/version", async (HttpRequest request) =>
            {
                var body = await ReadJson(request);
                if (body?.Type != JTokenType.Object)
                {
                    return Results.BadRequest();
                }
                lock (queues)
                {
                    mobileVersion = body;
                }
                return Results.Ok();
            });

            app.MapGet("/admin/queues/{queueId}", (string queueId) =>
            {
                lock (queues)
                {
                    return queues.TryGetValue(queueId, out var queue) ? Json(queue) : Results.NotFound();
                }
            });

            #endregion

            return app;
        }

        #region [helpers]

        /// <summary>
        /// Null when the body is empty or not JSON.
        /// </summary>
        private static async Task<JToken> ReadJson(HttpRequest request)
        {
            using var reader = new StreamReader(request.Body);
            var text = await reader.ReadToEndAsync();
            try
            {
                return JsonConvert.DeserializeObject<JToken>(text, _readSettings);
            }
            catch (JsonException)
            {
                return null;
            }
        }

        /// <summary>
        /// Written by Newtonsoft, like the app reads it: Guids as strings, dates in ISO form.
        /// </summary>
        private static IResult Json(object value)
        {
            return Results.Content(JsonConvert.SerializeObject(value, Formatting.Indented), "application/json");
        }

        #endregion
    }

    public class Message
    {
        public Guid Id { get; set; }
        public string Number { get; set; }
        public string Text { get; set; }
    }

    /// <summary>
    /// One queue's state; Taken holds the messages handed to the phone, oldest first.
    /// </summary>
    public class GatewayQueue
    {
        public string QueueId { get; set; }
        public JObject Settings { get; private set; }
        public string SettingsHash { get; private set; }
        public List<Message> Outbox { get; } = new List<Message>();
        public List<Message> Taken { get; } = new List<Message>();
        public List<JToken> Incoming { get; } = new List<JToken>();
        public List<JToken> Statuses { get; } = new List<JToken>();
        public List<JToken> Logs { get; } = new List<JToken>();
        public List<JToken> Devices { get; } = new List<JToken>();
        public List<JToken> Calls { get; } = new List<JToken>();

        /// <summary>
        /// The hash is the SHA-256 of the settings' compact JSON, so any change gives a new hash.
        /// </summary>
        public void SetSettings(JObject settings)
        {
            Settings = settings;
            SettingsHash = Convert.ToHexStringLower(SHA256.HashData(Encoding.UTF8.GetBytes(settings.ToString(Formatting.None))));
        }
    }
}
