using System;

namespace Core
{
    public static class TimeSpanUtil
    {
        /// <summary>
        /// A countdown text: "1:30" for 90 seconds, "2:05:09" once it holds hours. A negative span
        /// reads "0:00".
        /// </summary>
        public static string GetString(TimeSpan time)
        {
            if (time < TimeSpan.Zero)
            {
                time = TimeSpan.Zero;
            }

            int hours = (int)time.TotalHours;
            if (hours > 0)
            {
                return string.Format("{0}:{1:00}:{2:00}", hours, time.Minutes, time.Seconds);
            }

            return string.Format("{0}:{1:00}", time.Minutes, time.Seconds);
        }
    }
}
