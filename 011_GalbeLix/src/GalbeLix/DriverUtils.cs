using System;

namespace GalbeLix
{
    /// <summary>
    /// Helpers for the printer drivers that the spooler lists.
    /// </summary>
    public static class DriverUtils
    {
        /// <summary>
        /// The spooler packs a driver's version in 64 bits, 16 a part (major, minor, build,
        /// revision); 0 means the driver gives none, and null is returned.
        /// </summary>
        public static Version ConvertDriverVersion(ulong driverVersion)
        {
            if (driverVersion == 0)
            {
                return null;
            }

            return new Version((int)((driverVersion >> 48) & 0xFFFF), (int)((driverVersion >> 32) & 0xFFFF),
                               (int)((driverVersion >> 16) & 0xFFFF), (int)(driverVersion & 0xFFFF));
        }
    }
}
