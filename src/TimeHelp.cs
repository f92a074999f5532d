using System;

namespace DT_195
{
    public static class TimeHelp
    {
        /// <summary>
        /// The string is a count of milliseconds since 1970-01-01 00:00 on the meter's own clock,
        /// which is set from local time, so no time-zone shift is applied.
        /// </summary>
        public static DateTime ConvertStringToDateTime(string timeStamp)
        {
            return new DateTime(1970, 1, 1).AddMilliseconds(long.Parse(timeStamp));
        }
    }
}
