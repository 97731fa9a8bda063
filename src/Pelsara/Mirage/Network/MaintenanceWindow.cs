/*
 * Holds a maintenance period built from two timestamp strings. Each is parsed as an unsigned
 * number, converted through FromUnixTimestamp, and shifted to the device's local time.
 */
using System;

namespace Pelsara.Mirage.Network
{
    public class MaintenanceWindow
    {
        public DateTime StartTime { get; private set; }
        public DateTime EndTime { get; private set; }

        public MaintenanceWindow(string startUtcTime, string endUtcTime)
        {
            StartTime = default(DateTime).FromUnixTimestamp(ulong.Parse(startUtcTime)).ToLocalTime();
            EndTime = default(DateTime).FromUnixTimestamp(ulong.Parse(endUtcTime)).ToLocalTime();
        }
    }
}
