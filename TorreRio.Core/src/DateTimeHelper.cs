using System;

namespace TorreRio.Core
{
    public static class DateTimeHelper
    {
        #region [static methodes]

        public static DateTime FromUnixTimeMillis(long timestamp)
        {
            // DateTime of the offset is UTC with Kind Unspecified, not local time.
            return DateTimeOffset.FromUnixTimeMilliseconds(timestamp).DateTime;
        }

        public static long ToUnixTimeMillis(DateTime d)
        {
            // A DateTime of Kind Unspecified is taken as local time here.
            DateTimeOffset dateTimeOffset = new DateTimeOffset(d);
            return dateTimeOffset.ToUnixTimeMilliseconds();
        }

        #endregion
    }
}
