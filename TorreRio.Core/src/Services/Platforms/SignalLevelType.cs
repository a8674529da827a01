namespace TorreRio.Core.Services.Platforms
{
    /// <summary>
    /// Cast from the platform's 0-4 signal levels, ordered from weakest to strongest.
    /// </summary>
    public enum SignalLevelType
    {
        Unknown = 0,
        Weak = 1,
        Moderate = 2,
        Good = 3,
        Great = 4
    }
}
