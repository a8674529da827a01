using System;

namespace TorreRio.Core.Services.Logging
{
    public class LogItem
    {
        public LogLevel Level { get; private set; }
        public string ShortMessage { get; private set; }
        public string FullMessage { get; private set; }
        public DateTime TimeStamp { get; private set; }

        #region [constructor]

        public LogItem(LogLevel level, string shortMessage, string fullMessage)
        {
            Level = level;
            ShortMessage = shortMessage;
            FullMessage = fullMessage;
            TimeStamp = DateTime.Now;
        }

        #endregion

        #region [methodes]

        public string ToShortString()
        {
            return $"{TimeStamp:dd.MM.yyyy HH:mm:ss.fff} [{Level}] {ShortMessage}";
        }

        /// <summary>
        /// The text of one log line: the short form, then the full message when there is one.
        /// </summary>
        public override string ToString()
        {
            return string.IsNullOrEmpty(FullMessage) ? ToShortString() : ToShortString() + " :: " + FullMessage;
        }

        #endregion
    }
}
