/*
 * Settings holding whether the usage agreement was accepted.
 */
using TorreRio.Core.Services.Platforms;
using Newtonsoft.Json;

namespace TorreRio.Core.Models
{
	public class UsageAgreement : ISettings
	{
		public bool Agree { get; set; }

		public void Init()
		{
		}
	}
}
