using System;
using System.Threading;

using ANT_Managed_Library;
using Ixtezo.Sycle;

namespace Ixtezo.Components.SycleLib
{
    /// <summary>
    /// The paired trainer, cadence sensor and heart-rate monitor, heard through the first ANT
    /// stick, each on its own channel (trainer 0, cadence sensor 1, heart-rate monitor 2). Their
    /// current states go to the handlers given to Connect and to those added with AddEventHandlers.
    /// In simulation there is no stick: Connect replays the ANT log set with SetLogFile through the
    /// same decoding, at its recorded pace sped up by the simulation speed. Every event may come from a
    /// worker thread.
    /// </summary>
    public class EquipmentCollection
    {
        private const byte mNetworkNumber = 0;
        private const byte mTrainerChannel = 0;
        private const byte mCadenceChannel = 1;
        private const byte mHeartRateMonitorChannel = 2;
        private const uint mResponseWaitTime = 500;

        private readonly object mLock = new object();
        private ANT_Device mDevice;
        private FitnessEquipment mFitnessEquipment;
        private CadenceSensor mCadenceSensor;
        private HeartRateMonitor mHeartRateMonitor;

        // The handlers given to Connect (or Reconnect), and those added with AddEventHandlers.
        private EventHandler<FitnessEquipment.CurrentState> mFitnessEquipmentUpdate;
        private EventHandler<CadenceSensor.CurrentState> mCadenceUpdate;
        private EventHandler<HeartRateMonitor.CurrentState> mHeartRateUpdate;
        private EventHandler<FitnessEquipment.CurrentState> mFitnessEquipmentHandlers;
        private EventHandler<CadenceSensor.CurrentState> mCadenceHandlers;
        private EventHandler<HeartRateMonitor.CurrentState> mHeartRateHandlers;

        // The rider's settings, sent to the trainer at Start.
        private float mUserWeight;
        private float mBikeWeight;
        private float mWheelCircumference;

        private string mLogFile;
        private volatile int mSimulationSpeed = 1;
        private ManualResetEvent mStopReplay;

        public event EventHandler TrainerDetected;
        public event EventHandler TrainerCommunicationDropped;
        public event EventHandler CadenceDetected;
        public event EventHandler CadenceCommunicationDropped;
        public event EventHandler HrmDetected;
        public event EventHandler HrmCommunicationDropped;

        /// <summary>
        /// The trainer's answer to RequestCalibration.
        /// </summary>
        public event EventHandler<FitnessEquipment.CalibrationResult> CalibrationReceived;

        public EquipmentCollection()
        {
            CreateSensors();
            Update();
        }

        /// <summary>
        /// True while the trainer is heard.
        /// </summary>
        public bool TrainerPresent
        {
            get { return mFitnessEquipment.Heard; }
        }

        /// <summary>
        /// Opens the stick and a channel to each paired device (simulation: replays the log file).
        /// </summary>
        public void Connect(EventHandler<FitnessEquipment.CurrentState> fitnessEquipmentUpdate, EventHandler<CadenceSensor.CurrentState> cadenceUpdate, EventHandler<HeartRateMonitor.CurrentState> heartRateUpdate)
        {
            mFitnessEquipmentUpdate = fitnessEquipmentUpdate;
            mCadenceUpdate = cadenceUpdate;
            mHeartRateUpdate = heartRateUpdate;
            CreateSensors();

            if (Utils.Simulation)
            {
                if (mLogFile != null)
                {
                    Replay(mLogFile);
                }
                return;
            }

            mDevice = new ANT_Device(0, 57600);
            AntLogger logger = AntLogger.GetLogger();
            logger.Start();
            mDevice.deviceResponse += response => logger.Received(response, false);
            logger.Sent(ANT_ReferenceLibrary.ANTMessageID.NETWORK_KEY_0x46, mNetworkNumber);
            mDevice.setNetworkKey(mNetworkNumber, Constants.NetworkKey, mResponseWaitTime);
            Open(mFitnessEquipment, PairDevices.mFitnessEquipPairingInfo);
            Open(mCadenceSensor, PairDevices.mCadencePairingInfo);
            Open(mHeartRateMonitor, PairDevices.mHrmPairingInfo);
        }

        /// <summary>
        /// Reopens the channel of the cadence sensor and of the heart-rate monitor, each only if its
        /// handler is given and its channel closed; the handler replaces the one given to Connect.
        /// </summary>
        public void Reconnect(EventHandler<CadenceSensor.CurrentState> cadenceUpdate, EventHandler<HeartRateMonitor.CurrentState> heartRateUpdate)
        {
            if (cadenceUpdate != null)
            {
                mCadenceUpdate = cadenceUpdate;
                Reopen(mCadenceSensor, PairDevices.mCadencePairingInfo);
            }
            if (heartRateUpdate != null)
            {
                mHeartRateUpdate = heartRateUpdate;
                Reopen(mHeartRateMonitor, PairDevices.mHrmPairingInfo);
            }
        }

        /// <summary>
        /// Closes the channels and the stick, or stops the replay.
        /// </summary>
        public void Close()
        {
            if (mStopReplay != null)
            {
                mStopReplay.Set();
                mStopReplay = null;
            }
            mFitnessEquipment.Close();
            mCadenceSensor.Close();
            mHeartRateMonitor.Close();
            if (mDevice != null)
            {
                AntLogger.GetLogger().Stop();
                ANT_Device.shutdownDeviceInstance(ref mDevice);
            }
        }

        /// <summary>
        /// Begins a ride: the trainer gets the rider's user configuration (FE-C page 55): rider
        /// weight (0.01 kg), bike weight (0.05 kg), wheel diameter (0.01 m and mm offset).
        /// </summary>
        public void Start()
        {
            int userWeight = (int)Math.Round(mUserWeight * 100);
            int bikeWeight = (int)Math.Round(mBikeWeight * 20);
            int wheelDiameter = (int)Math.Round(mWheelCircumference / Math.PI);
            mFitnessEquipment.Send(new byte[] { 0x37, (byte)userWeight, (byte)(userWeight >> 8), 0xFF,
                (byte)(wheelDiameter % 10 | (bikeWeight & 0x0F) << 4), (byte)(bikeWeight >> 4), (byte)(wheelDiameter / 10), 0x00 });
        }

        /// <summary>
        /// Ends a ride: the trainer is left on a flat road, holding no target power.
        /// </summary>
        public void Stop()
        {
            SendTargetGrade(0);
        }

        /// <summary>
        /// Re-reads the pairing (used by the next Connect or Reconnect) and the rider's settings.
        /// </summary>
        public void Update()
        {
            PairDevices.ReadPairingData();
            UserConfiguration user = UserConfiguration.GetConfiguration();
            mUserWeight = user.mUserWeight;
            mBikeWeight = user.mBikeWeight;
            mWheelCircumference = user.mWheelCircumference;
        }

        /// <summary>
        /// FE-C page 51 (track resistance): grade in %, in 0.01 % from -200 %; default rolling resistance.
        /// </summary>
        public void SendTargetGrade(float grade)
        {
            int value = (int)Math.Round((grade + 200) * 100);
            mFitnessEquipment.Send(new byte[] { 0x33, 0xFF, 0xFF, 0xFF, 0xFF, (byte)value, (byte)(value >> 8), 0xFF });
        }

        /// <summary>
        /// FE-C page 49 (target power), in 0.25 W.
        /// </summary>
        public void SendTargetPower(double watts)
        {
            int value = (int)Math.Round(watts * 4);
            mFitnessEquipment.Send(new byte[] { 0x31, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, (byte)value, (byte)(value >> 8) });
        }

        /// <summary>
        /// Asks the trainer for its zero offset and spin-down calibration (FE-C page 1); the result
        /// comes through CalibrationReceived. False if the trainer's channel is not open.
        /// </summary>
        public bool RequestCalibration()
        {
            return mFitnessEquipment.Send(new byte[] { 0x01, 0xC0, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 });
        }

        /// <summary>
        /// Distance and elapsed time start again from 0.
        /// </summary>
        public void ResetCurrentData()
        {
            mFitnessEquipment.ResetCurrentData();
        }

        public void SetSimulationSpeed(int speed)
        {
            mSimulationSpeed = speed;
        }

        public void SetLogFile(string logFile)
        {
            mLogFile = logFile;
        }

        public void AddEventHandlers(EventHandler<FitnessEquipment.CurrentState> fitnessEquipmentUpdate, EventHandler<CadenceSensor.CurrentState> cadenceUpdate, EventHandler<HeartRateMonitor.CurrentState> heartRateUpdate)
        {
            lock (mLock)
            {
                mFitnessEquipmentHandlers += fitnessEquipmentUpdate;
                mCadenceHandlers += cadenceUpdate;
                mHeartRateHandlers += heartRateUpdate;
            }
        }

        public void RemoveEventHandlers(EventHandler<FitnessEquipment.CurrentState> fitnessEquipmentUpdate, EventHandler<CadenceSensor.CurrentState> cadenceUpdate, EventHandler<HeartRateMonitor.CurrentState> heartRateUpdate)
        {
            lock (mLock)
            {
                mFitnessEquipmentHandlers -= fitnessEquipmentUpdate;
                mCadenceHandlers -= cadenceUpdate;
                mHeartRateHandlers -= heartRateUpdate;
            }
        }

        /// <summary>
        /// New sensors, their decoding started afresh, with their events handed on.
        /// </summary>
        private void CreateSensors()
        {
            mFitnessEquipment = new FitnessEquipment(mTrainerChannel);
            mFitnessEquipment.Detected += (sender, e) => TrainerDetected?.Invoke(this, e);
            mFitnessEquipment.Dropped += (sender, e) => TrainerCommunicationDropped?.Invoke(this, e);
            mFitnessEquipment.Updated += (sender, e) => Raise(mFitnessEquipmentUpdate, mFitnessEquipmentHandlers, e);
            mFitnessEquipment.Calibrated += (sender, e) => CalibrationReceived?.Invoke(this, e);

            mCadenceSensor = new CadenceSensor(mCadenceChannel);
            mCadenceSensor.Detected += (sender, e) => CadenceDetected?.Invoke(this, e);
            mCadenceSensor.Dropped += (sender, e) => CadenceCommunicationDropped?.Invoke(this, e);
            mCadenceSensor.Updated += (sender, e) => Raise(mCadenceUpdate, mCadenceHandlers, e);

            mHeartRateMonitor = new HeartRateMonitor(mHeartRateMonitorChannel);
            mHeartRateMonitor.Detected += (sender, e) => HrmDetected?.Invoke(this, e);
            mHeartRateMonitor.Dropped += (sender, e) => HrmCommunicationDropped?.Invoke(this, e);
            mHeartRateMonitor.Updated += (sender, e) => Raise(mHeartRateUpdate, mHeartRateHandlers, e);
        }

        private void Raise<T>(EventHandler<T> connected, EventHandler<T> added, T state) where T : EventArgs
        {
            connected?.Invoke(this, state);
            added?.Invoke(this, state);
        }

        /// <summary>
        /// A device is paired when its device number is set.
        /// </summary>
        private void Open(AntSensor sensor, PairDevices.PairingInfo pairing)
        {
            if (pairing != null && pairing.DeviceNumber != 0)
            {
                sensor.Open(mDevice, pairing.DeviceNumber, pairing.TransmissionType);
            }
        }

        private void Reopen(AntSensor sensor, PairDevices.PairingInfo pairing)
        {
            if (mDevice != null && !sensor.IsOpen)
            {
                Open(sensor, pairing);
            }
        }

        /// <summary>
        /// Hands the channel messages of logFile to the sensor of their channel, each at its time in
        /// the log divided by the simulation speed (read again before each message), until Close.
        /// </summary>
        private void Replay(string logFile)
        {
            var messages = AntLogger.ReadChannelMessages(logFile);
            AntSensor[] sensors = { mFitnessEquipment, mCadenceSensor, mHeartRateMonitor };
            ManualResetEvent stop = mStopReplay = new ManualResetEvent(false);
            Thread thread = new Thread(() =>
                {
                    DateTime due = DateTime.Now;
                    double time = messages.Count > 0 ? messages[0].Item1 : 0;
                    foreach (var message in messages)
                    {
                        due += TimeSpan.FromSeconds((message.Item1 - time) / mSimulationSpeed);
                        time = message.Item1;
                        TimeSpan wait = due - DateTime.Now;
                        if (stop.WaitOne(wait > TimeSpan.Zero ? wait : TimeSpan.Zero))
                        {
                            return;
                        }
                        AntSensor sensor = Array.Find(sensors, s => s.ChannelNumber == message.Item3[0]);
                        if (sensor != null)
                        {
                            sensor.Handle(new ANT_Response(this, message.Item3[0], DateTime.Now, message.Item2, message.Item3));
                        }
                    }
                });
            thread.Name = "ReplayThread";
            thread.IsBackground = true;
            thread.Start();
        }
    }
}
