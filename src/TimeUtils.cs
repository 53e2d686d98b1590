using System;

/// <summary>
/// Unix time stamps in seconds.
/// </summary>
public static class TimeUtils
{
    public static long ToTimeStamp(DateTime time)
    {
        return new DateTimeOffset(time.ToUniversalTime()).ToUnixTimeSeconds();
    }

    /// <summary>
    /// The stamp as a UTC time.
    /// </summary>
    public static DateTime FromTimeStamp(long stamp)
    {
        return DateTimeOffset.FromUnixTimeSeconds(stamp).UtcDateTime;
    }
}

public static class TimeUtil
{
    public static long GetNowTimeSecontFrom1970()
    {
        return TimeUtils.ToTimeStamp(DateTime.Now);
    }
}
