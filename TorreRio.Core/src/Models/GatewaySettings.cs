using TorreRio.Core.Services.Logging;

namespace TorreRio.Core.Models
{
	/// <summary>
	/// A slot's gateway settings as the server hands them out; every interval is in seconds.
	/// </summary>
	public class GatewaySettings
	{
		public bool ReadSMS { get; set; } = true;
		public bool ReadCalls { get; set; }
		public int DelayBetweenMessages { get; set; } = 5;
		public int DelayBetweenCheckQueue { get; set; } = 30;
		public int ReadSMSLoopInterval { get; set; } = 60;
		public int LogLoopInterval { get; set; } = 300;
		public int BufferLoopInterval { get; set; } = 60;
		public int LogLoopCount { get; set; } = 20;
		public LogLevel LogMinimumLevel { get; set; } = LogLevel.INFO;
		public string ApiBaseUrl { get; set; } = "http://api.galravex.example/";
	}
}
