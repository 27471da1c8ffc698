using System;

namespace Ixtezo.Components.SycleLib
{
    /// <summary>
    /// The ANT+ heart-rate monitor: every page raises Updated with the heart rate; page 4 also
    /// brings the last and the previous heartbeat event times (1/1024 s), whose difference is the
    /// RR interval.
    /// </summary>
    public class HeartRateMonitor : AntSensor
    {
        public class CurrentState : EventArgs
        {
            internal CurrentState(byte heartRate, float rrInterval)
            {
                HeartRate = heartRate;
                RRInterval = rrInterval;
            }

            /// <summary>
            /// bpm.
            /// </summary>
            public byte HeartRate { get; private set; }

            /// <summary>
            /// ms between the last two heartbeats.
            /// </summary>
            public float RRInterval { get; private set; }
        }

        internal event EventHandler<CurrentState> Updated;

        private float mRRInterval;

        internal HeartRateMonitor(byte channelNumber)
            : base(channelNumber, Pairing.HeartRateMonitor.DeviceType, Pairing.HeartRateMonitor.Period)
        {
        }

        protected override void Decode(byte[] previous, byte[] page)
        {
            // The page number is in the low 7 bits; the top bit toggles.
            if ((page[0] & 0x7F) == 4)
            {
                mRRInterval = (ushort)((page[4] | page[5] << 8) - (page[2] | page[3] << 8)) * 1000f / 1024;
            }
            Updated?.Invoke(this, new CurrentState(DataPages.HeartRate(page), mRRInterval));
        }
    }
}
