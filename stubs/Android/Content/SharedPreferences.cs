// Stands in for android.content.SharedPreferences: named string preferences, kept in a JSON file
// in the shared_prefs folder of the phone's data folder and written on every commit.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace Android.Content
{
    public interface ISharedPreferences
    {
        string GetString(string key, string defValue);
        ISharedPreferencesEditor Edit();
    }

    public interface ISharedPreferencesEditor
    {
        ISharedPreferencesEditor PutString(string key, string value);
        ISharedPreferencesEditor Clear();
        bool Commit();
    }

    internal sealed class SharedPreferencesFile : Java.Lang.Object, ISharedPreferences
    {
        private readonly string _file;
        private readonly Dictionary<string, string> _values;

        public SharedPreferencesFile(string file)
        {
            _file = file;
            _values = File.Exists(file) ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(file)) : new Dictionary<string, string>();
        }

        public string GetString(string key, string defValue)
        {
            lock (_values)
            {
                return _values.TryGetValue(key, out var value) ? value : defValue;
            }
        }

        public ISharedPreferencesEditor Edit() => new Editor(this);

        private sealed class Editor : Java.Lang.Object, ISharedPreferencesEditor
        {
            private readonly SharedPreferencesFile _preferences;
            private readonly Dictionary<string, string> _changes = new Dictionary<string, string>();
            private bool _clear;

            public Editor(SharedPreferencesFile preferences)
            {
                _preferences = preferences;
            }

            public ISharedPreferencesEditor PutString(string key, string value)
            {
                _changes[key] = value;
                return this;
            }

            public ISharedPreferencesEditor Clear()
            {
                _clear = true;
                return this;
            }

            public bool Commit()
            {
                var values = _preferences._values;
                lock (values)
                {
                    // As on Android, a clear applies before the puts of the same edit, and a null
                    // value removes its key.
                    if (_clear)
                    {
                        values.Clear();
                    }
                    foreach (var change in _changes)
                    {
                        if (change.Value == null)
                        {
                            values.Remove(change.Key);
                        }
                        else
                        {
                            values[change.Key] = change.Value;
                        }
                    }
                    Directory.CreateDirectory(Path.GetDirectoryName(_preferences._file));
                    File.WriteAllText(_preferences._file + ".tmp", JsonConvert.SerializeObject(values, Formatting.Indented));
                    File.Move(_preferences._file + ".tmp", _preferences._file, true);
                }
                return true;
            }
        }
    }
}
