/*
 * Stores settings objects as JSON strings in one Android shared-preferences file, with one entry
 * per settings type. A read deserializes the stored entry or, if there is none, creates and stores
 * a default instance, then calls its Init. Exceptions are swallowed, so callers get null, false or
 * nothing instead of a throw.
 */
using TorreRio.Core.Services.Platforms;
using System;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Android.Content;
using Android.App;
using TorreRio.Core.Services.Logging;
using TorreRio.Core.Infrastructure;

namespace TorreRio.Droid.Services.Platforms
{
    public class DroidSettingsService : ISettingsService
    {
        private const string KEY = "droid.app.settings";

        /// <summary>
        /// An empty or missing entry gives a new T that is written back at once, so the next read
        /// deserializes it. Any exception, such as malformed JSON, ends in null.
        /// </summary>
        public async Task<T> GetSettings<T>()
            where T : class, ISettings, new()
        {
            try
            {
                var sharedPreferences = GetSharedPreferences();

                var key = GetKey(typeof(T));

                string jsonString = sharedPreferences.GetString(key, "");

                T settings;

                if (string.IsNullOrEmpty(jsonString))
                {
                    settings = new T();

                    await SaveSettings<T>(settings);
                }
                else
                {
                    settings = JsonConvert.DeserializeObject<T>(jsonString);
                }

                settings?.Init();
                return settings;

            }
            catch (Exception)
            {
            }

            return null;
        }



        public Task SaveSettings<T>(T settings) where T : class, ISettings
        {
            try
            {
                // The key comes from the runtime type rather than T, so an instance of a derived
                // class is stored under the derived class's name.
                string key = GetKey(settings.GetType());

                var jsonString = JsonConvert.SerializeObject(settings);

                var sharedPreferences = GetSharedPreferences();

                var editor = sharedPreferences.Edit();

                editor.PutString(key, jsonString);
                // Commit writes synchronously, so the returned task is already complete.
                editor.Commit();
            }
            catch(Exception)
            {

            }

            return Task.CompletedTask;
        }

        string GetKey(Type t)
        {
            // For example, a type named AppSettings maps to "app.settings.AppSettings". The
            // namespace is not part of the key.
            return "app.settings." + t.Name;
        }

        ISharedPreferences GetSharedPreferences()
        {
            Context context = Application.Context;
            return context.GetSharedPreferences(KEY, FileCreationMode.MultiProcess);
        }

        public async Task SaveSettingsPart<T>(T settingsPart) where T : class, ISettingsPart
        {
            // Saves the part's owning settings object, so the whole parent is serialized again.
            await SaveSettings(settingsPart.Settings);
        }

        public Task ClearSettings<T>() where T :class, ISettings
        {
            try
            {

                var key = GetKey(typeof(T));

                var sharedPreferences = GetSharedPreferences();
                var editor = sharedPreferences.Edit();
                // A null value removes the entry, so a later GetSettings recreates the defaults.
                editor.PutString(key, null);
                editor.Commit();
            }
            catch (Exception)
            {
            }

            return Task.CompletedTask;
        }

        public Task<bool> ClearAllSettings()
        {
            try
            {
                var sharedPreferences = GetSharedPreferences();
                var editor = sharedPreferences.Edit();
                editor.Clear();
                editor.Commit();

                return Task.FromResult(true);
            }
            catch(Exception ex)
            {
                // Resolving the logger here depends on EngineContext being initialized.
                var logger = EngineContext.Current.Resolve<ILogger>();
                logger.Error(0, "DroidSettingsService.ClearAllSettings.Error", ex);
                
            }

            return Task.FromResult(false);
        }
    }
}
