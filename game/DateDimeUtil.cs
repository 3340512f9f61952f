using System;

/// <summary>
/// Unix time, in whole seconds, as the server and PlayerPrefs keep it.
/// </summary>
public static class DateDimeUtil
{
    private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    /// <summary>
    /// Seconds from 1970-01-01 UTC to `date` (a local time is converted to UTC first), rounded
    /// down.
    /// </summary>
    public static int ConvertToUnixTimestamp(DateTime date)
    {
        if (date.Kind == DateTimeKind.Local)
        {
            date = date.ToUniversalTime();
        }

        return (int)Math.Floor((date - Epoch).TotalSeconds);
    }
}
