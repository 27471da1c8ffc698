using ANT_Managed_Library;

namespace Ixtezo.Components.SycleLib.Pairing
{
    /// <summary>
    /// ANT+ bike cadence sensor: SensorData1 is the cadence in rpm.
    /// </summary>
    public class CadenceSensor : DeviceScanDetails
    {
        internal const byte DeviceType = 122;
        internal const ushort Period = 8102;

        public CadenceSensor(ANT_Device device, byte scanChannelNumber, byte requestChannelNumber)
            : base(device, scanChannelNumber, requestChannelNumber, DeviceType, Period)
        {
        }

        public CadenceSensor(string testDataFile)
            : base(testDataFile, Period)
        {
        }

        /// <summary>
        /// Bytes 4-5: time of the last crank revolution in 1/1024 s, bytes 6-7: revolution count,
        /// both rolling over at 65536.
        /// </summary>
        protected override SensorDataEventArgs Decode(byte[] previous, byte[] page)
        {
            if (previous == null)
            {
                return null;
            }
            int time = (ushort)((page[4] | page[5] << 8) - (previous[4] | previous[5] << 8));
            int revolutions = (ushort)((page[6] | page[7] << 8) - (previous[6] | previous[7] << 8));
            if (time == 0)
            {
                return null;
            }
            return new SensorDataEventArgs(System.Math.Round(60.0 * 1024 * revolutions / time), 0);
        }
    }
}
