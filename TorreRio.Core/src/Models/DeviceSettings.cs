/*
 * Settings holding a device's unique id string.
 */
using TorreRio.Core.Services.Platforms;
using Newtonsoft.Json;

namespace TorreRio.Core.Models
{
	public class DeviceSettings : ISettings
	{
		public string UniqueId { get; set; }

		public void Init()
		{
		}
	}
}
