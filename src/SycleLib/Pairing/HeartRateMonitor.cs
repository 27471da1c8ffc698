using ANT_Managed_Library;

namespace Ixtezo.Components.SycleLib.Pairing
{
    /// <summary>
    /// ANT+ heart-rate monitor: SensorData1 is the heart rate in bpm.
    /// </summary>
    public class HeartRateMonitor : DeviceScanDetails
    {
        internal const byte DeviceType = 120;
        internal const ushort Period = 8070;

        public HeartRateMonitor(ANT_Device device, byte scanChannelNumber, byte requestChannelNumber)
            : base(device, scanChannelNumber, requestChannelNumber, DeviceType, Period)
        {
        }

        /// <summary>
        /// Every page carries the computed heart rate.
        /// </summary>
        protected override SensorDataEventArgs Decode(byte[] previous, byte[] page)
        {
            return new SensorDataEventArgs(DataPages.HeartRate(page), 0);
        }
    }
}
