// Stands in for android.os.Bundle: a map of named values, such as an intent's extras.
using System.Collections.Generic;

namespace Android.OS
{
    public sealed class Bundle : Java.Lang.Object
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public string GetString(string key) => Get<string>(key, null);

        internal void Put(string key, object value) => _values[key] = value;

        internal T Get<T>(string key, T defaultValue) => _values.TryGetValue(key, out var value) && value is T typed ? typed : defaultValue;
    }

    public interface IBinder
    {
    }
}
