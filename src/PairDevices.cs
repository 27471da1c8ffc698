/*
 * Runs the sensor-pairing dialog. On load it counts ANT USB dongles, sets up the first one on a
 * worker thread and waits up to five seconds for its version, capabilities and serial-number
 * replies, then builds scanners for a cadence sensor, fitness equipment and a heart-rate monitor
 * and starts a background thread that scans until told to stop. Scanner and dongle callbacks
 * arrive off the UI thread and are passed back with Invoke to update icons, readings and status
 * text, and each detection copies the device number and transmission type into the static
 * PairingInfo objects. OK, Retry, Cancel and closing stop the scan through a pair of
 * ManualResetEvents before CloseAnt releases scanners and dongle, and OK also writes the pairing
 * to the XML configuration file. ReadPairingData loads that file into the same static objects,
 * creating any missing entries.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Threading;
using System.Xml;

using ANT_Managed_Library;
using Ixtezo.Components.SycleLib.Pairing;
using DeviceScanDetails = Ixtezo.Components.SycleLib.Pairing.DeviceScanDetails;

namespace Ixtezo.Sycle
{

    //==================================================================================================
    internal partial class PairDevices : Form
    {
        private UserConfiguration mUserConfiguration;
        
        /// <summary>
        /// Scan handshake: a button handler sets mStopScanning and then waits on mStopped, which
        /// ScanningThread sets only after closing every scanner, so CloseAnt never clears the list
        /// while that thread still walks it. Both stay null until the first scan, which is how the
        /// handlers tell that no scan was started.
        /// </summary>
        private ManualResetEvent mStopScanning;
        private ManualResetEvent mStopped;

        ///////////////////////////////////////////
        private ANT_Device mDevice;

        /// <summary>
        /// Each is set by OnDeviceResponse when the matching dongle reply arrives;
        /// CreateAntDeviceThread resets them before asking and waits on all three together.
        /// </summary>
        private ManualResetEvent mVersionEvent;
        private ManualResetEvent mCapabilitiesEvent;
        private ManualResetEvent mSerialNumberEvent;

        /// <summary>
        /// Network 0 is the one given the network key, and it is passed to each requestMessage.
        /// </summary>
        private const byte mNetworkNumber = 0;

        /// <summary>
        /// Built in CreateAntDeviceThread; in simulation only the cadence scanner exists and the
        /// other two stay null. CloseAnt sets all three back to null.
        /// </summary>
        private HeartRateMonitor mHeartRateMonitorDetails;
        private CadenceSensor mCadenceDetails;
        private FitnessEquipment mFitnessEquipmentDetails;

        /// <summary>
        /// Holds the scanners in the order cadence, fitness equipment, heart rate. It is null when
        /// no dongle was set up, which OnLoad and OnRetry check before starting a scan. In
        /// simulation two of its entries are null, hence the ?. in ScanningThread.
        /// </summary>
        private List<DeviceScanDetails> mDeviceDetails;
        
        /// <summary>
        /// Per-sensor text for the status box; each stays empty until its detection handler fills
        /// it, so a sensor not yet seen shows nothing after its label.
        /// </summary>
        private string mCadenceSensor;
        private string mHeartRateMonitor;
        private string mFitnessEquipment;
        /// <summary>
        /// Dongle texts shown in mAntDeviceDetails; they start as ??? placeholders and
        /// OnDeviceResponse replaces each as its reply arrives.
        /// </summary>
        private string mAntVersion;
        private string mSerialNumber;
        private string mCapabilities;

        /// <summary>
        /// These are static, so the pairing survives between dialogs. They start unpaired, ReadPairingData
        /// fills them and the detection handlers update them.
        /// </summary>
        internal static PairingInfo mCadencePairingInfo = new PairingInfo();
        internal static PairingInfo mHrmPairingInfo = new PairingInfo();
        internal static PairingInfo mFitnessEquipPairingInfo = new PairingInfo();

        internal PairDevices()
        {
            mUserConfiguration = UserConfiguration.GetConfiguration();

            InitializeComponent();
            InitializeControls();

            // The events are created here, before OnLoad, which is where DiscoverAnt first needs
            // them.
            mVersionEvent = new ManualResetEvent(false);
            mCapabilitiesEvent = new ManualResetEvent(false);
            mSerialNumberEvent = new ManualResetEvent(false);
        }

        //===============================
        private void InitializeControls()
        {
            // Puts the dialog back to its nothing-found state: greyed icons, empty sensor strings,
            // placeholder dongle text and zero readings. It runs at construction and again on each
            // Retry.
            mCadencePicture.Image = Properties.Resources.Cadence_Disable;
            mFitnessPicture.Image = Properties.Resources.FitEqu_Disable;
            mHrmPicture.Image = Properties.Resources.HRM_Disable;

            mCadenceSensor = string.Empty;
            mHeartRateMonitor = string.Empty;
            mFitnessEquipment = string.Empty;

            mAntVersion = @"Ant Version: ???";
            mSerialNumber = @"Serial Number: ???";
            mCapabilities = @"Max Channels: ???" + "\r\n";
            mCapabilities += @"Max Networks: ???" + "\r\n";

            mAntDeviceDetails.Text = mAntVersion + "\r\n" + mSerialNumber + "\r\n" + mCapabilities;

            mPowerLbl.Text = @"0 Watts";
            mCadenceLbl.Text = @"0 RPM";
            mHrmLbl.Text = @"0 BPM";
            // Uses the configured speed units, the same ones OnFitnessUpdate prints.
            mSpeedLbl.Text = @"0 " + UserConfiguration.SpeedUnits;
        }

        //===============================
        protected override void OnLoad(EventArgs e)
        {
            // DiscoverAnt blocks the UI thread while the dongle is set up, for up to the
            // five-second reply wait, so the wait cursor covers that time.
            this.Cursor = Cursors.WaitCursor;

            base.OnLoad(e);

            // Scanning starts only when a dongle was counted and CreateAntDeviceThread built the
            // scanner list; a dongle that did not answer all three requests leaves mDeviceDetails
            // null.
            if (DiscoverAnt() > 0 && mDeviceDetails != null)
            {
                ScanForDevices();
            }

            this.Cursor = Cursors.Default;
        }

        //===============================
        protected override void OnClosing(CancelEventArgs e)
        {
            // Closing also stops the scan and runs CloseAnt, as Cancel does (Mono closes a dialog before
            // the OK or Cancel click handler runs). Each step checks its state, so running it again does nothing.
            OnCancel(this, e);

            base.OnClosing(e);
        }

        //===============================
        private uint DiscoverAnt()
        {
            this.Cursor = Cursors.WaitCursor;

            // In simulation the count is forced to 1, so the single-device path runs without
            // hardware.
            uint detectedUSBDevices = Utils.Simulation ? 1 : ANT_Common.getNumDetectedUSBDevices();

            // 0 leaves the dialog idle with Retry focused; 1 and any higher count both set up the
            // dongle and differ only in the status message.
            switch (detectedUSBDevices)
            {
            case 0:
                mStatus.Text = "No ANT+ devices found. Ensure ANT+ dongle is installed\r\nand press \"Retry\" to scan again.";
                mRetryBtn.Select();
                break;

            case 1:
                mStatus.Text = "Exactly one ANT+ device found.";
                ConfigureAntDongle();
                break;

            default:
                mStatus.Text = "More than one ANT+ device found, first device will be used.";
                ConfigureAntDongle();
                break;
            }

            this.Cursor = Cursors.Default;

            return detectedUSBDevices;
        }

        //===============================
        private void ConfigureAntDongle()
        {
            // The worker is joined at once, so the call is synchronous: on return mDevice and
            // mDeviceDetails are either set up or still null.
            Thread WorkerThread = new Thread(CreateAntDeviceThread);
            WorkerThread.Name = "CreateAntDeviceThread";
            WorkerThread.Start();
            WorkerThread.Join();
        }

        //===============================
        private void CreateAntDeviceThread()
        {
            // Does nothing while a dongle is open; CloseAnt nulls mDevice, so a Retry builds
            // everything again.
            if (mDevice == null)
            {
                WaitHandle[] waitHandles = null;

                if (!Utils.Simulation)
                {
                    waitHandles = new WaitHandle[]
                        {
                            mVersionEvent,
                            mCapabilitiesEvent,
                            mSerialNumberEvent
                        };

                    // USB device index 0 at 57600 baud, which matches the status text that the
                    // first device is used.
                    mDevice = new ANT_Device(0, 57600);
                    mDevice.setNetworkKey(mNetworkNumber, Ixtezo.Components.SycleLib.Constants.NetworkKey, 500);
                    // The handler is attached before the three requests so that their replies
                    // reach OnDeviceResponse.
                    mDevice.deviceResponse += new ANT_Device.dDeviceResponseHandler(OnDeviceResponse);
                    // A Retry asks again, so the replies of the dongle set up before do not count.
                    foreach (ManualResetEvent reply in waitHandles)
                        reply.Reset();

                    mDevice.requestMessage(mNetworkNumber, ANT_ReferenceLibrary.RequestMessageID.VERSION_0x3E);
                    mDevice.requestMessage(mNetworkNumber, ANT_ReferenceLibrary.RequestMessageID.CAPABILITIES_0x54);
                    mDevice.requestMessage(mNetworkNumber, ANT_ReferenceLibrary.RequestMessageID.SERIAL_NUMBER_0x61);
                }

                // Waits at most 5000 ms for all three replies; if any is missing the dongle is
                // released and mDeviceDetails stays null, so no scan starts. The Simulation test
                // comes first so WaitAll is never called with the null array.
                if (!Utils.Simulation && !WaitHandle.WaitAll(waitHandles, 5000))
                {
                    mDevice.Dispose();
                    mDevice = null;
                    return;
                }

                if (Utils.Simulation)
                {
                    // Only the cadence scanner is built from test data; the fitness and heart-rate
                    // fields stay null in simulation.
                    mCadenceDetails = new CadenceSensor("Sycle.Cadence.TestData.txt");
                }
                else
                {
                    // Each scanner gets two channel numbers: 0/1 for cadence, 2/3 for fitness, 4/5
                    // for heart rate. GetDevice matches replies on ScanChannelNumber and returns
                    // the first hit, so these must not overlap.
                    mCadenceDetails = new CadenceSensor(mDevice, 0, 1);
                }

                // SensorFound drives the detection handlers that record pairing; SensorData drives
                // the live readings.
                mCadenceDetails.SensorFound += new EventHandler<EventArgs>(OnCadenceSensorDetected);
                mCadenceDetails.SensorData += new EventHandler<DeviceScanDetails.SensorDataEventArgs>(OnCadenceUpdate);

                if (!Utils.Simulation)
                {
                    mFitnessEquipmentDetails = new FitnessEquipment(mDevice, 2, 3);
                    mFitnessEquipmentDetails.SensorFound += new EventHandler<EventArgs>(OnFitnessEquipmentDetected);
                    mFitnessEquipmentDetails.SensorData += new EventHandler<DeviceScanDetails.SensorDataEventArgs>(OnFitnessUpdate);

                    mHeartRateMonitorDetails = new HeartRateMonitor(mDevice, 4, 5);
                    mHeartRateMonitorDetails.SensorFound += new EventHandler<EventArgs>(OnHeartRateMonitorDetected);
                    mHeartRateMonitorDetails.SensorData += new EventHandler<DeviceScanDetails.SensorDataEventArgs>(OnHeartRateUpdate);
                }

                // The list order sets the order in which ScanningThread starts and closes scanners
                // and in which GetDevice searches.
                mDeviceDetails = new List<DeviceScanDetails>();
                mDeviceDetails.Add(mCadenceDetails);
                mDeviceDetails.Add(mFitnessEquipmentDetails);
                mDeviceDetails.Add(mHeartRateMonitorDetails);
            }
        }

        //===============================
        private void CloseAnt()
        {
            // Must run only after the scanning thread has set mStopped, since it clears the list
            // that thread iterates; each step checks for null, so a second call does nothing.
            if (mDeviceDetails != null)
            {
                mDeviceDetails.Clear();
                mDeviceDetails = null;
            }

            if (mCadenceDetails != null)
            {
                // Only SensorFound is detached here; the scanners themselves were closed by
                // ScanningThread before this runs.
                mCadenceDetails.SensorFound -= OnCadenceSensorDetected;
                mCadenceDetails = null;
            }

            if (mFitnessEquipmentDetails != null)
            {
                mFitnessEquipmentDetails.SensorFound -= OnFitnessEquipmentDetected;
                mFitnessEquipmentDetails = null;
            }

            if (mHeartRateMonitorDetails != null)
            {
                mHeartRateMonitorDetails.SensorFound -= OnHeartRateMonitorDetected;
                mHeartRateMonitorDetails = null;
            }

            if (mDevice != null)
            {
                // Releases the dongle through the library's static shutdown call, which takes the
                // field by reference.
                ANT_Device.shutdownDeviceInstance(ref mDevice);
            }
        }

        //===============================
        private delegate void SensorDetectedDelegate(object sender, EventArgs e);

        //===============================
        private void OnCadenceSensorDetected(object sender, EventArgs e)
        {
            // Scanner events arrive on other threads; Invoke re-runs this handler on the UI thread
            // and waits for it, so the control and static writes below all happen on one thread.
            if (this.InvokeRequired)
            {
                SensorDetectedDelegate d = new SensorDetectedDelegate(OnCadenceSensorDetected);
                this.Invoke(d, new object[] { sender, e });
            }
            else
            {
                mCadencePicture.Image = Properties.Resources.Cadence;
                // This writes into the static pairing info that OK saves.
                mCadencePairingInfo.DeviceNumber = mCadenceDetails.DeviceNumber;
                mCadencePairingInfo.TransmissionType = mCadenceDetails.TransmissionType;
                // For example, device number 4660 and transmission type 5 give "Found @
                // 0x1234/0x05!".
                mCadenceSensor = "Found @ 0x" + mCadenceDetails.DeviceNumber.ToString("X4") + @"/0x" + mCadenceDetails.TransmissionType.ToString("X2") + @"!";

                // The status box is rebuilt from all three strings each time, so sensors found
                // earlier stay listed.
                mStatus.Text = "Cadence Sensor: " + mCadenceSensor + "\r\nHeart Rate Monitor: " + mHeartRateMonitor
                    + "\r\nFitness Equipment: " + mFitnessEquipment;
            }
        }

        //===============================
        private void OnFitnessEquipmentDetected(object sender, EventArgs e)
        {
            if (this.InvokeRequired)
            {
                SensorDetectedDelegate d = new SensorDetectedDelegate(OnFitnessEquipmentDetected);
                this.Invoke(d, new object[] { sender, e });
            }
            else
            {
                mFitnessPicture.Image = Properties.Resources.FitEqu;
                // OK saves this under the Trainer element; ReadPairingData's result later depends
                // on this TransmissionType being nonzero.
                mFitnessEquipPairingInfo.DeviceNumber = mFitnessEquipmentDetails.DeviceNumber;
                mFitnessEquipPairingInfo.TransmissionType = mFitnessEquipmentDetails.TransmissionType;
                mFitnessEquipment = "Found @ 0x" + mFitnessEquipmentDetails.DeviceNumber.ToString("X4") + @"/0x" + mFitnessEquipmentDetails.TransmissionType.ToString("X2") + @"!";

                mStatus.Text = "Cadence Sensor: " + mCadenceSensor + "\r\nHeart Rate Monitor: " + mHeartRateMonitor
                    + "\r\nFitness Equipment: " + mFitnessEquipment;
            }
        }

        //===============================
        private void OnHeartRateMonitorDetected(object sender, EventArgs e)
        {
            if (this.InvokeRequired)
            {
                SensorDetectedDelegate d = new SensorDetectedDelegate(OnHeartRateMonitorDetected);
                this.Invoke(d, new object[] { sender, e });
            }
            else
            {
                mHrmPicture.Image = Properties.Resources.HRM;
                // Recorded for the HeartRateMonitor element that OK saves.
                mHrmPairingInfo.DeviceNumber = mHeartRateMonitorDetails.DeviceNumber;
                mHrmPairingInfo.TransmissionType = mHeartRateMonitorDetails.TransmissionType;
                mHeartRateMonitor = "Found @ 0x" + mHeartRateMonitorDetails.DeviceNumber.ToString("X4") + @"/0x" + mHeartRateMonitorDetails.TransmissionType.ToString("X2") + @"!";

                mStatus.Text = "Cadence Sensor: " + mCadenceSensor + "\r\nHeart Rate Monitor: " + mHeartRateMonitor
                    + "\r\nFitness Equipment: " + mFitnessEquipment;
            }
        }

        /// <summary>
        /// Shared by the three data handlers so each can re-invoke itself on the UI thread.
        /// </summary>
        private delegate void OnSensorDataUpdateDelegate(object sender, DeviceScanDetails.SensorDataEventArgs e);

        //===============================
        private void OnHeartRateUpdate(object sender, DeviceScanDetails.SensorDataEventArgs e)
        {
            // InvokeRequired is checked on the label rather than the form; both belong to the same
            // UI thread.
            if (mHrmLbl.InvokeRequired)
            {
                OnSensorDataUpdateDelegate d = new OnSensorDataUpdateDelegate(OnHeartRateUpdate);
                mHrmLbl.Invoke(d, new object[] { sender, e });
            }
            else
            {
                mHrmLbl.Text = string.Format("{0} BPM", e.SensorData1);
            }
        }

        //===============================
        private void OnFitnessUpdate(object sender, DeviceScanDetails.SensorDataEventArgs e)
        {
            if (mSpeedLbl.InvokeRequired)
            {
                OnSensorDataUpdateDelegate d = new OnSensorDataUpdateDelegate(OnFitnessUpdate);
                mSpeedLbl.Invoke(d, new object[] { sender, e });
            }
            else
            {
                // SensorData1 goes through UserConfiguration.Speed for the chosen units and is
                // shown with two decimals, so 12.3 becomes "12.30"; SensorData2 is shown as watts.
                mSpeedLbl.Text = string.Format("{0:0.00} {1}", UserConfiguration.Speed(e.SensorData1), UserConfiguration.SpeedUnits);
                mPowerLbl.Text = string.Format("{0} Watts", e.SensorData2);
            }
        }

        //===============================
        private void OnCadenceUpdate(object sender, DeviceScanDetails.SensorDataEventArgs e)
        {
            if (mCadenceLbl.InvokeRequired)
            {
                OnSensorDataUpdateDelegate d = new OnSensorDataUpdateDelegate(OnCadenceUpdate);
                mCadenceLbl.Invoke(d, new object[] { sender, e });
            }
            else
            {
                mCadenceLbl.Text = string.Format("{0} RPM", e.SensorData1);
            }
        }

        //===============================
        private void ScanForDevices()
        {
            // Fresh unsignalled events for each scan; the previous scan left its pair signalled,
            // so reusing them would make the next stop wait return at once.
            mStopScanning = new ManualResetEvent(false);
            mStopped = new ManualResetEvent(false);

            Thread scanningThread = new Thread(ScanningThread);
            scanningThread.Name = "ScanningThread";
            // The thread is not joined here; it runs until a button handler signals mStopScanning.
            scanningThread.Start();
        }

        //===============================
        private void ScanningThread()
        {
            // In simulation ProcessTestData runs on each non-null scanner; otherwise BeginScan
            // starts each one. Either way the thread then blocks until asked to stop.
            if (Utils.Simulation)
            {
                foreach (DeviceScanDetails deviceDetails in mDeviceDetails)
                {
                    deviceDetails?.ProcessTestData();
                }
            }
            else
            {
                foreach (DeviceScanDetails deviceDetails in mDeviceDetails)
                {
                    // No null check is needed on this path, because all three scanners are built
                    // when not simulating.
                    deviceDetails.BeginScan();
                }
            }

            mStopScanning.WaitOne();

            // Every scanner is closed before mStopped is signalled, which is what the waiting
            // button handler relies on.
            foreach (DeviceScanDetails deviceDetails in mDeviceDetails)
            {
                deviceDetails?.Close();
            }

            mStopped.Set();
        }

        //===============================
        private void OnDeviceResponse(ANT_Response response)
        {
            StringBuilder finalstring = new StringBuilder(@"Device: ", 100);
            finalstring.Append(response.timeReceived.Second.ToString(@"00") + "." + response.timeReceived.Millisecond.ToString(@"000") + " ");

            // The reply type picks the branch; only the version, serial-number, capabilities and
            // channel-ID replies change any state here.
            ANT_ReferenceLibrary.ANTMessageID messageId = ((ANT_ReferenceLibrary.ANTMessageID)response.responseID);

            if (messageId == ANT_ReferenceLibrary.ANTMessageID.VERSION_0x3E)
            {
                finalstring.Append(((ANT_ReferenceLibrary.ANTMessageID)response.responseID).ToString());
                // The version arrives as ASCII bytes; the Trim removes NUL padding, and because of
                // the prefix only the tail is affected.
                mAntVersion = @"Ant Version: " + Encoding.ASCII.GetString(response.messageContents);
                mAntVersion = mAntVersion.Trim('\0');
                // SetAntDetails is run on a new thread because it Invokes onto the UI thread,
                // which sits in ConfigureAntDongle's Join until these events are set. Called
                // inline, it would hold this callback, so the Set below would not run before
                // WaitAll timed out.
                Thread t = new Thread(() => { SetAntDetails(mAntVersion + "\r\n" + mSerialNumber + "\r\n" + mCapabilities); });
                t.Start();
                mVersionEvent.Set();
            }
            else if (messageId == ANT_ReferenceLibrary.ANTMessageID.RESPONSE_SERIAL_NUMBER_0x61)
            {
                finalstring.Append(((ANT_ReferenceLibrary.ANTMessageID)response.responseID).ToString());
                // The four bytes are little-endian: 0x15, 0xCD, 0x5B, 0x07 give 0x075BCD15, which
                // is 123456789. The cast to UInt32 makes a top byte of 0x80 or more print as a
                // positive number instead of a negative Int32.
                Int32 serialNumber = response.messageContents[0];
                serialNumber += (response.messageContents[1] << 8);
                serialNumber += (response.messageContents[2] << 16);
                serialNumber += (response.messageContents[3] << 24);
                mSerialNumber = string.Format(@"Serial Number: {0}", (UInt32)serialNumber);
                Thread t = new Thread(() => { SetAntDetails(mAntVersion + "\r\n" + mSerialNumber + "\r\n" + mCapabilities); });
                t.Start();
                mSerialNumberEvent.Set();
            }
            else if (messageId == ANT_ReferenceLibrary.ANTMessageID.RESPONSE_CAPABILITIES_0x54)
            {
                finalstring.Append(((ANT_ReferenceLibrary.ANTMessageID)response.responseID).ToString());
                // Bytes 0 and 1 fill the two lines, and each ends with CRLF so the combined text
                // keeps one item per line.
                mCapabilities = string.Format("Max Channels: {0}\r\n", response.messageContents[0]);
                mCapabilities += string.Format("Max Networks: {0}\r\n", response.messageContents[1]);
                Thread t = new Thread(() => { SetAntDetails(mAntVersion + "\r\n" + mSerialNumber + "\r\n" + mCapabilities); });
                t.Start();
                mCapabilitiesEvent.Set();
            }
            else if (messageId == ANT_ReferenceLibrary.ANTMessageID.RESPONSE_CHANNEL__0x40)
            {
                finalstring.Append(((ANT_ReferenceLibrary.ANTMessageID)response.messageContents[1]).ToString() + @", Ch:" + response.messageContents[0]);
                if (response.messageContents[2] != 0)
                {
                    finalstring.Append(((ANT_ReferenceLibrary.ANTEventID)response.messageContents[2]).ToString());
                }
            }
            else if (messageId == ANT_ReferenceLibrary.ANTMessageID.CHANNEL_ID_0x51)
            {
                // A channel-ID reply is passed to the scanner that owns its channel, telling it
                // which device number and transmission type were found; replies on other channels
                // are ignored.
                DeviceScanDetails deviceDetails = GetDevice(response.antChannel);

                if (deviceDetails != null)
                {
                    // The device number sits little-endian in bytes 1 and 2, so 0x34 then 0x12
                    // give 0x1234 (4660); byte 4 holds the transmission type.
                    ushort deviceNumber = (ushort)(response.messageContents[2] << 8 | response.messageContents[1]);
                    byte transmissionType = response.messageContents[4];

                    deviceDetails.OpenRequestChannel(deviceNumber, transmissionType);
                }
            }
            else
            {
                finalstring.Append(((ANT_ReferenceLibrary.ANTMessageID)response.responseID).ToString());
            }

            finalstring.Append(@"::" + Convert.ToString(response.responseID, 16) + @", "
                + BitConverter.ToString(response.messageContents));
        }

        private delegate void SetAntDetailsDelegate(string details);

        //===============================
        private void SetAntDetails(string details)
        {
            if (mAntDeviceDetails.InvokeRequired)
            {
                SetAntDetailsDelegate d = new SetAntDetailsDelegate(SetAntDetails);
                mAntDeviceDetails.Invoke(d, new object[] { details });
            }
            else
            {
                // Built from the fields here: the reply threads may reach the UI thread in any order.
                mAntDeviceDetails.Text = mAntVersion + "\r\n" + mSerialNumber + "\r\n" + mCapabilities;
            }
        }

        /// <summary>
        /// Linear search that returns the first scanner whose ScanChannelNumber equals the reply's
        /// channel, or null when none does.
        /// </summary>
        private DeviceScanDetails GetDevice(int channelNumber)
        {
            foreach (DeviceScanDetails device in mDeviceDetails)
            {
                if (device.ScanChannelNumber == channelNumber)
                {
                    return device;
                }
            }

            return null;
        }

        //===============================
        private void OnOk(object sender, EventArgs e)
        {
            // Runs only when a scan was started: it stops the scan, waits for the scanners to
            // close, saves the pairing, then releases the dongle. Without a scan nothing is
            // written to the file.
            if (mStopScanning != null)
            {
                mStopScanning.Set();
                mStopped.WaitOne();

                SavePairingToFile();
                CloseAnt();
            }
        }

        //===============================
        private void OnRetry(object sender, EventArgs e)
        {
            this.Cursor = Cursors.WaitCursor;

            // Stops any running scan first, so CloseAnt does not clear the list under
            // ScanningThread.
            if (mStopScanning != null)
            {
                mStopScanning.Set();
                mStopped.WaitOne();
            }

            // CloseAnt runs even when no scan was started; its null checks make it do nothing
            // then. The same discover-then-scan path as OnLoad follows.
            CloseAnt();
            InitializeControls();
            if (DiscoverAnt() > 0 && mDeviceDetails != null)
            {
                ScanForDevices();
            }

            this.Cursor = Cursors.Default;
        }

        //===============================
        private void OnCancel(object sender, EventArgs e)
        {
            this.Cursor = Cursors.WaitCursor;

            // Cancel does not write the file, but any detection during this dialog has already
            // changed the static PairingInfo objects in memory.
            if (mStopScanning != null)
            {
                mStopScanning.Set();
                mStopped.WaitOne();

                CloseAnt();
            }
            
            this.Cursor = Cursors.Default;
        }

        //===============================
        // Quick version for creating an element with text for an XML document.
        static XmlNode CreateNode(XmlDocument document, string elementName, string elementText)
        {
            XmlElement xmlElement = document.CreateElement(elementName);
            xmlElement.InnerText = elementText;
            return xmlElement;
        }

        private static void InsertDevice(XmlDocument document, string nodeName, XmlNode devices)
        {
            // Adds an entry with DeviceNumber and TransmissionType both 0, the unpaired values,
            // and saves the file straight away, so each call writes the file once.
            XmlNode device = document.CreateElement(nodeName);
            device.AppendChild(CreateNode(document, @"DeviceNumber", "0"));
            device.AppendChild(CreateNode(document, @"TransmissionType", "0"));
            devices.AppendChild(device);
            document.Save(Configuration.FileName);
        }

        //===============================
        internal class PairingInfo
        {
            /// <summary>
            /// Zero in both fields means unpaired; these defaults are what a new PairingInfo and
            /// InsertDevice's entries hold.
            /// </summary>
            internal ushort DeviceNumber = 0;
            internal byte TransmissionType = 0;
        }

        //===============================
        private static void SavePairingToFile()
        {
            // Assumes the file's first node is the root that holds Devices, as ReadPairingData
            // creates it, and that each device element has both child nodes, which InsertDevice
            // provides.
            XmlDocument document = new XmlDocument();
            document.Load(Configuration.FileName);
            XmlNode doc = document.FirstChild;
            XmlNode devices = doc.SelectSingleNode(@"Devices");

            XmlNode heartRateMonitor = devices.SelectSingleNode(@"HeartRateMonitor");
            {
                if (heartRateMonitor != null && mHrmPairingInfo != null)
                {
                    XmlNode deviceNumber = heartRateMonitor.SelectSingleNode(@"DeviceNumber");
                    XmlNode transmissionType = heartRateMonitor.SelectSingleNode(@"TransmissionType");
                    // Values are written as decimal text, the form ReadPairingData parses back;
                    // device number 4660 is stored as "4660".
                    deviceNumber.InnerText = mHrmPairingInfo.DeviceNumber.ToString();
                    transmissionType.InnerText = mHrmPairingInfo.TransmissionType.ToString();
                }
            }

            XmlNode cadenceSensor = devices.SelectSingleNode(@"Cadence");
            {
                if (cadenceSensor != null && mCadencePairingInfo != null)
                {
                    XmlNode deviceNumber = cadenceSensor.SelectSingleNode(@"DeviceNumber");
                    XmlNode transmissionType = cadenceSensor.SelectSingleNode(@"TransmissionType");
                    deviceNumber.InnerText = mCadencePairingInfo.DeviceNumber.ToString();
                    transmissionType.InnerText = mCadencePairingInfo.TransmissionType.ToString();
                }
            }

            // Fitness equipment is kept under the element name Trainer.
            XmlNode fitnessEquipment = devices.SelectSingleNode(@"Trainer");
            {
                if (fitnessEquipment != null && mFitnessEquipPairingInfo != null)
                {
                    XmlNode deviceNumber = fitnessEquipment.SelectSingleNode(@"DeviceNumber");
                    XmlNode transmissionType = fitnessEquipment.SelectSingleNode(@"TransmissionType");
                    deviceNumber.InnerText = mFitnessEquipPairingInfo.DeviceNumber.ToString();
                    transmissionType.InnerText = mFitnessEquipPairingInfo.TransmissionType.ToString();
                }
            }

            document.Save(Configuration.FileName);
        }

        //===============================
        internal static bool ReadPairingData()
        {
            // Loads the saved pairing into the three static PairingInfo objects, adding a Devices
            // element or any missing device entry and saving, so that SavePairingToFile later
            // finds each element it updates.
            XmlDocument document = new XmlDocument();

            try
            {
                document.Load(Configuration.FileName);
                XmlNode doc = document.FirstChild;
                XmlNode devices = doc.SelectSingleNode(@"Devices");

                // A file without Devices gets an empty one, saved at once; the three lookups below
                // then add each device entry.
                if (devices == null)
                {
                    devices = document.CreateElement(@"Devices");
                    doc.AppendChild(devices);
                    document.Save(Configuration.FileName);
                }

                XmlNode node = devices.SelectSingleNode(@"HeartRateMonitor");
                {
                    if (node != null)
                    {
                        XmlNode deviceNumber = node.SelectSingleNode(@"DeviceNumber");
                        XmlNode transmissionType = node.SelectSingleNode(@"TransmissionType");
                        // A fresh object replaces the static one. Parse throws when the text is
                        // not a number in range, such as 70000 for a UInt16; the catch at the end
                        // then ends the read, so later devices keep their earlier values.
                        mHrmPairingInfo = new PairingInfo();
                        mHrmPairingInfo.DeviceNumber = UInt16.Parse(deviceNumber.InnerText);
                        mHrmPairingInfo.TransmissionType = byte.Parse(transmissionType.InnerText);
                    }
                    else
                    {
                        mHrmPairingInfo = new PairingInfo();
                        InsertDevice(document, @"HeartRateMonitor", devices);
                    }
                }

                node = devices.SelectSingleNode(@"Cadence");
                {
                    if (node != null)
                    {
                        XmlNode deviceNumber = node.SelectSingleNode(@"DeviceNumber");
                        XmlNode transmissionType = node.SelectSingleNode(@"TransmissionType");
                        mCadencePairingInfo = new PairingInfo();
                        mCadencePairingInfo.DeviceNumber = UInt16.Parse(deviceNumber.InnerText);
                        mCadencePairingInfo.TransmissionType = byte.Parse(transmissionType.InnerText);
                    }
                    else
                    {
                        mCadencePairingInfo = new PairingInfo();
                        InsertDevice(document, @"Cadence", devices);
                    }
                }

                node = devices.SelectSingleNode(@"Trainer");
                {
                    if (node != null)
                    {
                        XmlNode deviceNumber = node.SelectSingleNode(@"DeviceNumber");
                        XmlNode transmissionType = node.SelectSingleNode(@"TransmissionType");
                        mFitnessEquipPairingInfo = new PairingInfo();
                        mFitnessEquipPairingInfo.DeviceNumber = UInt16.Parse(deviceNumber.InnerText);
                        mFitnessEquipPairingInfo.TransmissionType = byte.Parse(transmissionType.InnerText);
                    }
                    else
                    {
                        mFitnessEquipPairingInfo = new PairingInfo();
                        InsertDevice(document, @"Trainer", devices);
                    }
                }
            }
            catch (FileNotFoundException)
            {
                // No file yet: builds one with root Sycle.Configuration, a Devices element and
                // three zeroed device entries, each saved as it is added.
                XmlNode doc = document.CreateElement(@"Sycle.Configuration");
                document.AppendChild(doc);
                XmlNode devices = document.CreateElement(@"Devices");
                doc.AppendChild(devices);
                mHrmPairingInfo = new PairingInfo();
                InsertDevice(document, @"HeartRateMonitor", devices);
                mCadencePairingInfo = new PairingInfo();
                InsertDevice(document, @"Cadence", devices);
                mFitnessEquipPairingInfo = new PairingInfo();
                InsertDevice(document, @"Trainer", devices);
                document.Save(Configuration.FileName);
            }
            catch (Exception)
            { }

            // True only when the trainer entry holds a nonzero transmission type, that is, fitness
            // equipment has been paired. A new file gives false; after an error the result
            // reflects whatever the static object already held.
            return mFitnessEquipPairingInfo.TransmissionType != 0;
        }
    }
}
