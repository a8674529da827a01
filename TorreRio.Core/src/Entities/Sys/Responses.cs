using System;
using TorreRio.Core.Models;

namespace TorreRio.Core.Entities.Sys
{
    /// <summary>
    /// A queue's gateway settings and the hash the server computed from them.
    /// </summary>
    public class GetSettingsResponse
    {
        public GatewaySettings Settings { get; set; }
        public string Hash { get; set; }
    }

    /// <summary>
    /// The oldest message of the queue's outbox (Data, null when there is none), how many remain
    /// and the hash of the queue's current settings.
    /// </summary>
    public class GetMessageToSendResponse
    {
        public int QueueCount { get; set; }
        public string SettingsHash { get; set; }
        public MessageToSend Data { get; set; }
    }

    public class MessageToSend
    {
        public Guid Id { get; set; }
        public string Number { get; set; }
        public string Text { get; set; }
    }

    public class GetVersionInfoResponse
    {
        public MobileVersionInfo Mobile { get; set; }
    }

    public class MobileVersionInfo
    {
        public string Version { get; set; }
        public DateTime Released { get; set; }
        public string Url { get; set; }
    }
}
