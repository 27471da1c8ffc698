// Stand-in for the ANT+ sensors in range of the simulated stick: a fitness equipment trainer (FE-C,
// device type 17), a heart-rate monitor (device type 120) and a bike cadence sensor (device type 122),
// all measuring one simulated rider. ANT_STANDIN_SENSORS (read as it is checked) names those in range,
// from "trainer", "hrm", "cadence" (default all three), each with an optional ":seconds": after that
// many seconds from the stick's opening the HR monitor or cadence sensor goes out of range, and the
// trainer's rider stops pedalling (the trainer goes on broadcasting power, cadence and speed 0).
using System;
using System.Collections.Generic;

namespace ANT_Managed_Library
{
    internal class Sensors
    {
        private readonly DateTime mStart = DateTime.Now;
        private readonly Sensor[] mSensors = { new Trainer(), new HeartRateMonitor(), new CadenceSensor() };
        private string mParsed;
        private Dictionary<string, double> mInRange;

        // The rider, at mTime seconds from the stick's opening.
        internal double mTime;
        internal double mPower;
        internal double mCadence;
        internal double mSpeed;
        internal double mHeartRate = 65;
        internal double mDistance;
        internal double mRevolutions;
        internal double mRevolutionTime;
        internal double mBeats;
        internal double mBeatTime;
        internal double mPreviousBeatTime;

        // Set through the trainer's control pages.
        internal double mTargetPower = -1;
        internal double mGrade;
        internal double mRollingResistance = 0.004;
        internal double mMass = 85;

        private const double mEffort = 200;
        private const double mRiderCadence = 90;

        internal Sensor Find(ushort deviceNumber, byte deviceType, byte transmissionType)
        {
            return Array.Find(mSensors, s => (deviceNumber == 0 || deviceNumber == s.DeviceNumber)
                && (deviceType == 0 || deviceType == s.DeviceType) && (transmissionType == 0 || transmissionType == s.TransmissionType));
        }

        internal bool InRange(Sensor sensor)
        {
            double seconds;
            return InRange(sensor.Name, out seconds) && (sensor is Trainer || seconds == 0 || Elapsed < seconds);
        }

        private double Elapsed
        {
            get { return (DateTime.Now - mStart).TotalSeconds; }
        }

        private bool InRange(string name, out double seconds)
        {
            string sensors = Environment.GetEnvironmentVariable("ANT_STANDIN_SENSORS") ?? "trainer,hrm,cadence";
            if (sensors != mParsed)
            {
                mInRange = new Dictionary<string, double>();
                foreach (string entry in sensors.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    string[] parts = entry.Trim().Split(':');
                    mInRange[parts[0]] = parts.Length > 1 ? double.Parse(parts[1], System.Globalization.CultureInfo.InvariantCulture) : 0;
                }
                mParsed = sensors;
            }
            return mInRange.TryGetValue(name, out seconds);
        }

        /// <summary>
        /// Moves the rider on to now, in steps of at most 50 ms. Pedalling, the rider holds a steady
        /// effort (or the trainer's target power) at 90 rpm; the heart rate follows the power.
        /// </summary>
        internal void Update()
        {
            double now = Elapsed;
            double seconds;
            bool pedalling = !InRange("trainer", out seconds) || seconds == 0 || now < seconds;
            mPower = pedalling ? (mTargetPower >= 0 ? mTargetPower : mEffort) : 0;
            mCadence = pedalling ? mRiderCadence : 0;
            mSpeed = SteadySpeed(mPower, mTargetPower >= 0 ? 0 : mGrade);
            while (mTime < now)
            {
                double dt = Math.Min(0.05, now - mTime);
                mTime += dt;
                mDistance += mSpeed * dt;
                mHeartRate += (60 + 0.45 * mPower - mHeartRate) * (1 - Math.Exp(-dt / 20));
                mRevolutions = Step(mRevolutions, mCadence, dt, ref mRevolutionTime);
                double previous = mBeatTime;
                mBeats = Step(mBeats, mHeartRate, dt, ref mBeatTime);
                if (mBeatTime != previous)
                {
                    mPreviousBeatTime = previous;
                }
            }
        }

        /// <summary>
        /// Counts events at perMinute over dt; eventTime is set to the time of the last whole event.
        /// </summary>
        private double Step(double count, double perMinute, double dt, ref double eventTime)
        {
            double next = count + perMinute / 60 * dt;
            if (Math.Floor(next) > Math.Floor(count))
            {
                eventTime = mTime - (next - Math.Floor(next)) / (perMinute / 60);
            }
            return next;
        }

        /// <summary>
        /// The speed (m/s) at which power (W) holds the rider on grade (%): rolling resistance, gravity and
        /// air drag (CdA 0.4 m², air 1.2 kg/m³).
        /// </summary>
        private double SteadySpeed(double power, double grade)
        {
            if (power <= 0)
            {
                return 0;
            }
            double angle = Math.Atan(grade / 100);
            double force = mMass * 9.81 * (mRollingResistance * Math.Cos(angle) + Math.Sin(angle));
            double low = 0, high = 40;
            for (int i = 0; i < 40; i++)
            {
                double v = (low + high) / 2;
                if (v * force + 0.5 * 1.2 * 0.4 * v * v * v < power)
                {
                    low = v;
                }
                else
                {
                    high = v;
                }
            }
            return low;
        }
    }

    internal abstract class Sensor
    {
        internal const byte Frequency = 57;

        internal readonly string Name;
        internal readonly ushort DeviceNumber;
        internal readonly byte DeviceType;
        internal readonly byte TransmissionType;

        protected Sensor(string name, ushort deviceNumber, byte deviceType, byte transmissionType)
        {
            Name = name;
            DeviceNumber = deviceNumber;
            DeviceType = deviceType;
            TransmissionType = transmissionType;
        }

        /// <summary>
        /// The 8 bytes of the page the sensor broadcasts now.
        /// </summary>
        internal abstract byte[] Page(Sensors sensors);

        /// <summary>
        /// Data sent to the sensor by a channel.
        /// </summary>
        internal virtual void Take(Sensors sensors, byte[] data)
        {
        }

        /// <summary>
        /// Message count: the legacy pages' toggle bit flips every 4 messages.
        /// </summary>
        protected int mMessages;

        protected static ushort Time1024(double seconds)
        {
            return (ushort)((long)Math.Round(seconds * 1024) & 0xFFFF);
        }
    }

    /// <summary>
    /// FE-C trainer: pages 16 (general FE data) and 25 (trainer data) two each in turn; takes pages 49
    /// (target power), 51 (track resistance: grade), 55 (user configuration) and 1 (calibration request,
    /// answered by a page 1 with this trainer's zero offset and spin-down time).
    /// </summary>
    internal class Trainer : Sensor
    {
        private byte mCalibrationRequest;
        private byte mEvents;
        private double mEventTime;
        private double mAccumulatedPower;

        internal Trainer() : base("trainer", 0x1C2D, 17, 0x05)
        {
        }

        internal override byte[] Page(Sensors sensors)
        {
            sensors.Update();
            // One trainer data event every 0.25 s, each adding the power of its moment.
            for (; mEventTime + 0.25 <= sensors.mTime; mEventTime += 0.25)
            {
                mEvents++;
                mAccumulatedPower += Math.Round(sensors.mPower);
            }
            const byte state = 0x30; // FE state IN_USE
            ushort power = (ushort)Math.Round(sensors.mPower);
            ushort accumulated = (ushort)((long)mAccumulatedPower & 0xFFFF);
            if (mCalibrationRequest != 0)
            {
                byte done = mCalibrationRequest;
                mCalibrationRequest = 0;
                // This trainer's own values: 20 °C, zero offset 2036, spin-down time 5120 ms (0xFFFF: not done).
                ushort zeroOffset = (ushort)((done & 0x40) != 0 ? 2036 : 0xFFFF);
                ushort spinDown = (ushort)((done & 0x80) != 0 ? 5120 : 0xFFFF);
                return new byte[] { 0x01, done, 0xFF, 90, (byte)zeroOffset, (byte)(zeroOffset >> 8), (byte)spinDown, (byte)(spinDown >> 8) };
            }
            if (mMessages++ % 4 < 2)
            {
                ushort speed = (ushort)Math.Round(sensors.mSpeed * 1000);
                return new byte[] { 0x10, 25, (byte)(long)(sensors.mTime * 4), (byte)(long)sensors.mDistance, (byte)speed, (byte)(speed >> 8), 0xFF, 0x0C | state };
            }
            return new byte[] { 0x19, mEvents, (byte)Math.Round(sensors.mCadence), (byte)accumulated, (byte)(accumulated >> 8),
                (byte)power, (byte)((power >> 8) & 0x0F), state };
        }

        internal override void Take(Sensors sensors, byte[] data)
        {
            switch (data[0])
            {
            case 0x01:
                mCalibrationRequest = (byte)(data[1] & 0xC0);
                break;
            case 0x31:
                sensors.mTargetPower = (data[6] | data[7] << 8) * 0.25;
                break;
            case 0x33:
                sensors.mTargetPower = -1;
                sensors.mGrade = (data[5] | data[6] << 8) * 0.01 - 200;
                sensors.mRollingResistance = data[7] == 0xFF ? 0.004 : data[7] * 0.00005;
                break;
            case 0x37:
                double user = (data[1] | data[2] << 8) * 0.01;
                double bike = ((data[4] >> 4) | data[5] << 4) * 0.05;
                sensors.mMass = (user > 0 && user < 655 ? user : 75) + (bike > 0 && bike < 200 ? bike : 10);
                break;
            }
        }
    }

    /// <summary>
    /// Heart-rate monitor, page 4: previous and last heartbeat event time (1/1024 s), beat count, heart rate.
    /// </summary>
    internal class HeartRateMonitor : Sensor
    {
        internal HeartRateMonitor() : base("hrm", 0x0F3E, 120, 0x01)
        {
        }

        internal override byte[] Page(Sensors sensors)
        {
            sensors.Update();
            ushort previous = Time1024(sensors.mPreviousBeatTime);
            ushort last = Time1024(sensors.mBeatTime);
            byte toggle = (byte)((mMessages++ / 4 % 2) << 7);
            return new byte[] { (byte)(0x04 | toggle), 0xFF, (byte)previous, (byte)(previous >> 8), (byte)last, (byte)(last >> 8),
                (byte)(long)sensors.mBeats, (byte)Math.Round(sensors.mHeartRate) };
        }
    }

    /// <summary>
    /// Bike cadence sensor, page 0: last crank revolution event time (1/1024 s) and revolution count.
    /// </summary>
    internal class CadenceSensor : Sensor
    {
        internal CadenceSensor() : base("cadence", 0x2B17, 122, 0x01)
        {
        }

        internal override byte[] Page(Sensors sensors)
        {
            sensors.Update();
            ushort time = Time1024(sensors.mRevolutionTime);
            ushort revolutions = (ushort)((long)sensors.mRevolutions & 0xFFFF);
            byte toggle = (byte)((mMessages++ / 4 % 2) << 7);
            return new byte[] { toggle, 0xFF, 0xFF, 0xFF, (byte)time, (byte)(time >> 8), (byte)revolutions, (byte)(revolutions >> 8) };
        }
    }
}
