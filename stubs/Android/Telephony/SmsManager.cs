// Stands in for android.telephony.SmsManager: it divides a text into SMS parts and sends them
// through its subscription's SIM, which puts the message into the phone's sent box and fires the
// sent and delivered intents with Result.Ok.
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.StandIn;

namespace Android.Telephony
{
    public sealed class SmsManager : Java.Lang.Object
    {
        private SmsManager(int subscriptionId)
        {
            SubscriptionId = subscriptionId;
        }

        /// <summary>
        /// The manager of the default SIM, the one in the first slot.
        /// </summary>
        public static SmsManager Default => new SmsManager(Phone.SubscriptionId(1));

        public static SmsManager GetSmsManagerForSubscriptionId(int subscriptionId) => new SmsManager(subscriptionId);

        public int SubscriptionId { get; }

        /// <summary>
        /// A GSM 7-bit text takes 160 characters in one SMS and 153 a part in a longer one; any
        /// other text is sent as UCS-2, 70 and 67 characters.
        /// </summary>
        public IList<string> DivideMessage(string text)
        {
            bool gsm = text.All(c => c >= ' ' && c <= '~' || c == '\n' || c == '\r');
            int single = gsm ? 160 : 70, part = gsm ? 153 : 67;
            if (text.Length <= single)
            {
                return new List<string> { text };
            }
            var parts = new List<string>();
            for (int i = 0; i < text.Length; i += part)
            {
                parts.Add(text.Substring(i, System.Math.Min(part, text.Length - i)));
            }
            return parts;
        }

        public void SendTextMessage(string destinationAddress, string scAddress, string text, PendingIntent sentIntent, PendingIntent deliveryIntent) =>
            SendMultipartTextMessage(destinationAddress, scAddress, new List<string> { text }, new List<PendingIntent> { sentIntent }, new List<PendingIntent> { deliveryIntent });

        /// <summary>
        /// Each part's intents, where given, are fired as the part is sent and delivered.
        /// </summary>
        public void SendMultipartTextMessage(string destinationAddress, string scAddress, IList<string> parts, IList<PendingIntent> sentIntents, IList<PendingIntent> deliveryIntents)
        {
            Phone.RecordSentSms(new SentSms(destinationAddress, string.Concat(parts), SubscriptionId, parts.Count));
            foreach (var intent in (sentIntents ?? new PendingIntent[0]).Concat(deliveryIntents ?? new PendingIntent[0]))
            {
                intent?.Send(Result.Ok);
            }
        }
    }
}
