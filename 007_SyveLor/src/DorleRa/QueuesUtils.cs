/*
 * Extension helpers that unpack a 64-bit packed driver version into a Version, with the highest 16
 * bits as Major, and compare two Version values.
 */
using System;

namespace DorleRa
{
    public static class QueuesUtils
    {
        public static Version ConvertDriverVersion(this ulong driverVersion)
        {
            // For example, 0x0001000200030004 gives 1.2.3.4. A 16-bit word of 0x8000 or more turns
            // negative through the short cast, and Version throws on a negative part.
            short word4 = (short)((driverVersion & 0xFFFF000000000000L) >> 48);
            short word3 = (short)((driverVersion & 0x0000FFFF00000000L) >> 32);
            short word2 = (short)((driverVersion & 0x00000000FFFF0000L) >> 16);
            short word1 = (short)((driverVersion & 0x000000000000FFFFL));
            return new Version(word4, word3, word2, word1);
        }
        public static bool IsNewerThan(this Version version, Version compareVersion)
        {
            return version > compareVersion;
        }
    }
}
