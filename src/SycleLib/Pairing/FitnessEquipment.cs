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
        /// Page 16 (general FE data) brings the speed, page 25 (trainer data) the power.
        /// </summary>
        protected override SensorDataEventArgs Decode(byte[] previous, byte[] page)
        {
            if (page[0] == 0x10)
            {
                mSpeed = DataPages.Speed(page);
            }
            else if (page[0] == 0x19)
            {
                mPower = DataPages.Power(page);
            }
            else
            {
                return null;
            }
            return new SensorDataEventArgs(mSpeed, mPower);
        }
    }
}
