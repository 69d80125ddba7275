// Seconds to TimeSpan, called both as a static and as an int extension.
using System;

public static class TimeSpanExtensions
{
    public static TimeSpan SecondsToTimeSpan(this int seconds)
    {
        return TimeSpan.FromSeconds(seconds);
    }
}
