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
        /// The rpm from event time and revolution count (DataPages.Cadence), rounded.
        /// </summary>
        protected override SensorDataEventArgs Decode(byte[] previous, byte[] page)
        {
            double? cadence = previous == null ? null : DataPages.Cadence(previous, page);
            if (cadence == null)
            {
                return null;
            }
            return new SensorDataEventArgs(System.Math.Round(cadence.Value), 0);
        }
    }
}
