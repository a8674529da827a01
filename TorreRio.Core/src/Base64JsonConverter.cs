using System.Text;
using Newtonsoft.Json;

namespace TorreRio.Core
{
    /// <summary>
    /// Wraps any value as base64 text of its JSON. CanConvert returns true for every type, so the
    /// converter applies wherever it is attached.
    /// </summary>
    public class Base64JsonConverter : JsonConverter
    {
        #region [overrides]

        public override bool CanConvert(System.Type objectType)
        {
            return true;
        } 

        public override object ReadJson(JsonReader reader, System.Type objectType, object existingValue, JsonSerializer serializer)
        {
            // A null or empty token reads back as null rather than failing in FromBase64String.
            string value = reader.Value?.ToString();
            if (string.IsNullOrEmpty(value)) { return null; }
            byte[] valueBytes = System.Convert.FromBase64String(value);
            // Read back as objectType, so a typed property gets its own type.
            return JsonConvert.DeserializeObject(Encoding.UTF8.GetString(valueBytes), objectType);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            string json = JsonConvert.SerializeObject(value);
            byte[] valueBytes = Encoding.UTF8.GetBytes(json);
            // Written as a JSON string, so the base64 text goes out quoted and reads back.
            writer.WriteValue(System.Convert.ToBase64String(valueBytes));
        } 

        #endregion
    }
}
