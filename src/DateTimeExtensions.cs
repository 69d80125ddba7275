// Elapsed time for the timing checks.
using System;

public static class DateTimeExtensions
{
    public static long GetTicksSince(this DateTime start)
    {
        return (DateTime.Now - start).Ticks;
    }
}
