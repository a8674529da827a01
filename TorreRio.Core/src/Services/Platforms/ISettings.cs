namespace TorreRio.Core.Services.Platforms
{
    /// <summary>
    /// A settings object kept by ISettingsService; Init runs after every load.
    /// </summary>
    public interface ISettings
    {
        void Init();
    }

    /// <summary>
    /// A part of a settings object; saving the part saves the Settings that holds it.
    /// </summary>
    public interface ISettingsPart
    {
        ISettings Settings { get; }
    }
}
