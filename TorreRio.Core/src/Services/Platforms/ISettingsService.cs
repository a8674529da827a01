using System.Threading.Tasks;

namespace TorreRio.Core.Services.Platforms
{
    public interface ISettingsService
    {
        Task<T> GetSettings<T>() where T : class, ISettings, new();

        Task SaveSettings<T>(T settings) where T : class, ISettings;

        Task SaveSettingsPart<T>(T settingsPart) where T : class, ISettingsPart;

        Task ClearSettings<T>() where T : class, ISettings;

        Task<bool> ClearAllSettings();
    }
}
