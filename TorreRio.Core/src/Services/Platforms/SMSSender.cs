namespace TorreRio.Core.Services.Platforms
{
    /// <summary>
    /// Who sent an SMS; the status receivers act only on the messages of their own sender.
    /// </summary>
    public enum SMSSender
    {
        Message = 1,
        SENDER = 2
    }
}
