using System;

namespace Ixtezo.Components.SycleLib
{
    /// <summary>
    /// The ANT+ bike cadence sensor: every page raises Updated with the cadence from event time and
    /// revolution count (rpm); with no revolution for mPagesUntilStopped pages (about 3 s) it is 0.
    /// </summary>
    public class CadenceSensor : AntSensor
    {
        public class CurrentState : EventArgs
        {
            internal CurrentState(float cadence)
            {
                Cadence = cadence;
            }

            /// <summary>
            /// rpm.
            /// </summary>
            public float Cadence { get; private set; }
        }

        internal event EventHandler<CurrentState> Updated;

        private const int mPagesUntilStopped = 12;
        private float mCadence;
        private int mPagesWithoutRevolution;

        internal CadenceSensor(byte channelNumber)
            : base(channelNumber, Pairing.CadenceSensor.DeviceType, Pairing.CadenceSensor.Period)
        {
        }

        protected override void Decode(byte[] previous, byte[] page)
        {
            double? cadence = previous == null ? null : DataPages.Cadence(previous, page);
            if (cadence != null)
            {
                mCadence = (float)cadence.Value;
                mPagesWithoutRevolution = 0;
            }
            else if (++mPagesWithoutRevolution >= mPagesUntilStopped)
            {
                mCadence = 0;
            }
            Updated?.Invoke(this, new CurrentState(mCadence));
        }
    }
}
