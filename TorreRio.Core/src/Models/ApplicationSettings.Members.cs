using Newtonsoft.Json;

namespace TorreRio.Core.Models
{
	/// <summary>
	/// The members that the JSON names of the stored fields are taken from; the fields carry the
	/// JSON, so these stay out of it.
	/// </summary>
	public partial class ApplicationSettings
	{
		[JsonIgnore] public GatewaySettings GatewaySettings => _gatewaySettings;
		[JsonIgnore] public GatewaySettings GatewaySettings2 => _gatewaySettings2;
		[JsonIgnore] public int SmsWaiting1 => _smsWaiting1;
		[JsonIgnore] public int SmsWaiting2 => _smsWaiting2;
		[JsonIgnore] public bool ShouldServiceRun1 => _shouldServiceRun1;
		[JsonIgnore] public bool ShouldServiceRun2 => _shouldServiceRun2;
		[JsonIgnore] public string QueueId => _queueId;
		[JsonIgnore] public string QueueId2 => _queueId2;
		[JsonIgnore] public string GatewaySettingsHash => _gatewaySettingsHash;
		[JsonIgnore] public string GatewaySettingsHash2 => _gatewaySettingsHash2;
	}
}
