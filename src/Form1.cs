/*
 * Main window of the trainer program. It polls for an ANT+ USB dongle on a background thread,
 * connects the shared EquipmentCollection, and shows either the Training or the ReRide view in
 * mPanel, with that view's controls in mControlPanel. Equipment events arrive off the UI thread,
 * so every handler that touches a control marshals itself back with Invoke. A second thread blinks
 * the three sensor indicators from update times that it shares with the equipment callbacks under
 * a lock. mStarted, driven by both views' Started and Ended events, locks the buttons and blocks
 * closing. A menu adds file conversion and Strava upload, download and authentication.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using System.IO;
using System.Runtime.InteropServices;

using ANT_Managed_Library;
using Ixtezo.Components.SycleLib;
using System.Diagnostics;

namespace Ixtezo.Sycle {
    public partial class Form1 : Form {
        /// <summary>
        /// Set by the ...CommunicationDropped handlers and cleared by the ...Detected handlers,
        /// both on the UI thread. While a flag is true, UpdateActivityThread leaves that
        /// indicator's red image in place instead of overwriting it.
        /// </summary>
        private bool mTrainerCommunicationDropped;
        private bool mCadenceSensorCommunicationDropped;
        private bool mHeartRateMonitorCommunicationDropped;
        /// <summary>
        /// Besides running the indicator loop, this Thread object is the lock guarding the three
        /// update times below. It is assigned before Connect registers the update callbacks, so
        /// those callbacks have an object to lock on.
        /// </summary>
        private Thread mActivityThread;
        /// <summary>
        /// Signalled to end UpdateActivityThread on disconnect, on a failed connect and when the
        /// form closes. A new event is created on each connect.
        /// </summary>
        private ManualResetEvent mActivityThreadTerminate;
        /// <summary>
        /// Written by the update callbacks and read by UpdateActivityThread, both under the lock on
        /// mActivityThread. A time less than 0.25 s old makes that indicator blink.
        /// </summary>
        private DateTime mLastFitnessEquipmentUpdateTime;
        private DateTime mLastCadenceUpdateTime;
        private DateTime mLastHeartRateMonitorUpdateTime;
        /// <summary>
        /// True from a view's Started event until its Ended event. While it is set, closing is
        /// refused and the Configuration dialog opens with Riding set.
        /// </summary>
        private bool mStarted;
        /// <summary>
        /// Simulation speed menu items, created only when Utils.Simulation is set. Each Tag holds
        /// its speed factor as a boxed int, which OnSimulationSpeed reads back.
        /// </summary>
        private MenuItem m1x;
        private MenuItem m3x;
        private MenuItem m5x;
        private MenuItem m10x;
        private MenuItem m30x;

        /// <summary>
        /// RegisterWindowMessage gives the same id in every process for the same string, so another
        /// program can post this message to the window. WndProc hands it to mTestInterface.
        /// </summary>
        public readonly static int WM_SYCLE_AUTOMATION = RegisterWindowMessage("WM_SYCLE_AUTOMATION");
        [DllImport("user32")]
        internal static extern bool PostMessage(IntPtr hwnd, int msg, IntPtr wparam, IntPtr lparam);
        [DllImport("user32")]
        internal static extern bool SendMessage(IntPtr hwnd, int msg, IntPtr wparam, IntPtr lparam);
        [DllImport("user32")]
        private static extern int RegisterWindowMessage(string message);

        /// <summary>
        /// Set by the constructor. The static helpers GetSize, CanStart, Sizable and SetLogFile
        /// reach the form only through this field, so they need a Form1 to have been constructed
        /// first.
        /// </summary>
        private static Form1 mForm;
        private SycleTestInterface mTestInterface;
        private Training mTraining;
        private ReRide mReRide;
        /// <summary>
        /// Loaded from stored pairing data. While it is false, the first dongle detection outside
        /// simulation opens the pairing dialog from SetAntState.
        /// </summary>
        private bool mPaired;
        /// <summary>
        /// Signalled by OnClosing; DetectAntThread's WaitOne then returns true and the polling loop
        /// ends.
        /// </summary>
        private ManualResetEvent mTerminate;
        private Thread mDetectAntThread;
        private EquipmentCollection mEquipmentCollection;
        private const byte mNetworkNumber = 0;

        public Form1()  {
            mTestInterface = new SycleTestInterface(this);
            mForm = this;
            InitializeComponent();

            mMenuButton.AddMenuItem("Convert Gpx to Fit...", OnGpxToFit);
            mMenuButton.AddMenuItem("Convert Kml to Fit...", OnKmlToFit);
            mMenuButton.AddMenuItem("Convert Fit to Gpx...", OnFitToGpx);
            mMenuButton.AddMenuItem("Convert Fit to Kml...", OnFitToKml);
            mMenuButton.AddSeparator();
            mMenuButton.AddMenuItem("Combine Fit Files...", OnCombineFitFiles);
            mMenuButton.AddMenuItem("Reverse Route...", OnReverseRoute);
            mMenuButton.AddSeparator();
            StravaConfiguration stravaConfiguration = StravaConfiguration.GetConfiguration();
            // The three Strava items are enabled from the configuration as it is read here at
            // construction.
            mMenuButton.AddMenuItem("Upload Virtual Ride to Strava...", OnSaveRideToStrava).Enabled = stravaConfiguration.mUseStrava;
            mMenuButton.AddMenuItem("Upload Workout to Strava...", OnSaveWorkoutToStrava).Enabled = stravaConfiguration.mUseStrava;
            mMenuButton.AddMenuItem("Get Latest Rides From Strava...", OnGetLatestActivities).Enabled = stravaConfiguration.mUseStrava;
            mMenuButton.AddSeparator();
            mMenuButton.AddMenuItem("Search Zwift Workouts...", OnSearchZwiftWorkouts);

            // In simulation the form turns cyan and gains a log-file loader and speed items. 1x
            // starts checked, matching the Tag of 1.
            if (Utils.Simulation) {
                BackColor = Color.Cyan;
                mMenuButton.AddSeparator();
                mMenuButton.AddMenuItem("Load Log File...", OnLoadLogFile);
                m1x = mMenuButton.AddMenuItem("1x", OnSimulationSpeed);
                m1x.Checked = true;
                m1x.Tag = 1;
                m3x = mMenuButton.AddMenuItem("3x", OnSimulationSpeed);
                m3x.Tag = 3;
                m5x = mMenuButton.AddMenuItem("5x", OnSimulationSpeed);
                m5x.Tag = 5;
                m10x = mMenuButton.AddMenuItem("10x", OnSimulationSpeed);
                m10x.Tag = 10;
                m30x = mMenuButton.AddMenuItem("30x", OnSimulationSpeed);
                m30x.Tag = 30;
            }

            mPaired = PairDevices.ReadPairingData();
            mEquipmentCollection = new EquipmentCollection();

            // These events can be raised off the UI thread, which is why each handler re-invokes
            // itself on its indicator control.
            mEquipmentCollection.TrainerDetected += OnTrainerDetected;
            mEquipmentCollection.TrainerCommunicationDropped += OnTrainerCommunicationDropped;
            mEquipmentCollection.CadenceDetected += OnCadenceSensorDetected;
            mEquipmentCollection.CadenceCommunicationDropped += OnCadenceSensorCommunicationDropped;
            mEquipmentCollection.HrmDetected += OnHeartRateMonitorDetected;
            mEquipmentCollection.HrmCommunicationDropped += OnHeartRateMonitorCommunicationDropped;

            // Both views share the one equipment collection and get SetTitle and UploadToStrava as
            // callbacks. Their Started and Ended events go to the same handlers, so either view
            // locks the main buttons while riding.
            mTraining = new Training(SetTitle, mEquipmentCollection, UploadToStrava);
            mTraining.Started += OnStarted;
            mTraining.Ended += OnEnded;

            mReRide = new ReRide(SetTitle, mEquipmentCollection, UploadToStrava);
            mReRide.Started += OnStarted;
            mReRide.Resumed += OnResumed;
            mReRide.Ended += OnEnded;

            // Both views start out disconnected; OnConnectToAnt switches them to connected and
            // back.
            mTraining.OnConnected(false);
            mReRide.OnConnected(false);

            SetTitle(string.Empty);
        }

        protected override void OnLoad(EventArgs e) {
            mTerminate = new ManualResetEvent(false);
            mDetectAntThread = new Thread(DetectAntThread);
            mDetectAntThread.Name = "DetectAntThread";
            mDetectAntThread.Priority = ThreadPriority.Lowest;
            try {
                // The device count is read once on the UI thread so that an exception from the ANT
                // library is caught and reported here before the thread starts, rather than being
                // thrown inside it.
                ANT_Common.getNumDetectedUSBDevices();
                mDetectAntThread.Start();
            } catch (Exception exception) {
                // The detection thread never started: closing does not wait for it.
                mDetectAntThread = null;
                MessageBox.Show("Error detecting the ANT+ interface:\n\n" + exception.Message + "\n\nSycle will now close.", "Sycle", MessageBoxButtons.OK, MessageBoxIcon.Error);
                Close();
            }

            // base.OnLoad still runs after a failure; Close has only been requested at that point.
            base.OnLoad(e);
        }

        /// <summary>
        /// Recovered ride and workout files are saved first, before any warning or dialog can
        /// appear. A configuration that is not valid opens the Configuration dialog at once.
        /// </summary>
        private void OnFormShown(object sender, EventArgs e) {
            mReRide.SaveRecoveredFile();
            mTraining.SaveRecoveredFile();

            try {
                if (SystemInformation.PowerStatus.PowerLineStatus == PowerLineStatus.Offline) {
                    MessageBox.Show("Running on batteries.", "Sycle", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            } catch (NotImplementedException) {
                // Mono has no power status.
            }

            if (!UserConfiguration.IsValid()) {
                OnConfiguration(this, e);
            }
        }

        /// <summary>
        /// Closing runs in two passes when the detection thread is alive. The first pass shuts down
        /// ANT, signals both threads and cancels. The second pass, posted after the thread ends,
        /// repeats the shutdown steps and lets the form close.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e) {
            if (mStarted) {
                MessageBox.Show("A ride is in progres. Stop ride before closing.", "Sycle", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                e.Cancel = true;
            } else {
                CloseAnt();
                if (mActivityThreadTerminate != null) {
                    mActivityThreadTerminate.Set();
                }

                mTerminate.Set();

                // Joining DetectAntThread here would block the UI thread while that thread may be
                // waiting inside SetAntState's Invoke for the UI thread. So a helper thread joins
                // it, clears the field and posts Close back with BeginInvoke; on that pass the
                // field is null and Cancel stays false.
                e.Cancel = mDetectAntThread != null;
                base.OnClosing(e);
                if (e.Cancel) {
                    new Thread(() => { mDetectAntThread.Join(); mDetectAntThread = null; BeginInvoke(new Action(Close)); }).Start();
                }
            }
        }

        private delegate void EnableControlsDelegate(bool antDetected);
        /// <summary>
        /// Called from DetectAntThread and marshalled with a blocking Invoke. Pair and Connect
        /// follow the dongle state, while mPanel shows a placeholder label when there is no dongle.
        /// </summary>
        private void SetAntState(bool antDetected) {
            if (InvokeRequired) {
                EnableControlsDelegate d = new EnableControlsDelegate(SetAntState);
                Invoke(d, new Object[] { antDetected });
            } else {
                mPairBtn.Enabled = antDetected;
                mConnectBtn.Enabled = antDetected;
                if (!antDetected) {
                    // The label is rebuilt only when the panel's first control is not already a
                    // Label, so repeated "not detected" reports keep a single label.
                    if (mPanel.Controls.Count == 0 || mPanel.Controls[0].GetType() != typeof(Label)) {
                        mPanel.Controls.Clear();
                        Label label = new Label();
                        label.Dock = DockStyle.Fill;
                        label.Text = "No ANT+ dongle detected.\r\nInsert ANT+ dongle to continue.";
                        label.Font = new Font("Arial", 20.25F, FontStyle.Bold);
                        label.TextAlign = ContentAlignment.MiddleCenter;
                        mPanel.Controls.Add(label);
                    }
                } else {
                    // Detection empties the panel, which removes the placeholder and any view
                    // shown before.
                    mPanel.Controls.Clear();
                    if (!mPaired && !Utils.Simulation) {
                        OnPair(this, new EventArgs());
                    }
                }
            }
        }

        /// <summary>
        /// Polls the USB device count and calls SetAntState only when the count changes, so the UI
        /// is touched once per change.
        /// </summary>
        private void DetectAntThread() {
            int delay = 500;
            // Starting from UInt32.MaxValue makes the first poll differ from the reading, so the
            // initial state is reported even when the count is 0.
            uint detected = UInt32.MaxValue;

            while (!mTerminate.WaitOne(delay)) {
                // Simulation always counts one dongle, so controls are enabled without hardware.
                uint newDetected = 1;
                if (!Utils.Simulation) {
                    newDetected = ANT_Common.getNumDetectedUSBDevices();
                }
                if (newDetected != detected) {
                    detected = newDetected;
                    SetAntState(detected != 0);
                }

                // Example: with a dongle present the next poll comes 5000 ms later; after removal
                // the count becomes 0, SetAntState(false) runs, and polling speeds up to every 500
                // ms.
                delay = (detected > 0 ? 5000 : 500);
            }
        }

        private void CloseAnt() {
            if (mEquipmentCollection != null) {
                mEquipmentCollection.Close();
            }
        }

        private delegate void SensorDetectedDelegate(object sender, EventArgs e);
        /// <summary>
        /// Clears the dropped flag so the indicator thread resumes blinking, tells both views the
        /// trainer is present, and enables Calibrate. Calibrate is enabled here, on trainer
        /// detection, not on connect.
        /// </summary>
        private void OnTrainerDetected(object sender, EventArgs e) {
            if (mFeIndicator.InvokeRequired) {
                SensorDetectedDelegate a = new SensorDetectedDelegate(OnTrainerDetected);
                mFeIndicator.Invoke(a, new object[] { sender, e });
            } else {
                mTrainerCommunicationDropped = false;
                mFeIndicator.Image = Properties.Resources.FitEqu_Small;

                // Initialize the trainer to 0% grade.
                mEquipmentCollection.SendTargetGrade(0);
                mReRide.SetSensorStatus(true);
                mTraining.SetSensorStatus(true);
                mCalibrate.Enabled = true;
            }
        }

        /// <summary>
        /// Same pattern as the trainer: marshal to the UI thread, clear the dropped flag and show
        /// the normal image.
        /// </summary>
        private void OnCadenceSensorDetected(object sender, EventArgs e) {
            if (mCadenceIndicator.InvokeRequired) {
                SensorDetectedDelegate a = new SensorDetectedDelegate(OnCadenceSensorDetected);
                mCadenceIndicator.Invoke(a, new object[] { sender, e });
            } else {
                mCadenceSensorCommunicationDropped = false;
                mCadenceIndicator.Image = Properties.Resources.Cadence_Small;
            }
        }

        private void OnHeartRateMonitorDetected(object sender, EventArgs e) {
            if (mHrmIndicator.InvokeRequired) {
                SensorDetectedDelegate a = new SensorDetectedDelegate(OnHeartRateMonitorDetected);
                mHrmIndicator.Invoke(a, new object[] { sender, e });
            } else {
                mHeartRateMonitorCommunicationDropped = false;
                mHrmIndicator.Image = Properties.Resources.HRM_Small;
            }
        }

        /// <summary>
        /// Shows the red image and sets the flag so UpdateActivityThread stops replacing it. A
        /// later TrainerDetected event clears it.
        /// </summary>
        private void OnTrainerCommunicationDropped(object sender, EventArgs e) {
            if (mFeIndicator.InvokeRequired) {
                SensorDetectedDelegate a = new SensorDetectedDelegate(OnTrainerCommunicationDropped);
                mFeIndicator.Invoke(a, new object[] { sender, e });
            } else {
                mFeIndicator.Image = Properties.Resources.FitEqu_Small_Red;
                mTrainerCommunicationDropped = true;
            }
        }

        private void OnCadenceSensorCommunicationDropped(object sender, EventArgs e) {
            if (mCadenceIndicator.InvokeRequired) {
                SensorDetectedDelegate a = new SensorDetectedDelegate(OnCadenceSensorCommunicationDropped);
                mCadenceIndicator.Invoke(a, new object[] { sender, e });
            } else {
                mCadenceIndicator.Image = Properties.Resources.Cadence_Small_Red;
                mCadenceSensorCommunicationDropped = true;
            }
        }

        private void OnHeartRateMonitorCommunicationDropped(object sender, EventArgs e) {
            if (mHrmIndicator.InvokeRequired) {
                SensorDetectedDelegate a = new SensorDetectedDelegate(OnHeartRateMonitorCommunicationDropped);
                mHrmIndicator.Invoke(a, new object[] { sender, e });
            } else {
                mHrmIndicator.Image = Properties.Resources.HRM_Small_Red;
                mHeartRateMonitorCommunicationDropped = true;
            }
        }

        /// <summary>
        /// Passed to Connect as the cadence update callback. It only stamps the time; the indicator
        /// thread turns that into a blink.
        /// </summary>
        private void OnUpdateCadence(object sender, CadenceSensor.CurrentState e) {
            lock (mActivityThread) {
                mLastCadenceUpdateTime = DateTime.Now;
            }
        }

        private void OnUpdateHeartRate(object sender, HeartRateMonitor.CurrentState e) {
            lock (mActivityThread) {
                mLastHeartRateMonitorUpdateTime = DateTime.Now;
            }
        }

        private void OnUpdateFitnessEquipment(object sender, FitnessEquipment.CurrentState e) {
            lock (mActivityThread) {
                mLastFitnessEquipmentUpdateTime = DateTime.Now;
            }
        }

        /// <summary>
        /// Every 300 ms it takes a copy of the three update times under the lock, then updates each
        /// indicator that is not marked dropped. A recent update alternates between two images; an
        /// old one shows the disabled image.
        /// </summary>
        private void UpdateActivityThread() {
            int feBlinkCount = 0;
            int cadenceBlinkCount = 0;
            int hrmBlinkCount = 0;

            Image[] feImages = new Image[] { Properties.Resources.FitEqu_Small, Properties.Resources.FitEqu_Small_Green };
            Image[] cadenceImages = new Image[] { Properties.Resources.Cadence_Small, Properties.Resources.Cadence_Small_Green };
            Image[] hrmImages = new Image[] { Properties.Resources.HRM_Small, Properties.Resources.HRM_Small_Green };

            while (!mActivityThreadTerminate.WaitOne(300)) {
                DateTime now = DateTime.Now;

                DateTime feLastUpdateTime;
                DateTime cadenceLastUpdateTime;
                DateTime hrmLastUpdateTime;

                lock (mActivityThread) {
                    feLastUpdateTime = mLastFitnessEquipmentUpdateTime;
                    cadenceLastUpdateTime = mLastCadenceUpdateTime;
                    hrmLastUpdateTime = mLastHeartRateMonitorUpdateTime;
                }

                if (!mTrainerCommunicationDropped) {
                    // Example: an update 0.1 s before the tick shows image index feBlinkCount % 2
                    // and advances the count, so the next recent tick shows the other image. With
                    // no update in the last 0.25 s, the disabled image is shown.
                    if ((now - feLastUpdateTime).TotalSeconds < 0.25) {
                        SetImage(mFeIndicator, feImages[feBlinkCount++ % 2]);
                    } else {
                        SetImage(mFeIndicator, Properties.Resources.FitEqu_Disable_Small);
                    }
                }

                if (!mCadenceSensorCommunicationDropped) {
                    if ((now - cadenceLastUpdateTime).TotalSeconds < 0.25) {
                        SetImage(mCadenceIndicator, cadenceImages[cadenceBlinkCount++ % 2]);
                    } else {
                        SetImage(mCadenceIndicator, Properties.Resources.Cadence_Disable_Small);
                    }
                }

                if (!mHeartRateMonitorCommunicationDropped) {
                    if ((now - hrmLastUpdateTime).TotalSeconds < 0.25) {
                        SetImage(mHrmIndicator, hrmImages[hrmBlinkCount++ % 2]);
                    } else {
                        SetImage(mHrmIndicator, Properties.Resources.HRM_Disable_Small);
                    }
                }
            }
        }

        private delegate void SetImageDelegate(PictureBox pictureBox, Image image);
        /// <summary>
        /// Called from UpdateActivityThread. The form's InvokeRequired decides, and the call is
        /// marshalled through mFeIndicator, which was created on the same UI thread as every
        /// indicator.
        /// </summary>
        private void SetImage(PictureBox pictureBox, Image image) {
            if (InvokeRequired) {
                SetImageDelegate a = new SetImageDelegate(SetImage);
                mFeIndicator.Invoke(a, new Object[] { pictureBox, image });
            } else {
                pictureBox.Image = image;
            }
        }

        #region Event Handlers

        private void OnConfiguration(object sender, EventArgs e) {
            // The dialog knows whether a ride is running. Only an OK result calls
            // mEquipmentCollection.Update.
            if (new Configuration() { Riding = mStarted }.ShowDialog() == DialogResult.OK) {
                mEquipmentCollection.Update();
            }
        }

        private void OnPair(object sender, EventArgs e) {
            PairDevices pd = new PairDevices();
            pd.ShowDialog();
            // Set whatever the dialog returns, so SetAntState does not open the pairing dialog
            // again.
            mPaired = true;
        }

        private void OnConnectToAnt(object sender, EventArgs e) {
            Cursor = Cursors.WaitCursor;
            // The button text holds the connection state: "Connect" means disconnected, and a
            // successful connect changes it to "Close".
            if (mConnectBtn.Text == "Connect") {
                try {
                    // The indicator thread starts before Connect, because the update callbacks
                    // that Connect registers lock mActivityThread.
                    mActivityThreadTerminate = new ManualResetEvent(false);
                    mActivityThread = new Thread(UpdateActivityThread);
                    mActivityThread.Name = "UpdateActivityThread";
                    mActivityThread.Start();
                    mEquipmentCollection.Connect(OnUpdateFitnessEquipment, OnUpdateCadence, OnUpdateHeartRate);
                    mConnectBtn.Text = "Close";
                    mPairBtn.Enabled = false;
                    mWorkoutBtn.Enabled = true;
                    mReRideBtn.Enabled = true;

                    mTraining.OnConnected(true);
                    mReRide.OnConnected(true);
                } catch (Exception ex) {
                    // Not connected: the indicator thread stops, as at Close.
                    mActivityThreadTerminate.Set();
                    MessageBox.Show(ex.Message, "FitnessEquipment", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            } else {
                // Indicators are reset here directly on the UI thread, and the indicator thread is
                // signalled only afterwards.
                mEquipmentCollection.Close();
                mFeIndicator.Image = Properties.Resources.FitEqu_Disable_Small;
                mCadenceIndicator.Image = Properties.Resources.Cadence_Disable_Small;
                mHrmIndicator.Image = Properties.Resources.HRM_Disable_Small;
                mConnectBtn.Text = "Connect";
                mPairBtn.Enabled = true;
                mWorkoutBtn.Enabled = false;
                mReRideBtn.Enabled = false;

                mTraining.OnConnected(false);
                mReRide.OnConnected(false);
                mActivityThreadTerminate.Set();
                if (!Utils.Simulation) {
                    // The ANT log is saved on each disconnect outside simulation.
                    AntLogger.GetLogger().Save();
                }
            }
            Cursor = Cursors.Default;
        }

        private void OnTraining(object sender, EventArgs e) {
            // Swaps the Training view into mPanel and its controls into mControlPanel, replacing
            // whatever was shown before. OnReRide does the same with the ReRide view.
            mPanel.Controls.Clear();
            mPanel.Controls.Add(mTraining);
            mTraining.Show();

            TrainingControls tc = mTraining.GetTrainingControls();
            mControlPanel.Controls.Clear();
            mControlPanel.Controls.Add(tc);
            tc.Show();

            SetTitle(mTraining.mLastFileOpened);
        }

        private void OnReRide(object sender, EventArgs e) {
            mPanel.Controls.Clear();
            mPanel.Controls.Add(mReRide);
            mReRide.Show();

            ReRideControls rc = mReRide.GetReRideControls();
            mControlPanel.Controls.Clear();
            mControlPanel.Controls.Add(rc);
            rc.Show();

            SetTitle(mReRide.mLastFileOpened);
        }

        private void OnCalibrate(object sender, EventArgs e) {
            Calibration cal = new Calibration(mEquipmentCollection);
            {
                cal.ShowDialog();
            }
        }

        internal delegate void SetTitleDelegate(string fileName);
        /// <summary>
        /// Builds "Sycle - V" plus the product version, then " - SIMULATION" in simulation, then "
        /// - " and the file name when one is given. fileName must not be null, since its Length is
        /// read; an empty name leaves out the file part.
        /// </summary>
        private void SetTitle(string fileName) {
            string title = "Sycle - V" + Application.ProductVersion;

            if (fileName.Length > 0) {
                if (Utils.Simulation) {
                    title += " - SIMULATION";
                }
                title += " - " + fileName;
                Text = title;
            } else {
                if (Utils.Simulation) {
                    title += " - SIMULATION";
                }
                Text = title;
            }
        }

        private void OnStarted(object sender, EventArgs e) {
            // Locks every main button for the length of the ride, then starts the equipment
            // collection. OnEnded reverses both steps.
            mStarted = true;
            mConnectBtn.Enabled = false;
            mPairBtn.Enabled = false;
            mWorkoutBtn.Enabled = false;
            mReRideBtn.Enabled = false;
            mCalibrate.Enabled = false;

            mEquipmentCollection.Start();
        }

        private void OnEnded(object sender, EventArgs e) {
            mStarted = false;
            mConnectBtn.Enabled = true;
            mPairBtn.Enabled = true;
            mWorkoutBtn.Enabled = true;
            mReRideBtn.Enabled = true;
            mCalibrate.Enabled = true;

            mEquipmentCollection.Stop();
        }

        private void OnResumed(object sender, EventArgs e) {
            // Only sensors marked dropped get their update callback passed to Reconnect; the
            // others get null. Example: if only the heart rate monitor dropped, cadence gets null
            // and heart rate gets OnUpdateHeartRate.
            mEquipmentCollection.Reconnect(mCadenceSensorCommunicationDropped ? OnUpdateCadence : (EventHandler<CadenceSensor.CurrentState>)null,
                                           mHeartRateMonitorCommunicationDropped ? OnUpdateHeartRate : (EventHandler<HeartRateMonitor.CurrentState>)null);
        }

        private void OnGpxToFit(object sender, EventArgs e) {
            // The bool argument chooses the format: true converts Gpx, false converts Kml, and
            // likewise for ConvertFitToGpx.
            ConvertGpxToFit conv = new ConvertGpxToFit(true);
            conv.ShowDialog();
        }

        private void OnKmlToFit(object sender, EventArgs e) {
            ConvertGpxToFit conv = new ConvertGpxToFit(false);
            conv.ShowDialog();
        }

        private void OnFitToGpx(object sender, EventArgs e) {
            ConvertFitToGpx conv = new ConvertFitToGpx(true);
            conv.ShowDialog();
        }

        private void OnFitToKml(object sender, EventArgs e) {
            ConvertFitToGpx conv = new ConvertFitToGpx(false);
            conv.ShowDialog();
        }

        private void OnCombineFitFiles(object sender, EventArgs e) {
            CombineFitFiles comb = new CombineFitFiles();
            comb.ShowDialog();
        }

        private void OnReverseRoute(object sender, EventArgs e) {
            ReverseRoute rr = new ReverseRoute();
            rr.ShowDialog();
        }

        private void OnSearchZwiftWorkouts(object sender, EventArgs e) {
            Process p = new Process();
            p.StartInfo = new ProcessStartInfo("https://whatsonzwift.com/workouts");
            try {
                p.Start();
            } catch (Win32Exception) {
                // Mono on Linux finds the desktop's URL opener for a URL but doesn't run it: it is run by name.
                Process.Start("xdg-open", p.StartInfo.FileName);
            }
        }

        private void OnLoadLogFile(object sender, EventArgs e) {
            OpenFileDialog fd = new OpenFileDialog();
            fd.InitialDirectory = Utils.GetLastSavedLogFileLocation();
            fd.Filter = "Ant log files|*.log";
            if (fd.ShowDialog() == DialogResult.OK) {
                // The chosen directory is remembered before the file is handed to the equipment
                // collection.
                Utils.SetLastSavedLogFileLocation(Path.GetDirectoryName(fd.FileName));
                SetLogFile(fd.FileName);
            }
        }

        private void OnSimulationSpeed(object sender, EventArgs e) {
            // Unchecks every speed item and checks the one clicked, so exactly one speed stays
            // checked. The Tag unboxes as int because only the speed items, whose Tags are ints,
            // use this handler.
            m1x.Checked = m3x.Checked = m5x.Checked = m10x.Checked = m30x.Checked = false;
            MenuItem mi = (MenuItem)sender;
            mi.Checked = true;
            int speed = (int)mi.Tag;
            // One speed is pushed to the equipment collection and to both views, keeping replay
            // timing consistent.
            mEquipmentCollection.SetSimulationSpeed(speed);
            mTraining.SetSimulationSpeed(speed);
            mReRide.SetSimulationSpeed(speed);
        }

        #endregion

        #region Train With GPX

        internal static Size GetSize() {
            return mForm.Size;
        }

        internal static bool CanStart() {
            // A ride may start only when the equipment collection reports a trainer present.
            return mForm.mEquipmentCollection.TrainerPresent;
        }

        internal static void Sizable(bool sizable) {
            // Marshals to the UI thread when needed. The minimize and maximize boxes are shown
            // only when the border is sizable.
            if (mForm.InvokeRequired) {
                Delegate d = new SizableDelegate(Sizable);
                mForm.Invoke(d, new object[] { sizable });
            } else {
                mForm.FormBorderStyle = sizable ? FormBorderStyle.Sizable : FormBorderStyle.FixedSingle;
                mForm.MinimizeBox = mForm.FormBorderStyle == FormBorderStyle.Sizable;
                mForm.MaximizeBox = mForm.FormBorderStyle == FormBorderStyle.Sizable;
            }
        }

        internal static void SetLogFile(string logFile) {
            mForm.mEquipmentCollection.SetLogFile(logFile);
        }

        protected override void WndProc(ref Message m) {
            // Automation messages are handled and not passed to base; WParam and LParam are cast
            // to int for the test interface.
            if (m.Msg == WM_SYCLE_AUTOMATION) {
                mTestInterface.HandleTestMessage((int)m.WParam, (int)m.LParam);
            } else {
                base.WndProc(ref m);
            }
        }

        private delegate void SizableDelegate(bool sizable);
        /// <summary>
        /// Uploads a chosen FIT file as a ReRideActivity, which UploadFile maps to "virtualride".
        /// OnSaveWorkoutToStrava uses the Workout type.
        /// </summary>
        internal void OnSaveRideToStrava(object sender, EventArgs e) {
            OpenFileDialog fd = new OpenFileDialog();
            fd.InitialDirectory = Utils.GetLastFitFileLocation();
            fd.Filter = "Fit files|*.fit";
            if (fd.ShowDialog() == DialogResult.OK) {
                Utils.SetLastFitFileLocation(Path.GetDirectoryName(fd.FileName));
                UploadToStrava(StravaConfiguration.Type.ReRideActivity, fd.FileName);
            }
        }

        internal void OnSaveWorkoutToStrava(object sender, EventArgs e) {
            OpenFileDialog fd = new OpenFileDialog();
            fd.InitialDirectory = Utils.GetLastFitFileLocation();
            fd.Filter = "Fit files|*.fit";
            if (fd.ShowDialog() == DialogResult.OK) {
                Utils.SetLastFitFileLocation(Path.GetDirectoryName(fd.FileName));
                UploadToStrava(StravaConfiguration.Type.Workout, fd.FileName);
            }
        }

        /// <summary>
        /// Nothing is uploaded in simulation or when Strava is off. A failed authentication skips
        /// the upload but still shows the error box.
        /// </summary>
        private void UploadToStrava(StravaConfiguration.Type type, string fileName) {
            Cursor = Cursors.WaitCursor;
            if (!Utils.Simulation) {
                if (StravaConfiguration.GetConfiguration().mUseStrava) {
                    bool failed = AuthenticateStrava();
                    string errors = string.Empty;
                    if (!failed) {
                        string fileToUpload = fileName;
                        // Workout and simulated-grade files are converted to GPX beside the
                        // original, so "C:\rides\a.fit" becomes "C:\rides\a.gpx". The last
                        // argument is true only for simulated grade.
                        if (type == StravaConfiguration.Type.Workout || type == StravaConfiguration.Type.SimulatedGradeActivity) {
                            fileToUpload = Path.ChangeExtension(fileName, "gpx");
                            FileConverter.FitToGpx(fileName, fileToUpload, Path.GetFileName(fileName), type == StravaConfiguration.Type.SimulatedGradeActivity);
                        }

                        try {
                            failed = UploadFile(type, fileToUpload, out errors);
                        } catch (Exception ex) {
                            failed = true;
                            errors = "Failed to upload file.\r\n" + ex.Message;
                        }
                        // The temporary GPX is deleted whether the upload succeeded, timed out or
                        // threw, since the exception is caught above.
                        if (type == StravaConfiguration.Type.Workout || type == StravaConfiguration.Type.SimulatedGradeActivity) {
                            File.Delete(fileToUpload);
                        }
                    }
                    if (failed) {
                        MessageBox.Show("Error: " + errors);
                    }
                }
            }
            Cursor = Cursors.Default;
        }

        /// <summary>
        /// Returns true on failure and fills errors. It opens the file, creates the upload, then
        /// polls until the status reads ready. The stream stays open for the whole polling period.
        /// </summary>
        private bool UploadFile(StravaConfiguration.Type type, string fileName, out string errors) {
            errors = string.Empty;
            bool failed = false;

            using (FileStream fs = new FileStream(fileName, FileMode.Open)) {
                string uploadType;
                // Workout maps to "workout" and Ride to "ride". Every other type, ReRideActivity
                // and SimulatedGradeActivity included, maps to "virtualride".
                switch (type) {
                    case StravaConfiguration.Type.Workout: uploadType = "workout"; break;
                    case StravaConfiguration.Type.Ride: uploadType = "ride"; break;
                    default: uploadType = "virtualride"; break;
                }

                // Seeded from the low 32 bits of the clock ticks; rd.Next() gives the external id
                // sent with the upload.
                Random rd = new Random((int)(DateTime.Now.Ticks & 0xffffffff));
                var uploadApi = new global::Strava.NET.Api.UploadsApi();
                // The name is the file name without its extension. The data type is the extension
                // lowercased without its dot, so "Ride.GPX" gives "gpx".
                var upload = uploadApi.CreateUpload(fs, Path.GetFileNameWithoutExtension(fileName), "", "0", "0", Path.GetExtension(fileName).ToLower().Replace(".", ""), uploadType, rd.Next().ToString());

                int tries = 0;
                const int limit = 15;
                // Up to 15 polls, 2 s apart, so about 30 s in total before giving up; the loop
                // breaks as soon as the status reads ready.
                for (; tries < limit; tries++) {
                    if (upload.Status == "Your activity is ready.") {
                        break;
                    }
                    Thread.Sleep(2000);
                    upload = uploadApi.GetUploadById(upload.Id);
                }

                // The last status fetched is checked as well.
                if (upload.Status != "Your activity is ready.") {
                    errors = "Timed out.";
                    failed = true;
                }
            }
            return failed;
        }

        /// <summary>
        /// Returns true on failure. On success, the current tokens are installed in the Strava
        /// library's global configuration for later API calls.
        /// </summary>
        internal bool AuthenticateStrava() {
            StravaConfiguration sc = StravaConfiguration.GetConfiguration();
            bool failed = false;

            // Without automatic authentication, the user authorizes in a dialog and its exchange
            // token is traded for tokens.
            if (!sc.mAutomaticAuthentication) {
                StravaAuthorization auth = new StravaAuthorization();
                auth.ShowDialog();
                sc.GetAuthToken(auth.mExchangeToken);
            }

            // The token is refreshed only once it has expired. A non-empty result from the refresh
            // is its errors, so failed then holds true.
            if (sc.ExpiresAt < DateTime.Now) {
                failed = sc.RefreshAuthentication().Length > 0;
            }

            if (!failed) {
                global::Strava.NET.Client.Configuration.ApiKey["access_token"] = sc.mAccessToken;
                global::Strava.NET.Client.Configuration.ApiKey["refresh_token"] = sc.mRefreshToken;
            }

            return failed;
        }

        /// <summary>
        /// The progress window is shown without being modal, but Download runs on the UI thread and
        /// the window closes as soon as it returns.
        /// </summary>
        internal void OnGetLatestActivities(object sender, EventArgs e) {
            Cursor = Cursors.WaitCursor;
            StravaDownloadProgress dap = new StravaDownloadProgress(this);
            dap.Show();
            dap.Download();
            dap.Close();
            Cursor = Cursors.Default;
        }

        /// <summary>
        /// Splits a JSON array of objects into one string per top-level object by counting brace
        /// depth. The text must begin with '[' or an exception is thrown; "[]" yields an empty
        /// array.
        /// </summary>
        internal string[] SplitJsonText(string json) {
            List<string> markup = new List<string>();

            int index;
            int beginIndex = json.IndexOf('[');     // Start of activity array
            if (beginIndex != 0) {
                throw new Exception("Invalid JSON text.");
            }
            beginIndex = json.IndexOf('{');         // Start of first activity element

            int lookingFor = 1;                     // Looking for the matching '}'
            index = beginIndex;
            while ((index = json.IndexOfAny(new char[] { '{', '}', '"' }, index + 1)) != -1) {
                int closingQuote;
                switch (json[index]) {
                    case '{':                       // Found another matching '{'
                        lookingFor++;
                        break;
                    case '}':
                        // Example: "[{"a":{"b":1}},{"c":"}"}]" gives {"a":{"b":1}} and {"c":"}"}.
                        // Depth is 0 after each match, and the next '{' found by the scan raises
                        // it to 1 again.
                        if (--lookingFor == 0) {    // Found the matching '}' for the '{' at beginIndex
                            markup.Add(json.Substring(beginIndex, index - beginIndex + 1));
                            beginIndex = json.IndexOf('{', index);  // Start of the next activity element
                        }
                        break;
                    // A quoted string is skipped up to its closing '"' (an escaped character is
                    // stepped over), so braces and quotes inside names or descriptions do not change the depth.
                    case '"':                       //Ignore stuff between double quotes
                        for (closingQuote = index + 1; json[closingQuote] != '"'; closingQuote++) {
                            if (json[closingQuote] == '\\') closingQuote++;
                        }
                        index = closingQuote;
                        break;
                }
            }
            return markup.ToArray();
        }
        #endregion
    }
}
