/*
 * Converts between DateTime and Unix timestamps counted in milliseconds since the Unix epoch.
 */
using System;

namespace System
{
  public static class DateTimeExtensions
  {
    public static DateTime FromUnixTimestamp(this ulong timestamp)
    {
      // Milliseconds are scaled to seconds, so 1500 gives the epoch plus 1.5 seconds. The result's
      // Kind is Unspecified.
      return new DateTime(1970, 1, 1, 0, 0, 0, 0).AddSeconds(timestamp * 0.001);
    }

    public static DateTime FromUnixTimestamp(this DateTime time, ulong timestamp)
    {
      // The incoming value is ignored and the converted timestamp is returned. Because DateTime is
      // a struct, the caller's variable is not changed.
      time = FromUnixTimestamp(timestamp);
      return time;
    }

    public static ulong ToUnixTimestamp(this DateTime time)
    {
      // Local times are converted to UTC first. Utc and Unspecified values are used as they are.
      DateTime utc = time.Kind == DateTimeKind.Local ? time.ToUniversalTime() : time;
      TimeSpan span = utc - new DateTime(1970, 1, 1, 0, 0, 0, 0);
      return (ulong)(span.TotalMilliseconds);
    }
  }
}
