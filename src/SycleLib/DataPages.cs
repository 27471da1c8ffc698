namespace Ixtezo.Components.SycleLib
{
    /// <summary>
    /// The values of the ANT+ data pages that both the Pair dialog's scanning sensors and the
    /// connected equipment read. Multi-byte values are least significant byte first.
    /// </summary>
    internal static class DataPages
    {
        /// <summary>
        /// FE-C page 16 (general FE data): speed in bytes 4-5, 0.001 m/s; in m/s.
        /// </summary>
        internal static double Speed(byte[] page)
        {
            return (page[4] | page[5] << 8) * 0.001;
        }

        /// <summary>
        /// FE-C page 25 (trainer data): instantaneous power in byte 5 and the low 4 bits of byte 6, W.
        /// </summary>
        internal static double Power(byte[] page)
        {
            return page[5] | (page[6] & 0x0F) << 8;
        }

        /// <summary>
        /// Heart-rate monitor, every page: the computed heart rate in byte 7, bpm.
        /// </summary>
        internal static byte HeartRate(byte[] page)
        {
            return page[7];
        }

        /// <summary>
        /// Cadence sensor, every page: bytes 4-5 time of the last crank revolution in 1/1024 s, bytes
        /// 6-7 revolution count, both rolling over at 65536. The rpm since previous; null when no
        /// revolution came between them.
        /// </summary>
        internal static double? Cadence(byte[] previous, byte[] page)
        {
            int time = (ushort)((page[4] | page[5] << 8) - (previous[4] | previous[5] << 8));
            int revolutions = (ushort)((page[6] | page[7] << 8) - (previous[6] | previous[7] << 8));
            if (time == 0)
            {
                return null;
            }
            return 60.0 * 1024 * revolutions / time;
        }
    }
}
