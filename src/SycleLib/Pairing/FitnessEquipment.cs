using ANT_Managed_Library;

namespace Ixtezo.Components.SycleLib.Pairing
{
    /// <summary>
    /// ANT+ fitness equipment (FE-C trainer): SensorData1 is the speed in m/s, SensorData2 the
    /// power in W.
    /// </summary>
    public class FitnessEquipment : DeviceScanDetails
    {
        internal const byte DeviceType = 17;
        internal const ushort Period = 8192;

        private double mSpeed;
        private double mPower;

        public FitnessEquipment(ANT_Device device, byte scanChannelNumber, byte requestChannelNumber)
            : base(device, scanChannelNumber, requestChannelNumber, DeviceType, Period)
        {
        }

        /// <summary>
        /// Page 16 (general FE data): speed in bytes 4-5, 0.001 m/s. Page 25 (trainer data):
        /// instantaneous power in byte 5 and the low 4 bits of byte 6, W.
        /// </summary>
        protected override SensorDataEventArgs Decode(byte[] previous, byte[] page)
        {
            if (page[0] == 0x10)
            {
                mSpeed = (page[4] | page[5] << 8) * 0.001;
            }
            else if (page[0] == 0x19)
            {
                mPower = page[5] | (page[6] & 0x0F) << 8;
            }
            else
            {
                return null;
            }
            return new SensorDataEventArgs(mSpeed, mPower);
        }
    }
}
