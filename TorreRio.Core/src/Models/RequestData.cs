using System;
using TorreRio.Core.Services.Logging;

namespace TorreRio.Core.Models
{
	/// <summary>
	/// A sent or delivered report of a message fetched from the server.
	/// </summary>
	public class UpdateMessageRequestData
	{
		public enum UpdateMessageStatus
		{
			Sent,
			NotSent,
			Delivered,
			NotDelivered
		}

		public Guid Id { get; set; }
		public DateTime TimeStamp { get; set; }
		public int TotalParts { get; set; }
		public UpdateMessageStatus Status { get; set; }
	}

	public class LogRequestData
	{
		public LogLevel Level { get; set; }
		public string Message { get; set; }
		public DateTime TimeStamp { get; set; }
	}

	/// <summary>
	/// An SMS received by the phone.
	/// </summary>
	public class SMS
	{
		public string Number { get; set; }
		public string Text { get; set; }
		public DateTime ReceivedAt { get; set; }
	}
}
