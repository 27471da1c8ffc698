using System;

namespace Ixtezo.Components.SycleLib
{
    /// <summary>
    /// The ANT+ trainer (FE-C). Page 16 (general FE data) brings distance and speed, page 25
    /// (trainer data) the power; each raises Updated with the trainer's current state. Distance
    /// (m) is a single byte that rolls over: its increments are added up from the first page 16
    /// or from ResetCurrentData. A page 1 is the trainer's calibration result.
    /// </summary>
    public class FitnessEquipment : AntSensor
    {
        public class CurrentState : EventArgs
        {
            internal CurrentState(double power, double speed, double distanceTraveled)
            {
                Power = power;
                Speed = speed;
                DistanceTraveled = distanceTraveled;
            }

            /// <summary>
            /// W.
            /// </summary>
            public double Power { get; private set; }

            /// <summary>
            /// m/s.
            /// </summary>
            public double Speed { get; private set; }

            /// <summary>
            /// m, since Connect or ResetCurrentData.
            /// </summary>
            public double DistanceTraveled { get; private set; }
        }

        /// <summary>
        /// FE-C page 1 as the trainer answers a calibration request; null for a value it did not give.
        /// </summary>
        public class CalibrationResult : EventArgs
        {
            internal CalibrationResult(byte[] page)
            {
                if (page[3] != 0xFF)
                {
                    Temperature = page[3] * 0.5 - 25;
                }
                int zeroOffset = page[4] | page[5] << 8;
                int spinDownTime = page[6] | page[7] << 8;
                if (zeroOffset != 0xFFFF)
                {
                    ZeroOffset = zeroOffset;
                }
                if (spinDownTime != 0xFFFF)
                {
                    SpinDownTime = spinDownTime;
                }
            }

            public int? ZeroOffset { get; private set; }

            /// <summary>
            /// ms.
            /// </summary>
            public int? SpinDownTime { get; private set; }

            /// <summary>
            /// °C.
            /// </summary>
            public double? Temperature { get; private set; }
        }

        internal event EventHandler<CurrentState> Updated;
        internal event EventHandler<CalibrationResult> Calibrated;

        private readonly object mLock = new object();
        private double mPower;
        private double mSpeed;
        private double mDistance;
        private byte[] mLastGeneralPage;

        internal FitnessEquipment(byte channelNumber)
            : base(channelNumber, Pairing.FitnessEquipment.DeviceType, Pairing.FitnessEquipment.Period)
        {
        }

        internal void ResetCurrentData()
        {
            lock (mLock)
            {
                mDistance = 0;
            }
        }

        protected override void Decode(byte[] previous, byte[] page)
        {
            if (page[0] == 0x01)
            {
                Calibrated?.Invoke(this, new CalibrationResult(page));
                return;
            }
            CurrentState state;
            lock (mLock)
            {
                switch (page[0])
                {
                case 0x10:
                    if (mLastGeneralPage != null)
                    {
                        mDistance += (byte)(page[3] - mLastGeneralPage[3]);
                    }
                    mLastGeneralPage = page;
                    mSpeed = DataPages.Speed(page);
                    break;
                case 0x19:
                    mPower = DataPages.Power(page);
                    break;
                default:
                    return;
                }
                state = new CurrentState(mPower, mSpeed, mDistance);
            }
            Updated?.Invoke(this, state);
        }
    }
}
