/*
 * Runs the training screen: it loads, edits and saves workout plans, and on Start launches one
 * background worker that steps through the plan once per (simulated) second, driving the trainer
 * by target power, by heart-rate feedback, by simulated grade, or by a maximum-heart-rate test.
 * Sensor callbacks from the equipment collection write cadence, heart rate, power, speed and
 * distance into the shared mCurrentData under a lock on that object. The worker reads it, advances
 * its elapsed time and hands copies to the displays. Each worker records a FIT activity and
 * periodically rewrites a per-type temp file, which SaveRecoveredFile can offer after a crash. A
 * worker finishes by setting mTerminated, which StopThread waits on after setting mTerminate, and
 * its UI changes are marshalled onto the UI thread through the start button.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using Ixtezo.Components.SycleLib;


namespace Ixtezo.Sycle
{
	/// <summary>
	/// Class to manage all things training.
	/// </summary>
	internal class Training : UserControl
	{
		private delegate void CadenceUpdateDelegate(object sender, CadenceSensor.CurrentState currentState);
		private delegate void FitnessUpdateDelegate(object sender, FitnessEquipment.CurrentState currentState);
		private delegate void HeartRateUpdateDelegate(object sender, HeartRateMonitor.CurrentState currentState);
		/// <summary>
		/// Used by OnStarted, OnStopped and OnEnded to re-invoke themselves on the UI thread when
		/// called from the worker.
		/// </summary>
		private delegate void VoidDelegate(object sender, EventArgs e);

		//
		// Event types
		//
		internal delegate void UploadToStrava(StravaConfiguration.Type type, String fileName);

		/// <summary>
		/// Clamped PID controller used by HeartRateIntervalThread to turn the gap between target
		/// and measured heart rate into a power correction in watts.
		/// </summary>
		private class PID
		{
			/// <summary>
			/// Seconds between Calculate calls; it scales the integral and divides the derivative,
			/// so it must be non-zero.
			/// </summary>
			private double mSampleTime;
			private double mMaxOutputLimit;
			private double mMinOutputLimit;
			private double mKp;
			private double mKi;
			private double mKd;
			/// <summary>
			/// Error from the previous Calculate call; it starts at zero, so the first call's
			/// derivative is the whole error divided by the sample time.
			/// </summary>
			private double mPreviousError;
			/// <summary>
			/// Running sum of error times sample time; it is never reset, so it keeps growing for
			/// the lifetime of the object.
			/// </summary>
			private double mIntegral;

			public PID(double sampleTime, double min, double max, double kp, double ki, double kd)
			{
				// Rejects a zero sample time because Calculate divides by it.
				if (sampleTime > -double.Epsilon && sampleTime < double.Epsilon)
				{
					throw new Exception("Sample time cannot be zero.");
				}

				this.mSampleTime = sampleTime;
				this.mMaxOutputLimit = max;
				this.mMinOutputLimit = min;
				this.mKp = kp;
				this.mKi = ki;
				this.mKd = kd;
				this.mPreviousError = 0.0;
				this.mIntegral = 0.0;
			}

			public void UpdateTuning(double kp, double ki, double kd)
			{
				this.mKp = kp;
				this.mKi = ki;
				this.mKd = kd;
			}

			public void UpdateLimits(double min, double max)
			{
				// Both limits change only when the new maximum differs from the current one by
				// more than double.Epsilon. A call that changes only the minimum is ignored, so
				// callers pass symmetric pairs.
				if ((this.mMaxOutputLimit > max + double.Epsilon) || (this.mMaxOutputLimit < max - double.Epsilon))
				{
					this.mMaxOutputLimit = max;
					this.mMinOutputLimit = min;
				}
			}

			public double MinimumLimit
			{
				get { return this.mMinOutputLimit; }
			}

			public double MaximumLimit
			{
				get { return this.mMaxOutputLimit; }
			}

			/// <summary>
			/// Returns P + I + D clamped to [min, max]. Example with the heart-rate settings
			/// (sample 30, kp 0.6, ki 0, kd 0.01), target 150, actual 140: error 10, P = 6, I = 0,
			/// D = 0.01 × 10 / 30 ≈ 0.0033, so the output is ≈ 6.003, which lies inside ±10 and is
			/// returned unchanged.
			/// </summary>
			public double Calculate(double targetValue, double actualValue)
			{
				// Warmup
				double error = (targetValue - actualValue);

				double P = this.mKp * error;
				this.mIntegral += error * this.mSampleTime;
				double I = this.mKi * this.mIntegral;
				double derivative = (error - this.mPreviousError) / this.mSampleTime;
				double D = this.mKd * derivative;

				double output = P + I + D;

				if (output > this.mMaxOutputLimit)
				{
					output = this.mMaxOutputLimit;
				}
				else if (output < this.mMinOutputLimit)
				{
					output = this.mMinOutputLimit;
				}

				// Stored only after the output is computed, so the next call's derivative compares
				// against this call's error.
				this.mPreviousError = error;

				return output;
			}
		};

		//
		// Constructor
		//

		internal Training(Form1.SetTitleDelegate titleDelegate, EquipmentCollection equipmentCollection, UploadToStrava uploadToStrava)
		{
			// 
			// Set the title delegete.
			//
			this.mSetTitle = titleDelegate;

			// 
			// create the training controls display
			//
			this.mTrainingControls = new TrainingControls(this);
			// Docking to Fill makes the controls panel take whatever space its parent gives it.
			this.mTrainingControls.Location = new System.Drawing.Point(0, 0);
			this.mTrainingControls.Dock = System.Windows.Forms.DockStyle.Fill;

			// 
			// Initialize the designer components.
			// 
			this.InitializeComponent();
			this.Location = new System.Drawing.Point(0, 0);
			this.Dock = System.Windows.Forms.DockStyle.Fill;

			//
			// Hide the grade display.
			//
			this.mGradeDisplay.Visible = false;

			// 
			// Get configuration objects
			//
			this.mUserConfiguration = UserConfiguration.GetConfiguration();

			// 
			// Get equipment collection
			//
			this.mEquipmentCollection = equipmentCollection;

			//
			// Upload delegate
			//
			this.OnUploadToStrava = uploadToStrava;

			//
			// Create the list to collect the data on which to save.
			//
			this.mCurrentData = new SycleData();

			// One palette per plan type; InsertControl and RemoveControl add and remove them
			// beside the display they feed, and only one is shown at a time.
			this.mPowerIntervalSegmentSource = new SegmentSource(TrainingType.PowerInterval, this.mIntervalDisplay);
			this.mHeartRateIntervalSegmentSource = new SegmentSource(TrainingType.HeartRateInterval, this.mIntervalDisplay);
			// The grade palette feeds the grade display, while the two interval palettes share the
			// interval display.
			this.mGradeSegmentSource = new SegmentSource(TrainingType.SimulatedGrade, this.mGradeDisplay);

			// Temp file for fit file recording.
			this.mTempFile = "";
		}


		/// <summary>
		/// Looks for a temp FIT file left by an interrupted ride, trying each TrainingType in enum
		/// order and handling only the first one found. The user can move it to a chosen name and
		/// pass it to the upload delegate, or decline and have it deleted.
		/// </summary>
		internal void SaveRecoveredFile()
		{
			foreach (TrainingType type in (TrainingType[])Enum.GetValues(typeof(TrainingType)))
			{
				// Builds the same executable-directory path that OnStart builds, so a file written
				// by any ride type is found here.
				this.mTempFile = String.Format("{0}\\Sycle{1}Temp.fit", Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), type);

				if (File.Exists(this.mTempFile))
				{
					if (MessageBox.Show("Bummer. Sycle crashed while training. Save training ride?", "Sycle ride recovery.",
						MessageBoxButtons.YesNo, MessageBoxIcon.Information) == DialogResult.Yes)
					{
						// The recovered temp file is processed before it is moved.
						FitFileDataReader.ProcessFile(this.mTempFile);

						SaveFileDialog dialog = new System.Windows.Forms.SaveFileDialog();
						dialog.Filter = "Fit files|*.fit";

						// Suggest a file name.
						DateTime time = DateTime.Now;
						// Suggests the name as the year, the two-digit month and the two-digit
						// day, followed by " - Recovered".
						dialog.FileName = String.Format("{0}-{1:00}-{2:00} - Recovered", time.Year, time.Month, time.Day);

						if (dialog.ShowDialog() == DialogResult.OK)
						{
							// File.Move fails when the destination exists, so an existing file the
							// user chose to overwrite is deleted first.
							if (File.Exists(dialog.FileName))
							{
								File.Delete(dialog.FileName);
							}
							File.Move(this.mTempFile, dialog.FileName);

							// A grade ride is uploaded as a simulated-grade activity; every other
							// type is uploaded as a ride.
							if (type == TrainingType.SimulatedGrade)
							{
								OnUploadToStrava?.Invoke(StravaConfiguration.Type.SimulatedGradeActivity, dialog.FileName);
							}
							else
							{
								OnUploadToStrava?.Invoke(StravaConfiguration.Type.Ride, dialog.FileName);
							}
						}
					}
					else
					{
						File.Delete(this.mTempFile);
					}
					// Stops after the first temp file found, whatever the user answered; files of
					// other types stay on disk for a later call.
					break;
				}
			}
			// Cleared so the name of a recovered file is not reused by the next ride.
			this.mTempFile = String.Empty;
		}

		/// <summary>
		/// Cadence sensor callback; it runs on the sensor's thread, so it writes under the same
		/// lock the worker threads use.
		/// </summary>
		private void OnCurrentStateUpdate(object sender, CadenceSensor.CurrentState e)
		{
			lock (this.mCurrentData)
			{
				this.mCurrentData.mCadence = e.Cadence;
			}
		}

		/// <summary>
		/// Heart-rate callback; it stores both the rate and the RR interval together under the
		/// lock.
		/// </summary>
		private void OnCurrentStateUpdate(object sender, HeartRateMonitor.CurrentState e)
		{
			lock (this.mCurrentData)
			{
				this.mCurrentData.mHeartRate = e.HeartRate;
				this.mCurrentData.mHeartRRInterval = e.RRInterval;
			}
		}

		/// <summary>
		/// Trainer callback. Speed and distance are scaled by the workout ratio, so a ratio of 0
		/// records a stationary workout, which OnSaveRideResults later uploads as a workout rather
		/// than a ride.
		/// </summary>
		private void OnCurrentStateUpdate(object sender, FitnessEquipment.CurrentState e)
		{
			lock (this.mCurrentData)
			{
				this.mCurrentData.mPowerWatts = e.Power;
				// Percent of FTP, for example 250 W with an FTP of 200 gives 125.
				this.mCurrentData.mPowerPercentOfFtp = this.ConvertPowerToPercentOfFtp((UInt16) e.Power);
				this.mCurrentData.mSpeed = e.Speed * mWorkoutConfiguration.mRatio;
				this.mCurrentData.mDistance = e.DistanceTraveled * mWorkoutConfiguration.mRatio;
			}
		}

		/// <summary>
		/// Start can be pressed only while the sensors report presence.
		/// </summary>
		public void SetSensorStatus(bool present)
		{
			this.mTrainingControls.mStartBtn.Enabled = present;
		}

		private void OnStarted(object sender, EventArgs e)
		{
			// The worker calls this method, so it re-invokes itself synchronously on the UI
			// thread; Invoke blocks the worker until the UI thread runs it.
			if (this.mTrainingControls.mStartBtn.InvokeRequired)
			{
				VoidDelegate ud = new VoidDelegate(OnStarted);
				this.mTrainingControls.mStartBtn.Invoke(ud, new object[] { sender, e });
			}
			else
			{
				// The start time is recorded here, when the worker begins, and later feeds every
				// SaveActivity call.
				this.mStartTime = DateTime.Now;
				this.mTrainingControls.mPauseBtn.Enabled = true;
				// Replaces the FitFileData that OnStart created just before, so records begin from
				// an empty activity.
				this.mFitFile = new FitFileData();

				//
				// Invoke delegate.
				//
				if (Started != null)
				{
					Started.Invoke(sender, e);
				}
			}
		}

		/// <summary>
		/// Called by a worker when mTerminate fires; it only resets button texts, while OnEnded
		/// finishes the cleanup.
		/// </summary>
		private void OnStopped(object sender, EventArgs e)
		{
			if (this.mTrainingControls.mStartBtn.InvokeRequired)
			{
				VoidDelegate ud = new VoidDelegate(OnStopped);
				this.mTrainingControls.mStartBtn.Invoke(ud, new object[] { sender, e });
			}
			else
			{
				this.mTrainingControls.mStartBtn.Text = "Start";
				this.mTrainingControls.mPauseBtn.Text = "Pause";
				this.mTrainingControls.mPauseBtn.Enabled = false;
			}
		}

		private void OnEnded(object sender, EventArgs e)
		{
			if (this.mTrainingControls.mStartBtn.InvokeRequired)
			{
				VoidDelegate ud = new VoidDelegate(OnEnded);
				this.mTrainingControls.mStartBtn.Invoke(ud, new object[] { sender, e });
			}
			else
			{
				// The end time recorded here becomes the activity end passed to OnSaveRideResults.
				this.mEndTime = DateTime.Now;
				this.mTrainingControls.mStartBtn.Text = "Stop";

				// Thread exited. Reset
				this.mDataMonitorThread = null;

				this.mTrainingControls.mStartBtn.Text = "Start";
				this.mTrainingControls.mPauseBtn.Text = "Pause";
				this.mTrainingControls.mPauseBtn.Enabled = false;
				this.mTrainingControls.mLoadBtn.Enabled = true;
				this.mTrainingControls.mNewBtn.Enabled = true;
				this.mTrainingControls.mSaveBtn.Enabled = true;
				// Re-enables plan editing, which OnStart turned off for the ride.
				this.mIntervalDisplay.Editing = true;
				this.mGradeDisplay.Editing = true;

				//
				// Invoke delegate.
				//
				if (Ended != null)
				{
					Ended.Invoke(sender, e);
				}
			}
		}

		/// <summary>
		/// Attaches the three sensor callbacks while connected and detaches them on disconnect.
		/// While connected, starting a new plan is blocked.
		/// </summary>
		internal void OnConnected(bool connected)
		{
			this.mTrainingControls.mStartBtn.Enabled = connected;
			this.mTrainingControls.mPauseBtn.Enabled = connected;
			this.mTrainingControls.mNewBtn.Enabled = !connected;

			if (connected)
			{
				this.mEquipmentCollection.AddEventHandlers(
					new EventHandler<FitnessEquipment.CurrentState>(OnCurrentStateUpdate),
					new EventHandler<CadenceSensor.CurrentState>(OnCurrentStateUpdate),
					new EventHandler<HeartRateMonitor.CurrentState>(OnCurrentStateUpdate));
			}
			else
			{
				// Fresh delegate instances still remove the earlier handlers, because delegate
				// equality compares target and method.
				this.mEquipmentCollection.RemoveEventHandlers(
					new EventHandler<FitnessEquipment.CurrentState>(OnCurrentStateUpdate),
					new EventHandler<CadenceSensor.CurrentState>(OnCurrentStateUpdate),
					new EventHandler<HeartRateMonitor.CurrentState>(OnCurrentStateUpdate));
				this.SetSensorStatus(false);
			}
		}

		/// <summary>
		/// Toggles on the start button's text: "Start" resets the data and displays and launches
		/// the worker for the current type, and anything else signals the running worker to stop.
		/// </summary>
		internal void OnStart(object sender, EventArgs e)
		{
			if (this.mTrainingControls.mStartBtn.Text == "Start")
			{
				// Last minute actions.
				this.mCurrentData = new SycleData();
				this.mIntervalDisplay.Editing = false;
				this.mGradeDisplay.Editing = false;

				this.mIntervalDisplay.ClearDisplay();
				this.mGradeDisplay.ClearDisplay();
				this.mFitFile = new FitFileData();

				// Set varables for start.
				this.mPaused = false;
				// Fresh events for each ride; the manual-reset mTerminate stays signalled once
				// set, which GradeThread relies on to leave both of its loops.
				this.mTerminate = new ManualResetEvent(false);
				this.mTerminated = new ManualResetEvent(false);

				// Per-type temp file in the executable directory; the workers rewrite it
				// periodically and SaveRecoveredFile searches for the same pattern.
				this.mTempFile = String.Format("{0}\\Sycle{1}Temp.fit", Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), this.mTrainingType);

				// Start or restart thread.
				if (this.mTrainingType == TrainingType.PowerInterval)
				{
					// The worker is chosen by the loaded plan type; any type not matched here,
					// such as SimulatedGrade, runs GradeThread.
					this.mDataMonitorThread = new Thread(TargetPowerThread);
				}
				else if (this.mTrainingType == TrainingType.HeartRateInterval)
				{
					this.mDataMonitorThread = new Thread(HeartRateIntervalThread);
				}
				else if (this.mTrainingType == TrainingType.HeartRateMaximumMeasurement)
				{
					this.mDataMonitorThread = new Thread(MeasureHeartRateThread);
				}
				else
				{
					this.mDataMonitorThread = new Thread(GradeThread);
				}

				this.mDataMonitorThread.Name = "TargetPowerThread";
				this.mDataMonitorThread.Start();

				// Set the control colors.
				this.mTrainingControls.mStartBtn.Text = "Stop";
				this.mTrainingControls.mPauseBtn.Enabled = true;
				this.mTrainingControls.mLoadBtn.Enabled = false;
				this.mTrainingControls.mNewBtn.Enabled = false;
				this.mTrainingControls.mSaveBtn.Enabled = false;
			}
			else
			{
				//Send stop signal.
				if (this.mDataMonitorThread != null)
				{
					// Stopping waits for the worker on a separate thread, because the worker's
					// final OnEnded call uses Invoke and would block forever if the UI thread sat
					// waiting on mTerminated.
					Thread stopThread = new Thread(StopThread);
					stopThread.Start();
				}

				// Set the control colors.
				this.mTrainingControls.mStartBtn.Text = "Start";
				// Clears pause, so a worker that was paused is not left paused at the moment it is
				// stopped.
				this.mPaused = false;
			}
		}

		/// <summary>
		/// Sets mTerminate, which ends the worker's one-second wait early, then blocks until the
		/// worker sets mTerminated after its OnEnded call.
		/// </summary>
		private void StopThread()
		{
			this.mTerminate.Set();
			this.mTerminated.WaitOne(); // Wait until everything has terminated.
			this.mDataMonitorThread = null;
		}

		internal void OnPause(object sender, EventArgs e)
		{
			// While paused, the workers stop advancing elapsed time and stop adding FIT records
			// but keep looping and sending targets.
			if (this.mTrainingControls.mPauseBtn.Text == "Pause")
			{
				this.mPaused = true;
				this.mTrainingControls.mPauseBtn.Text = "Resume";
			}
			else
			{
				this.mPaused = false;
				this.mTrainingControls.mPauseBtn.Text = "Pause";
			}
		}

		/// <summary>
		/// Picks the display from the file extension: .sytrn loads into the interval display, whose
		/// loader returns the plan type, and any other extension is treated as a grade plan.
		/// </summary>
		internal void OnOpenTraining(object sender, EventArgs e)
		{
			OpenFileDialog dialog = new System.Windows.Forms.OpenFileDialog();
			dialog.Filter = "Sycle training files (intervals)|*.sytrn|Sycle training files (grade simulation)|*.gssytrn";
			if (dialog.ShowDialog() == DialogResult.OK)
			{
				if (Path.GetExtension(dialog.FileName) == ".sytrn") // Interval based training.
				{
					this.mGradeDisplay.Visible = false;
					this.mIntervalDisplay.Visible = true;
					this.mTrainingType = this.mIntervalDisplay.LoadFile(dialog.FileName);
				}
				else
				{
					this.mTrainingType = TrainingType.SimulatedGrade;
					this.mGradeDisplay.Visible = true;
					this.mIntervalDisplay.Visible = false;
					this.mGradeDisplay.LoadFile(dialog.FileName);
				}

				this.mTrainingControls.mSaveBtn.Enabled = true;

				//
				// Set the name in the title.
				//
				mSetTitle(this.mLastFileOpened = Path.GetFileNameWithoutExtension(dialog.FileName));
			}
		}

		internal void OnOpenIntervalTraining(object sender, EventArgs e)
		{
			OpenFileDialog dialog = new System.Windows.Forms.OpenFileDialog();
			dialog.InitialDirectory = Utils.GetLastTrainingFileLocation();
			dialog.Filter = "Sycle training files (intervals)|*.sytrn|Zwift Workout files|*.zwo";
			if (dialog.ShowDialog() == DialogResult.OK)
			{
				this.mLastFileOpened = Path.GetFileNameWithoutExtension(dialog.FileName);
				this.mGradeDisplay.Visible = false;
				this.mIntervalDisplay.Visible = true;
				this.mTrainingType = this.mIntervalDisplay.LoadFile(dialog.FileName);
				this.mTrainingControls.mSaveBtn.Enabled = true;

				// To prevent multiple file visits when the program crashes, save the last selected file location.
				Utils.SetLastTrainingFileLocation(Path.GetDirectoryName(dialog.FileName));

				//
				// Set the name in the title.
				//
				mSetTitle(this.mLastFileOpened);
			}
		}

		internal void OnOpenGradeTraining(object sender, EventArgs e)
		{
			OpenFileDialog dialog = new System.Windows.Forms.OpenFileDialog();
			dialog.InitialDirectory = Utils.GetLastTrainingFileLocation();
			dialog.Filter = "Sycle training files (grade simulation)|*.gssytrn";
			if (dialog.ShowDialog() == DialogResult.OK)
			{
				this.mTrainingType = TrainingType.SimulatedGrade;
				this.mLastFileOpened = Path.GetFileNameWithoutExtension(dialog.FileName);
				this.mGradeDisplay.Visible = true;
				this.mIntervalDisplay.Visible = false;
				this.mGradeDisplay.LoadFile(dialog.FileName);
				this.mTrainingControls.mSaveBtn.Enabled = true;

				// To prevent multiple file visits when the program crashes, save the last selected file location.
				Utils.SetLastTrainingFileLocation(Path.GetDirectoryName(dialog.FileName));

				//
				// Set the name in the title.
				//
				mSetTitle(this.mLastFileOpened);
			}
		}

		/// <summary>
		/// Builds a heart-rate-maximum test plan in the interval display; OnStart then runs
		/// MeasureHeartRateThread for it.
		/// </summary>
		internal void OnMeasureHeartRateMaximum(object sender, EventArgs e)
		{
			this.mGradeDisplay.Visible = false;
			this.mIntervalDisplay.Visible = true;
			this.mTrainingType = this.mIntervalDisplay.CreateHeartRateMaxIntervals();

			this.mTrainingControls.mSaveBtn.Enabled = true;
			mSetTitle("Heart Rate Measurement...");
		}


		internal void OnNewPowerIntervalTraining(object sender, EventArgs e)
		{
			this.mTrainingType = TrainingType.PowerInterval;
			// Interval segments are limited to a height of 125 in the editor for both interval
			// plan types.
			IntervalSegment.HeightRestriction = 125;
			this.OnNewIntervalTraining(this.mPowerIntervalSegmentSource);
		}

		internal void OnNewHeartRateIntervalTraining(object sender, EventArgs e)
		{
			this.mTrainingType = TrainingType.HeartRateInterval;
			IntervalSegment.HeightRestriction = 125;
			this.OnNewIntervalTraining(this.mHeartRateIntervalSegmentSource);
		}

		/// <summary>
		/// Prepares an empty plan of the type already set by the caller, clears the title and shows
		/// only the given palette beside the interval display.
		/// </summary>
		internal void OnNewIntervalTraining(SegmentSource segmentSource)
		{
			this.mIntervalDisplay.PrepareNew(this.mTrainingType);
			this.mIntervalDisplay.Visible = true;
			this.mGradeDisplay.Visible = false;

			//
			// No file name associated with current setting anymore.
			// Clear the title.
			//
			mSetTitle(String.Empty);

			// All three palettes are removed first, so the insert below starts from a display at
			// full width whichever palette was shown before.
			RemoveControl(this.mGradeSegmentSource, this.mGradeDisplay);
			RemoveControl(this.mPowerIntervalSegmentSource, this.mIntervalDisplay);
			RemoveControl(this.mHeartRateIntervalSegmentSource, this.mIntervalDisplay);
			InsertControl(segmentSource, this.mIntervalDisplay);
			this.mTrainingControls.mSaveBtn.Enabled = true;
		}

		internal void OnNewGradeTraining(object sender, EventArgs e)
		{
			this.mTrainingType = TrainingType.SimulatedGrade;
			this.mGradeDisplay.PrepareNew(this.mTrainingType);
			this.mGradeDisplay.Visible = true;
			this.mIntervalDisplay.Visible = false;

			//
			// No file name associated with current setting anymore.
			// Clear the title.
			//
			mSetTitle(String.Empty);

			RemoveControl(this.mGradeSegmentSource, this.mGradeDisplay);
			RemoveControl(this.mPowerIntervalSegmentSource, this.mIntervalDisplay);
			RemoveControl(this.mHeartRateIntervalSegmentSource, this.mIntervalDisplay);
			InsertControl(this.mGradeSegmentSource, this.mGradeDisplay);
			this.mTrainingControls.mSaveBtn.Enabled = true;
		}

		/// <summary>
		/// Adds the palette at the interval display's position and height, then narrows the display
		/// and shifts it right by the palette width plus a 10-pixel gap. The Contains check makes
		/// repeated calls harmless.
		/// </summary>
		private void InsertControl(SegmentSource control, BaseDisplay display)
		{
			if (!this.Controls.Contains(control))
			{
				control.Location = this.mIntervalDisplay.Location;
				control.Height = this.mIntervalDisplay.Height;

				// For example, a 984-pixel-wide display and a 150-pixel palette leave a display
				// 824 wide starting at x = 160.
				display.Width = display.Width - control.Width - 10;
				display.Location = new System.Drawing.Point(control.Width + 10, display.Location.Y);

				this.Controls.Add(control);
			}
		}

		/// <summary>
		/// Undoes InsertControl by widening the display by the same palette width plus 10 and
		/// moving it back to the palette's x. It does nothing if the palette is absent, so calls in
		/// any order leave the width consistent.
		/// </summary>
		private void RemoveControl(SegmentSource control, BaseDisplay display)
		{
			if (this.Controls.Contains(control))
			{
				display.Width = display.Width + control.Width + 10;
				display.Location = new System.Drawing.Point(control.Location.X, display.Location.Y);

				this.Controls.Remove(control);
			}
		}

		/// <summary>
		/// Writes the recorded activity between the start and end times to the chosen .fit file and
		/// passes it to the upload delegate with a type chosen from the training type and the speed
		/// ratio.
		/// </summary>
		internal void OnSaveRideResults(object sender, EventArgs e)
		{
			SaveFileDialog dialog = new System.Windows.Forms.SaveFileDialog();
			dialog.Filter = "Fit files|*.fit";
			dialog.InitialDirectory = Utils.GetLastFitFileLocation();

			// Suggest a file name.
			DateTime time = DateTime.Now;
			// Suggests the date followed by the name of the last opened plan, which is empty if
			// none was opened.
			dialog.FileName = String.Format("{0}-{1:00}-{2:00} - ", time.Year, time.Month, time.Day) + this.mLastFileOpened;

			if (dialog.ShowDialog() == DialogResult.OK)
			{
				this.mFitFile.SaveActivity(dialog.FileName, this.mStartTime, this.mEndTime);

				// To prevent multiple file visits when the program crashes, save the last selected file location.
				Utils.SetLastFitFileLocation(Path.GetDirectoryName(dialog.FileName));

				if (this.mTrainingType == TrainingType.SimulatedGrade)
				{
					OnUploadToStrava?.Invoke(StravaConfiguration.Type.SimulatedGradeActivity, dialog.FileName);
				}
				else
				{
                    // A ratio below 0.01 means speed and distance were scaled to almost nothing,
                    // so the activity goes up as a workout instead of a ride.
                    if (mWorkoutConfiguration.mRatio < 0.01)
                    {
                        OnUploadToStrava?.Invoke(StravaConfiguration.Type.Workout, dialog.FileName);
                    }
                    else
                    {
                        OnUploadToStrava?.Invoke(StravaConfiguration.Type.Ride, dialog.FileName);
                    }
                }
			}
		}

		/// <summary>
		/// The visible display decides both the file filter and which display's plan is written.
		/// </summary>
		internal void OnSaveTraining(object sender, EventArgs e)
		{
			SaveFileDialog dialog = new System.Windows.Forms.SaveFileDialog();

			if (this.mIntervalDisplay.Visible)
			{
				dialog.Filter = "Sycle training files|*.sytrn";
			}
			else
			{
				dialog.Filter = "Sycle training files|*.gssytrn";
			}
			dialog.InitialDirectory = Utils.GetLastTrainingFileLocation();
			if (dialog.ShowDialog() == DialogResult.OK)
			{
				if (this.mIntervalDisplay.Visible)
				{
					this.mIntervalDisplay.SaveToFile(this.mTrainingType, dialog.FileName);
				}
				else
				{
					this.mGradeDisplay.SaveToFile(dialog.FileName);
				}

				// The palettes are removed after saving, which returns the displays to full width.
				RemoveControl(this.mGradeSegmentSource, this.mGradeDisplay);
				RemoveControl(this.mPowerIntervalSegmentSource, this.mIntervalDisplay);
				RemoveControl(this.mHeartRateIntervalSegmentSource, this.mIntervalDisplay);

				// To prevent multiple file visits when the program crashes, save the last selected file location.
				Utils.SetLastTrainingFileLocation(Path.GetDirectoryName(dialog.FileName));

				//
				// Set the name in the title.
				//
				mSetTitle(this.mLastFileOpened = Path.GetFileNameWithoutExtension(dialog.FileName));
			}
		}

		/// <summary>
		/// Offset in percentage points, clamped to [-100, 100]; GetTargetValue adds it to both ends
		/// of every segment, so an offset of 10 turns a 75% segment into 85%.
		/// </summary>
		internal void OnOffsetChanged(object sender, EventArgs e)
		{
			this.mTargetOffset = (int)this.mTrainingControls.mPowerOffset.Value;

			if (this.mTargetOffset < -100)
			{
				this.mTargetOffset = -100;
			}

			if (this.mTargetOffset > 100)
			{
				this.mTargetOffset = 100;
			}
		}



		/// <summary>
		/// Integer percent of FTP; the division is done in float and the result truncated, so 199 W
		/// at an FTP of 200 gives 99.
		/// </summary>
		private UInt16 ConvertPowerToPercentOfFtp(UInt16 power)
		{
			return (UInt16)((power * 100.0F) / this.mUserConfiguration.mFtp);
		}

		/// <summary>
		/// Computes the plan's target power for the current second and sends it only when needed.
		/// On a ramp up it is sent only when it exceeds the current target by more than 1%, for
		/// example 200 → 203 is sent but 200 → 201.5 waits. On a ramp down it is sent when the
		/// target drops by more than 1% or the previous segment was flat. On a flat segment it is
		/// sent on any change.
		/// </summary>
		private double SetTargetPower(IntervalSegment previousInterval, IntervalSegment currentInterval, double currentPower)
		{
			// Update target power.
			double nextPower = this.GetTargetValue(this.mCurrentData.mElapsedTime, this.mUserConfiguration.mFtp);

			// If the user has to ramp up by muscle power power, allow it to go faster.
			if (currentInterval.IsRampUp)
			{
				if ((currentPower * 1.01f) < nextPower)
				{
					this.SetTargetPower(ref currentPower, nextPower);
				}
			}
			// If the user has achieved the new target value, set it.
			else if (currentInterval.IsRampDown)
			{
				if (currentPower > (nextPower * 1.01f))
				{
					this.SetTargetPower(ref currentPower, nextPower);
				}
				// If previous wasn't a ramp, set value for connecting steps.
				else if ((previousInterval != null) &&
						 (!previousInterval.IsRampUp && !previousInterval.IsRampDown))
				{
					this.SetTargetPower(ref currentPower, nextPower);
				}
			}
			// Standard settings.
			else if (currentPower != nextPower)
			{
				this.SetTargetPower(ref currentPower, nextPower);
			}

			return currentPower;
		}


		/// <summary>
		/// Power-interval worker: each pass sets the target power for the current second, advances
		/// elapsed time unless paused, waits one simulated second on mTerminate, then records a FIT
		/// point and saves the temp file every 60 unpaused passes.
		/// </summary>
		private void TargetPowerThread()
		{
			int counter = 0;
			this.OnStarted(this, new EventArgs());

			//
			// Wait 5 seconds for the user to get ready.
			//
			if (!Utils.Simulation)
			{
				this.mIntervalDisplay.ExecuteCountDown(5);
			}

			double currentPower = 0;
			// Null until the first pass, so the first ramp-down step cannot use the
			// flat-predecessor rule.
			IntervalSegment previousInterval = null;

			//
			// Go through all intervals.
			//
			while (this.mCurrentData.mElapsedTime < this.mIntervalDisplay.TotalTime)
			{
				// While paused, elapsed time does not advance, so the same segment and target
				// repeat.
				IntervalSegment currentInterval = this.mIntervalDisplay.GetInterval(this.mCurrentData.mElapsedTime);

				currentPower = this.SetTargetPower(previousInterval, currentInterval, currentPower);

				previousInterval = currentInterval;

				lock (this.mCurrentData)
				{
					if (!this.mPaused)
					{
						// Update time best on the targeted timer. 
						// Not the back ground thread. For simulation.
						this.mCurrentData.mElapsedTime++;

						// Pass a copy to disply.
						this.mIntervalDisplay.UpdateDisplay(new SycleData(this.mCurrentData));
					}
				}

				//
				// Target update with one second, however for simulation 
				// allow faster updates.
				//
				if (this.mTerminate.WaitOne((int)(1000F / this.mSimulationSpeed)))
				{
					// A set mTerminate ends the wait early and stops the loop; OnEnded and
					// mTerminated.Set still run below, which StopThread waits for.
					this.OnStopped(this, new EventArgs());
					break;
				}

				//
				// Store data to file.
				//
				counter++;
				if (!this.mPaused)
				{
					this.mFitFile.AddRecord(DateTime.Now, null, (float)this.mCurrentData.mDistance,
						(float)this.mCurrentData.mSpeed, (byte)this.mCurrentData.mCadence, (byte)this.mCurrentData.mHeartRate,
						(ushort)this.mCurrentData.mPowerWatts, null);

					// The counter is incremented before this test, so the first temp save happens
					// after 60 passes, not at the start.
					if (counter % 60 == 0) // Update every minute.
					{
						this.mFitFile.SaveActivity(this.mTempFile, this.mStartTime, DateTime.Now);
					}
				}
			} // While

			//
			// SThe interval has come to an end and the exercise will stop.
			//
			if (!Utils.Simulation)
			{
				// A zero grade is sent to the trainer when the plan ends or is stopped.
				this.mEquipmentCollection.SendTargetGrade(0.0F);
			}

			this.OnEnded(this, new EventArgs());
			// Must come after OnEnded, because StopThread clears the worker reference once this is
			// set.
			this.mTerminated.Set();
		}

		/// <summary>
		/// Records the new target and sends it to the trainer, except in simulation, where only the
		/// value changes.
		/// </summary>
		private void SetTargetPower(ref double currentPower, double nextPower)
		{
			currentPower = nextPower;

			if (!Utils.Simulation) // Not in simulation?
			{
				this.mEquipmentCollection.SendTargetPower(currentPower);
			}
		}

		/// <summary>
		/// Linear interpolation within the segment that contains time, scaled as a percentage of
		/// the reference. Example: segments of 60 s, then 60 s from 50% to 80%, offset 10, time 90,
		/// reference 200: the first segment is skipped (xOffset 60), slope = 30/60 = 0.5, start =
		/// 60%, value = (0.5 × 30 + 60) × 200 / 100 = 150.
		/// </summary>
		private double GetTargetValue(double time, UInt16 targetValueReference)
		{
			float xOffset = 0.0F;
			foreach (IntervalSegment interval in this.mIntervalDisplay.Intervals)
			{
				// A time equal to a segment's end still belongs to that segment; only later times
				// move on.
				if (time > xOffset + interval.Time)
				{
					xOffset += interval.Time;
				}
				else
				{
					// The offset appears on both ends and cancels, so it shifts the level without
					// changing the slope.
					double slope = (interval.PercentEnd + this.mTargetOffset - (interval.PercentBegin + this.mTargetOffset)) / (interval.Time * 1.0F);
					double yOffset = interval.PercentBegin + this.mTargetOffset;

					return (((slope * (time - xOffset) + yOffset) * targetValueReference) / 100.0F);
				}
			}
			// Returns 0 when time is past the last segment or the plan has no segments.
			return 0;
		}

		/// <summary>
		/// Heart-rate interval worker: it starts the trainer at 60% of FTP, and every resetCounter
		/// seconds adds the PID's power correction to the running target so heart rate follows the
		/// plan's percentage of max heart rate. The rest of the loop mirrors TargetPowerThread.
		/// </summary>
		private void HeartRateIntervalThread()
		{
			double limitNormal = 10;
			double limitLow = limitNormal / 2.0;
			byte resetCounter = 30;
			// Sample time 30 matches the 30-second update period; the correction is clamped to ±10
			// W per update.
			PID pid = new PID(resetCounter, -limitNormal, limitNormal, 0.6, 0, 0.01);

			int counter = 0;
			this.OnStarted(this, new EventArgs());
			//
			// Wait 5 seconds for the user to get ready.
			//
			double targetPower = 0;
			IntervalSegment previousInterval = null;
			IntervalSegment currentInterval = null;

			currentInterval = this.mIntervalDisplay.GetInterval(0);
			targetPower = 0.6 * this.mUserConfiguration.mFtp;
			if (!Utils.Simulation)
			{
				this.mEquipmentCollection.SendTargetPower(targetPower);
				this.mIntervalDisplay.ExecuteCountDown(5);
			}
			else
			{
				// Simulation has no monitor, so a resting value of 70 stands in as the starting
				// rate for the ramp-up adjustment below.
				this.mCurrentData.mHeartRate = 70;
			}

			// A plan that opens with a ramp up starts from the rider's current heart rate, and a
			// closing ramp down returns to it. Updates then run every 15 seconds with ±20 W
			// limits.
			if (this.mIntervalDisplay.GetFirst().IsRampUp)
			{
				this.mIntervalDisplay.GetFirst().PercentBegin = (ushort)(this.mCurrentData.mHeartRate / this.mUserConfiguration.mMaxHeartRate * 100);
				if (this.mIntervalDisplay.GetLast().IsRampDown)
				{
					this.mIntervalDisplay.GetLast().PercentEnd = (ushort)(this.mCurrentData.mHeartRate / this.mUserConfiguration.mMaxHeartRate * 100);
				}
				this.mIntervalDisplay.UpdateSegments();
				resetCounter = 15;
				pid.UpdateLimits(-2*limitNormal, 2*limitNormal);
			}

			// Equal to resetCounter, so the first pass runs the controller immediately.
			byte UpdateCounter = resetCounter;
			double nextHeartRate = 0;

			//
			// Go through all intervals.
			//
			while (this.mCurrentData.mElapsedTime < this.mIntervalDisplay.TotalTime)
			{
				nextHeartRate = this.GetTargetValue(this.mCurrentData.mElapsedTime, this.mUserConfiguration.mMaxHeartRate);
				// The displayed band is ±10 BPM around the target, as a percent of max; with a max
				// of 190 and a target of 150 it spans about 73.7 to 84.2.
				this.mCurrentData.mMinimumHeartRateTarget = (float)(nextHeartRate - 10) / this.mUserConfiguration.mMaxHeartRate * 100.0F;
				this.mCurrentData.mMaximumHeartRateTarget = (float)(nextHeartRate + 10) / this.mUserConfiguration.mMaxHeartRate * 100.0F;

				if (UpdateCounter == resetCounter)
				{
					UpdateCounter = 0;

					// Get next segment to used target power as a starting point.
					// This can only happen every resetCounter seconds.
					currentInterval = this.mIntervalDisplay.GetInterval(this.mCurrentData.mElapsedTime);

					// Update target power and adjust target HR.
					double powerCorrection = pid.Calculate(nextHeartRate, this.mCurrentData.mHeartRate);
					// Corrections accumulate, so targetPower carries the sum of all PID outputs on
					// top of the 60% FTP start.
					targetPower += powerCorrection; // Actual power is on top of the given value.

					if (!Utils.Simulation)
					{
						// The limit widens to ±10 W when heart rate is at least 10 BPM off target
						// and narrows to ±5 W when it is 5 to 10 off. Inside 5 BPM the previous
						// limits stay. Because UpdateLimits acts only on a changed maximum,
						// repeated calls with the same pair do nothing.
						if (this.mCurrentData.mHeartRate <= nextHeartRate - limitNormal)
						{
							pid.UpdateLimits(-limitNormal, limitNormal);
						}
						else if (this.mCurrentData.mHeartRate <= nextHeartRate - limitLow)
						{
							pid.UpdateLimits(-limitLow, limitLow);
						}
						else if (this.mCurrentData.mHeartRate >= nextHeartRate + limitNormal)
						{
							pid.UpdateLimits(-limitNormal, limitNormal);
						}
						else if (this.mCurrentData.mHeartRate >= nextHeartRate + limitLow)
						{
							pid.UpdateLimits(-limitLow, limitLow);
						}

						this.mEquipmentCollection.SendTargetPower(targetPower);
					}


					//
					// Make sure we can adjust the limits.
					//
					if ((previousInterval != null) &&
 						(previousInterval.IsRampUp && currentInterval.IsNotRamp))
					{
						// After a ramp up reaches a flat segment, updates slow to every 30
						// seconds; a flat segment followed by a ramp down speeds them to every 15.
						resetCounter = 30;
					}

					if ((previousInterval != null) &&
						(previousInterval.IsNotRamp && currentInterval.IsRampDown))
					{
						resetCounter = 15;
					}

					// Only changes at update time, so the ramp transitions above compare segments
					// one update period apart.
					previousInterval = currentInterval;
				}


				lock (this.mCurrentData)
				{
					if (!this.mPaused)
					{
						// Update time best on the targeted timer. 
						// Not the back ground thread. For simulation.
						this.mCurrentData.mElapsedTime++;

						// Pass a copy to disply.
						this.mIntervalDisplay.UpdateDisplay(new SycleData(this.mCurrentData));
					}
				}

				//
				// Target update with one second, however for simulation 
				// allow faster updates.
				//
				if (this.mTerminate.WaitOne((int)(1000F / this.mSimulationSpeed)))
				{
					this.OnStopped(this, new EventArgs());
					break;
				}

				//
				// Store data to file.
				//
				UpdateCounter++;
				counter++;
				if (!this.mPaused)
				{
					this.mFitFile.AddRecord(DateTime.Now, null,
						(float)this.mCurrentData.mDistance, (float)this.mCurrentData.mSpeed,
						(byte)this.mCurrentData.mCadence, (byte)this.mCurrentData.mHeartRate,
						(ushort)this.mCurrentData.mPowerWatts, null);

					if (counter % 60 == 0) // Update every minute.
					{
						this.mFitFile.SaveActivity(this.mTempFile, this.mStartTime, DateTime.Now);
					}
				}
			} // While

			//
			// SThe interval has come to an end and the exercise will stop.
			//
			if (!Utils.Simulation)
			{
				this.mEquipmentCollection.SendTargetGrade(0.0F);
			}

			this.OnEnded(this, new EventArgs());
			this.mTerminated.Set();
		}


		/// <summary>
		/// Grade-simulation worker: for each grade segment it sends the grade, then loops once per
		/// simulated second until the ridden distance passes the cumulative end of that segment.
		/// Each pass accumulates elevation from grade times distance gained and records a FIT point
		/// with a generated position.
		/// </summary>
		private void GradeThread()
		{
			int counter = 0;

			// Restarts the spiral of generated positions at its first leg length for each ride.
			this.mCurrentThreshold = mInitialThreshold;

			this.OnStarted(this, new EventArgs());

			//
			// Wait 5 seconds for the user to get ready.
			//
			if (!Utils.Simulation)
			{
				this.mEquipmentCollection.SendTargetGrade(0.0F);
				this.mGradeDisplay.ExecuteCountDown(5);
			}

			// The lock covers the reset so that the sensor callbacks, which write mCurrentData
			// under the same lock, don't interleave with it. The distance the trainer reported
			// before the reset goes with it, or the first segments would count as ridden.
			lock (this.mCurrentData)
			{
				// 
				// Reset the current state.
				// 
				this.mEquipmentCollection.ResetCurrentData();
				this.mCurrentData.mDistance = 0;
			}

			//
			// Get a seed from time.
			//
			Random random = new Random(DateTime.Now.Millisecond);

			// Total of simulated distance steps; it is accumulated but only the per-step value is
			// used below.
			double totalTimeProcessed = 0;

			SycleData previousData;
			lock (this.mCurrentData)
			{
				// A copy that is updated from the shared data each pass, so the display and the
				// FIT record read a snapshot and not the live object.
				previousData = new SycleData(this.mCurrentData);
			}

			double totalDistanceProcessed = 0;

			PositionInformation previousPosition = new PositionInformation();
			// The generated track starts at latitude and longitude 0.
			previousPosition.mDataPoint = new ProgressDataPoint(DateTime.Now, 0, 0, 0, 0, 0, 0, 0, 0);

			//
			// Go through all intervals.
			//
			foreach (GradeSegment gradeSegment in this.mGradeDisplay.GradeSegments)
			{
				this.mGradeDisplay.SetCurrentGradeSegment(gradeSegment);

				// Cumulative end distance of this segment; the inner loop runs while the ridden
				// distance is at or below it.
				totalDistanceProcessed += gradeSegment.Distance;

				if (!Utils.Simulation)
				{
					this.mEquipmentCollection.SendTargetGrade(gradeSegment.Grade);
				}


				do
				{
					double currentTimeOffset = 0;
					if (!mPaused && Utils.Simulation)
					{
						// Random.Next excludes its upper bound, so each simulated step is 5 or 6.
						currentTimeOffset = random.Next(5, 7); // Between 7 and 5 km/h
						totalTimeProcessed += currentTimeOffset;
					}

					lock (this.mCurrentData)
					{
						double distanceBeforeUpdate = previousData.mDistance;
						// Update the current data.
						previousData.Update(this.mCurrentData);

						//
						// Only update the distance for training.
						// Normal rides will use the distance reported by the trainer.
						//
						if (!Utils.Simulation)
						{
							// On a real ride the step is the distance the trainer reported since
							// the last pass.
							currentTimeOffset = previousData.mDistance - distanceBeforeUpdate;
						}

						//
						// Update Elevation.
						//
						if (gradeSegment.Grade > 0)
						{
							// Grade is in percent: a 5% grade over a 6 m step adds 0.3 m. Gain
							// counts only climbing steps, while elevation also falls on descents.
							this.mCurrentData.mElevationGain += ((gradeSegment.Grade / 100) * currentTimeOffset);
						}
						this.mCurrentData.mElevation += ((gradeSegment.Grade / 100) * currentTimeOffset);

						// Always update time.
						this.mCurrentData.mElapsedTime++;
					}

					//
					// Update display
					//
					if (!this.mPaused)
					{
						// Display, position and FIT record are all skipped while paused, but
						// elapsed time above still advances.
						this.mGradeDisplay.UpdateDisplay(previousData);

						// The step moves the generated position; the cumulative distance decides
						// when the spiral turns.
						PositionInformation currentPosition = this.GetNextDataPoint(previousPosition, (float)currentTimeOffset, previousData.mDistance);

						currentPosition.mDataPoint.Altitude = (float)this.mCurrentData.mElevation;
						previousPosition = currentPosition;

						this.mFitFile.AddRecord(DateTime.Now, new PositionHelper.Position(currentPosition.mDataPoint.Latitude, currentPosition.mDataPoint.Longitude),
							(float)previousData.mDistance, (float)previousData.mSpeed, (byte)previousData.mCadence, (byte)previousData.mHeartRate,
							(ushort)previousData.mPowerWatts, (float)this.mCurrentData.mElevation);

						//
						// record the current position.
						//
						if ((counter % 60) == 0) // Update every minute.
						{
							this.mFitFile.SaveActivity(this.mTempFile, this.mStartTime, DateTime.Now);
						}
					}

					//
					// Target update with one second, however for simulation 
					// allow faster updates.
					//
					if (this.mTerminate.WaitOne((int)(1000F / this.mSimulationSpeed)))
					{
						this.OnStopped(this, new EventArgs());
						// This leaves only the inner loop; the check below sees the still-set
						// manual-reset event and leaves the segment loop too.
						break;
					}

					// Increment time.
					counter++;

				} while (previousData.mDistance <= totalDistanceProcessed);

				//
				// Get out of this loop when asked to exit.
				//
				if (this.mTerminate.WaitOne(0))
				{
					break;
				}
			}

			//
			// SThe interval has come to an end and the exercise will stop.
			//
			if (!Utils.Simulation)
			{
				this.mEquipmentCollection.SendTargetGrade(0.0F);
			}

			this.OnEnded(this, new EventArgs());
			this.mTerminated.Set();
		}

		/// <summary>
		/// Generates a synthetic track that spirals outward: east, north, west, south in turn. Each
		/// leg ends once the cumulative distance exceeds the threshold, and the threshold then
		/// grows by 1.2. From 100 the legs end at 100, 120, 144, 172.8 and so on, so they last 100,
		/// 20, 24 and 28.8 m.
		/// </summary>
		private PositionInformation GetNextDataPoint(PositionInformation previousPosition, float distance, double totalDistance)
		{
			PositionInformation currentPosition = new PositionInformation();

			int latitude = previousPosition.mDataPoint.Latitude;
			int longitude = previousPosition.mDataPoint.Longitude;

			switch (this.mState)
			{
				case State.PosLon:
					// Each metre of step moves the integer coordinate by 107; the fraction is
					// dropped on each step.
					longitude += (int)(LongPerMeter * distance);
					if (totalDistance > this.mCurrentThreshold)
					{
						this.mState = State.PosLat;
						this.mCurrentThreshold *= 1.2;
					}
					break;
				case State.PosLat:
					latitude += (int)(LatPerMeter * distance);
					if (totalDistance > this.mCurrentThreshold)
					{
						this.mState = State.NegLon;
						this.mCurrentThreshold *= 1.2;
					}
					break;
				case State.NegLon:
					longitude -= (int)(LongPerMeter * distance);
					if (totalDistance > this.mCurrentThreshold)
					{
						this.mState = State.NegLat;
						this.mCurrentThreshold *= 1.2;
					}
					break;
				case State.NegLat:
					latitude -= (int)(LatPerMeter * distance);
					if (totalDistance > this.mCurrentThreshold)
					{
						this.mState = State.PosLon;
						this.mCurrentThreshold *= 1.2;
					}
					break;
			}

			// The true data of the ride.
			currentPosition.mDataPoint = new ProgressDataPoint(DateTime.Now, latitude, longitude, 0, 0, 0, 0, 0, 0);

			return currentPosition;
		}


		/// <summary>
		/// Maximum-heart-rate test: it follows the plan's power targets like TargetPowerThread and
		/// records the highest heart rate seen. The test ends early once the last five recorded
		/// power samples are all below 10 W, then asks whether to store the new maximum and a
		/// derived LTHR.
		/// </summary>
		private void MeasureHeartRateThread()
		{
			int counter = 0;
			this.OnStarted(this, new EventArgs());
			//
			// Wait 5 seconds for the user to get ready.
			//
			if (!Utils.Simulation)
			{
				this.mIntervalDisplay.ExecuteCountDown(5);
			}

			double currentPower = 0;
			IntervalSegment previousInterval = null;

			// Seeded with 100 so the rider is not judged stopped before five real samples exist.
			double[] powerMonitor = new double[5] { 100.0, 100.0, 100.0, 100.0, 100.0 };
			float max = 0;
			//
			// Go through all intervals.
			//
			while (this.mCurrentData.mElapsedTime < this.mIntervalDisplay.TotalTime)
			{
				IntervalSegment currentInterval = this.mIntervalDisplay.GetInterval(this.mCurrentData.mElapsedTime);

				currentPower = this.SetTargetPower(previousInterval, currentInterval, currentPower);

				previousInterval = currentInterval;

				lock (this.mCurrentData)
				{
					if (!this.mPaused)
					{
						// Update time best on the targeted timer. 
						// Not the back ground thread. For simulation.
						this.mCurrentData.mElapsedTime++;

						// Pass a copy to disply.
						this.mIntervalDisplay.UpdateDisplay(new SycleData(this.mCurrentData));
					}
				}

				//
				// Target update with one second, however for simulation 
				// allow faster updates.
				//
				if (this.mTerminate.WaitOne((int)(1000F / this.mSimulationSpeed)))
				{
					this.OnStopped(this, new EventArgs());
					break;
				}

				//
				// Store data to file.
				//
				counter++;
				if (!this.mPaused)
				{
					this.mFitFile.AddRecord(DateTime.Now, null, (float)this.mCurrentData.mDistance,
						(float)this.mCurrentData.mSpeed, (byte)this.mCurrentData.mCadence, (byte)this.mCurrentData.mHeartRate,
						(ushort)this.mCurrentData.mPowerWatts, null);

					max = max > this.mCurrentData.mHeartRate ? max : this.mCurrentData.mHeartRate;
					// Ring buffer indexed by counter modulo 5; the loop below takes the maximum of
					// the five slots.
					powerMonitor[counter % powerMonitor.Length] = this.mCurrentData.mPowerWatts;
					double currentMax = 0;
					for (int index = 0; index < powerMonitor.Length ; index++)
					{
						currentMax = currentMax > powerMonitor[index] ? currentMax : powerMonitor[index];
					}
					if (currentMax < 10.0) // current power 0...
					{
						// Leaves the loop without calling OnStopped, but still runs OnEnded and
						// the profile prompt below.
						break; // End aggresively.

               }

                    if (counter % 60 == 0) // Update every minute.
					{
						this.mFitFile.SaveActivity(this.mTempFile, this.mStartTime, DateTime.Now);
					}
				}
			} // While

			//
			// SThe interval has come to an end and the exercise will stop.
			//
			if (!Utils.Simulation)
			{
				this.mEquipmentCollection.SendTargetGrade(0.0F);
			}

			this.OnEnded(this, new EventArgs());
			this.mTerminated.Set();

			// Rounds to the nearest whole BPM, for example 187.6 becomes 188.
			byte maxBPM = (byte)(max + 0.5);

			// Redifine buttons.
			MessageBoxManager.Yes = "Both";
			MessageBoxManager.No = "Only Max HR";
			MessageBoxManager.Cancel = "Neither";
			MessageBoxManager.Register();


			DialogResult result = MessageBox.Show(String.Format("Maximum heart rate has been measured at {0} BPM.\n", maxBPM) +
												  "LTHR will be taken as 85% of max HR. A general (but not very good)\nrule of thumb is 85% to 92% of max HR. Update?",
												  "Sycle", MessageBoxButtons.YesNoCancel);

			MessageBoxManager.Unregister();

			//
			// Update user profile (LTHR).
			//
			UserConfiguration config = UserConfiguration.GetConfiguration();

			//
			// Yes: Update maximum HR and LTHR.
			// No: Set maximum HR, but leave LTHR as is.
			// Cancel: Leave configuration as is.
			//
			switch (result)
			{
				case DialogResult.Yes:
					config.mMaxHeartRate = maxBPM;
					// 85% of max, rounded: 188 × 0.85 + 0.5 = 160.3, stored as 160.
					config.mLTHR = (byte)(maxBPM * 0.85 + 0.5);
					config.Save();
					break;
				// Cancel, or any other result, leaves the profile untouched.
				case DialogResult.No:
					config.mMaxHeartRate = maxBPM;
					config.Save();
					break;
			}
		}

		/// <summary>
		/// Divides the one-second wait in every worker: a speed of 4 waits 250 ms per pass.
		/// </summary>
		internal void SetSimulationSpeed(int speed)
		{
			this.mSimulationSpeed = speed;
		}

		internal TrainingControls GetTrainingControls()
		{
			return this.mTrainingControls;
		}

		/// <summary>
		/// Event that signals when the training starts.
		/// </summary>
		public event EventHandler<EventArgs> Started;

		/// <summary>
		/// Event that signals when the training ends.
		/// </summary>
		public event EventHandler<EventArgs> Ended;

		//
		// Communication delegates
		//
		Form1.SetTitleDelegate mSetTitle;
		/// <summary>
		/// May be null; every call site uses the null-conditional invoke.
		/// </summary>
		private UploadToStrava OnUploadToStrava;

		private TrainingControls mTrainingControls;

		private TrainingType mTrainingType;

		//
		// Variables to store time and distance on.
		//
		private DateTime mStartTime;
		private DateTime mEndTime;
		internal string mLastFileOpened = String.Empty;

		/// <summary>
		/// Percentage-point shift added to both ends of each segment by GetTargetValue;
		/// OnOffsetChanged keeps it within [-100, 100].
		/// </summary>
		private int mTargetOffset;

		//
		// Fix Strava crash.
		//
		private State mState;
		/// <summary>
		/// Coordinate units added per metre of step on the generated track.
		/// </summary>
		private const double LatPerMeter = 107;
		private const double LongPerMeter = 107;

		/// <summary>
		/// Distance at which the first leg of the spiral turns; each later turn multiplies the
		/// threshold by 1.2.
		/// </summary>
		private const int mInitialThreshold = 100;

		private double mCurrentThreshold = mInitialThreshold;

		//
		// Simulation settings
		//
		private float mSimulationSpeed = 1.0F;

		private UserConfiguration mUserConfiguration;
		private EquipmentCollection mEquipmentCollection;
		private WorkoutConfiguration mWorkoutConfiguration = WorkoutConfiguration.GetConfiguration();

		/// <summary>
		/// Written by the UI thread and read by the worker on each pass.
		/// </summary>
		private bool mPaused;
		private Thread mDataMonitorThread;
		/// <summary>
		/// Set by StopThread to cut the worker's wait short; being manual-reset, it stays set until
		/// OnStart creates a new one.
		/// </summary>
		private ManualResetEvent mTerminate;
		/// <summary>
		/// Set by a worker as its last step, releasing StopThread.
		/// </summary>
		private ManualResetEvent mTerminated;

		// Data betweeen threads.
		private SycleData mCurrentData;

		// Fit file recording.
		private FitFileData mFitFile;
		/// <summary>
		/// Path of the periodically saved temp activity; Dispose deletes it if it still exists.
		/// </summary>
		private string mTempFile;

		/// <summary>
		/// Spiral legs in turning order; GetNextDataPoint advances them cyclically.
		/// </summary>
		private enum State
		{
			PosLon = 0,
			PosLat = 1,
			NegLon = 2,
			NegLat = 3
		};


		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		private SegmentSource mPowerIntervalSegmentSource;
		private SegmentSource mHeartRateIntervalSegmentSource;
		private SegmentSource mGradeSegmentSource;
		private IntervalDisplay mIntervalDisplay;
		private GradeDisplay mGradeDisplay;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}

			// Manual dispose.
			mIntervalDisplay.Dispose();
			mGradeDisplay.Dispose();

			if (mPowerIntervalSegmentSource != null)
			{
				mPowerIntervalSegmentSource.Dispose();
			}
			if (mHeartRateIntervalSegmentSource != null)
			{
				mHeartRateIntervalSegmentSource.Dispose();
			}

			// Delete temp files.
			try
			{
				// A failure to delete the temp file is ignored so disposal still reaches
				// base.Dispose.
				if (File.Exists(this.mTempFile))
				{
					File.Delete(this.mTempFile);
				}

			}
			catch (Exception)
			{
			}


			base.Dispose(disposing);
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.mIntervalDisplay = new Sycle.IntervalDisplay();
			this.mGradeDisplay = new Sycle.GradeDisplay();
			this.SuspendLayout();
			// 
			// mIntervalDisplay
			// 
			this.mIntervalDisplay.AllowDrop = true;
			this.mIntervalDisplay.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
			this.mIntervalDisplay.BackColor = System.Drawing.Color.LightGray;
			this.mIntervalDisplay.Editing = true;
			this.mIntervalDisplay.Location = new System.Drawing.Point(0, 0);
			this.mIntervalDisplay.Name = "mIntervalDisplay";
			this.mIntervalDisplay.Size = new System.Drawing.Size(984, 569);
			this.mIntervalDisplay.TabIndex = 0;
			// 
			// mGradeDisplay
			// 
			this.mGradeDisplay.AllowDrop = true;
			this.mGradeDisplay.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
			this.mGradeDisplay.BackColor = System.Drawing.Color.LightGray;
			this.mGradeDisplay.Editing = true;
			this.mGradeDisplay.Location = new System.Drawing.Point(0, 0);
			this.mGradeDisplay.Name = "mGradeDisplay";
			this.mGradeDisplay.Size = new System.Drawing.Size(984, 569);
			this.mGradeDisplay.TabIndex = 0;
			// 
			// Training
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.mIntervalDisplay);
			this.Controls.Add(this.mGradeDisplay);
			this.Name = "Training";
			this.Size = new System.Drawing.Size(984, 569);
			this.ResumeLayout(false);

		}
		#endregion
	}
}
