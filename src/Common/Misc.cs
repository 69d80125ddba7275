// Small time helpers.
using System;

public static class Misc
{
    // Seconds since the Unix epoch (UTC).
    public static double GetTimeStampDouble()
    {
        return (DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
    }
}
