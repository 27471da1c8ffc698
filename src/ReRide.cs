/*
 * Replays a recorded FIT route on a trainer and records the new ride. Opening a file builds a
 * Route whose reference points, ride points and grade segments feed the map, the grade chart and
 * the stats panel. Start launches a background thread that walks the grade segments and sends each
 * grade to the equipment. On every tick it reads the trainer state, which the equipment handlers
 * write into mCurrentData under a lock, moves the map position along the ride points, appends a
 * FIT record and saves a temp file every 60 records. Stop signals mStop; route and segment edits
 * come back through events that rebuild distances and the chart.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

using GMap.NET;

using Ixtezo.Components.SycleLib;


namespace Ixtezo.Sycle {
    /// <summary>
    /// A docked control whose top split panel holds the map with a stats or segment list beside it,
    /// and whose scrollable bottom panel holds the grade chart.
    /// </summary>
    internal class ReRide : UserControl {
        /// <summary>
        /// Called after a save with the saved path; both call sites use a null-conditional invoke,
        /// so passing null simply turns uploads off.
        /// </summary>
        internal delegate void UploadToStrava(StravaConfiguration.Type type, string fileName);
        private UploadToStrava OnUploadToStrava;

        /// <summary>
        /// Pause state is written by OnPause on the UI thread and read by the ride thread without a
        /// lock.
        /// </summary>
        private bool mPaused;
        /// <summary>
        /// Sum of the trainer distance covered during every finished pause; the ride loop subtracts
        /// it from each reading.
        /// </summary>
        private double mTotalPauseDistance;
        private double mPauseDistanceStart;

        internal Route mRoute;
        /// <summary>
        /// Map zoom at which the whole route fits; it stays zero until a route is shown, and while
        /// it is zero the grade chart simply fills its panel.
        /// </summary>
        private int mZoom100;
        private Form1.SetTitleDelegate mSetTitle;
        private ReRideControls mReRideControls;
        internal MapControl mMapControl;
        private ReRideGrade mReRideGrade;
        /// <summary>
        /// Start and end times of the last ride, set on the UI thread and passed to SaveActivity.
        /// </summary>
        private DateTime mStartTime;
        private DateTime mEndTime;
        internal Thread mThread;
        /// <summary>
        /// Signalled by the Stop button; a new event is made for each ride.
        /// </summary>
        private System.Threading.ManualResetEvent mStop;
        /// <summary>
        /// Created anew in OnStarted, so each ride records into an empty activity.
        /// </summary>
        private FitFileData mFitFile;
        /// <summary>
        /// Shared between the equipment handlers and the ride thread; every writer locks on this
        /// object itself.
        /// </summary>
        private SycleData mCurrentData;
        private UserConfiguration mUserConfiguration;

        private EquipmentCollection mEquipmentCollection;
        /// <summary>
        /// Length of the current (possibly trimmed) route; mTotalRiddenDistance is the distance
        /// along the ride points that the map position follows.
        /// </summary>
        internal double mTotalDistance;
        internal double mTotalRiddenDistance;
        private SegmentTracker mSegmentTracker;
        private SegmentStatus mSegmentStatus;
        private ReRideStats mReRideStats;
        /// <summary>
        /// Periodic crash-recovery copy of the ride in progress, kept next to the executable.
        /// </summary>
        private string mTempFile;

        private IContainer components;
        private SplitContainer splitContainer1;
        private SplitContainer splitContainer2;

        internal string mLastFileOpened = string.Empty;
        /// <summary>
        /// Divides the one-second tick of the ride loop.
        /// </summary>
        private float mSimulationSpeed = 1f;
        internal GradeSegmentList mGradeSegments = new GradeSegmentList();
        /// <summary>
        /// The reference points are the whole recording and the ride points are the part being
        /// ridden; both start empty until a file is opened.
        /// </summary>
        internal ProgressDataPoints mReferenceDataPoints = new ProgressDataPoints(null);
        internal ProgressDataPoints mRideDataPoints = new ProgressDataPoints(null);

        /// <summary>
        /// The controls object must exist before ConfigureMap sets its zoom slider, and
        /// InitializeComponent must run before the split panels receive the chart, map and stats.
        /// </summary>
        internal ReRide(Form1.SetTitleDelegate titleDelegate, EquipmentCollection equipmentCollection, UploadToStrava uploadToStrava) {
            mSetTitle = titleDelegate;
            mReRideControls = new ReRideControls(this) {
                Location = new Point(0, 0),
                Dock = DockStyle.Fill
            };
            Location = new Point(0, 0);
            Dock = DockStyle.Fill;
            mCurrentData = new SycleData();
            mUserConfiguration = UserConfiguration.GetConfiguration();
            mEquipmentCollection = equipmentCollection;
            OnUploadToStrava = uploadToStrava;

            mMapControl = new MapControl(this) {
                Location = new Point(0, 0)
            };
            mReRideGrade = new ReRideGrade(this);
            mReRideGrade.RouteChanged += OnRouteChanged;
            mMapControl.RouteChanged += OnRouteChanged;
            mMapControl.SegmentChanged += OnSegmentChanged;
            mMapControl.MapZoomChanged += OnMapZoomChanged;
            mMapControl.RouteClick += OnRouteClick;
            mSegmentStatus = new SegmentStatus();
            mReRideStats = new ReRideStats();
            mReRideGrade.Location = new Point();
            InitializeComponent();
            splitContainer1.Panel2.Controls.Add(mReRideGrade);
            splitContainer1.Panel2.SizeChanged += Panel2_SizeChanged;

            DoubleBuffered = true;
            splitContainer2.Panel1.Controls.Add(mMapControl);
            splitContainer2.Panel2.Controls.Add(mReRideStats);
            ConfigureMap();
            mSegmentTracker = new SegmentTracker();
            // Builds the path with a backslash after the directory of the entry assembly.
            mTempFile = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location) + @"\SycleReRideTemp.fit";
        }

        /// <summary>
        /// A resized chart panel needs a new chart width for the current zoom.
        /// </summary>
        private void Panel2_SizeChanged(object sender, EventArgs e) {
            ConfigureReRideGradeZoom();
        }

        /// <summary>
        /// Offers to keep a temp file that is still present, which happens when a ride ended
        /// without Save or Dispose deleting it. Choosing No deletes the file, while cancelling the
        /// save dialog leaves it in place.
        /// </summary>
        internal void SaveRecoveredFile() {
            if (File.Exists(mTempFile)) {
                if (MessageBox.Show("Bummer. Sycle crashed while riding. Save ride?", "Sycle ride recovery.", MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk) == DialogResult.Yes) {
                    FitFileDataReader.ProcessFile(mTempFile);
                    SaveFileDialog saveFileDialog = new SaveFileDialog {
                        Filter = "Fit files|*.fit"
                    };
                    DateTime now = DateTime.Now;
                    // The default name is the year with zero-padded month and day, followed by " -
                    // Recovered".
                    saveFileDialog.FileName = string.Format("{0}-{1:00}-{2:00} - Recovered", now.Year, now.Month, now.Day);
                    if (saveFileDialog.ShowDialog() == DialogResult.OK) {
                        // File.Move throws when the target exists, so a file the user chose to
                        // overwrite is removed first.
                        if (File.Exists(saveFileDialog.FileName)) {
                            File.Delete(saveFileDialog.FileName);
                        }
                        File.Move(mTempFile, saveFileDialog.FileName);
                        OnUploadToStrava?.Invoke(StravaConfiguration.Type.ReRideActivity, saveFileDialog.FileName);
                    }
                } else {
                    File.Delete(mTempFile);
                }
            }
        }

        /// <summary>
        /// The control may have been resized while hidden, so showing it reruns the size handling.
        /// </summary>
        protected override void OnVisibleChanged(EventArgs e) {
            base.OnVisibleChanged(e);
            if (Visible) {
                OnSizeChanged(e);
            }
        }

        /// <summary>
        /// Resizes the chart to the panel first, then rebuilds the chart data and repaints.
        /// </summary>
        protected override void OnSizeChanged(EventArgs e) {
            base.OnSizeChanged(e);
            ConfigureReRideGradeZoom();
            mReRideGrade.CreateGradeChartData();
            Refresh();
        }

        /// <summary>
        /// Widens the chart in proportion to how far the slider is above the fit-route zoom and to
        /// the number of ride points. For example, with mZoom100 12, a slider value of 14 and 1000
        /// ride points, zoom is 2, the factor is 0.0007*1000 - 0.0769 = 0.6231, the width becomes
        /// 2*0.6231 + 1 = 2.2462 and an 800-pixel panel yields a 1796-pixel chart. The panel's
        /// AutoScroll then scrolls it.
        /// </summary>
        private void ConfigureReRideGradeZoom() {
            int zoom = (int)(mReRideControls.mZoomLevel.Value - mZoom100);
            if (mZoom100 == 0 || zoom <= 0) {
                mReRideGrade.Dock = DockStyle.Fill;
                mReRideGrade.Width = splitContainer1.Panel2.Width;
                mReRideGrade.Height = splitContainer1.Panel2.Height;
            } else {
                mReRideGrade.Dock = DockStyle.None;
                double width = zoom;
                width *= 0.0007 * mRideDataPoints.Count - 0.0769;
                width++;
                mReRideGrade.Width = (int)(splitContainer1.Panel2.Width * width);
                // Leaves room for the horizontal scroll bar that a widened chart brings up.
                mReRideGrade.Height = splitContainer1.Panel2.Height - SystemInformation.HorizontalScrollBarHeight;
                mReRideGrade.Refresh(); //Needed to prevent remenants from zoom level 0 and 1 from showing up
            }
        }

        internal void OnConnected(bool connected) {
            if (connected) {
                // The same method name is passed three times, and overload resolution picks the
                // trainer, cadence and heart-rate versions.
                mEquipmentCollection.AddEventHandlers(OnCurrentStateUpdate, OnCurrentStateUpdate, OnCurrentStateUpdate);
            } else {
                mEquipmentCollection.RemoveEventHandlers(OnCurrentStateUpdate, OnCurrentStateUpdate, OnCurrentStateUpdate);
                // Losing the connection disables Start.
                SetSensorStatus(false);
            }
        }

        private void ConfigureMap() {
            // The slider range 0 to 17, starting at 10, also sets the map's own zoom limits.
            mReRideControls.mZoomLevel.Minimum = 0;
            mReRideControls.mZoomLevel.Maximum = 17;
            mReRideControls.mZoomLevel.Value = 10;
            mMapControl.ConfigureMap((int)mReRideControls.mZoomLevel.Minimum, (int)mReRideControls.mZoomLevel.Maximum, (int)mReRideControls.mZoomLevel.Value);
            mMapControl.SetMapStyle(GMap.NET.MapProviders.GMapProviders.GoogleTerrainMap);
        }

        /// <summary>
        /// Slider to map; OnMapZoomChanged carries zoom changes the other way. Both resize the
        /// chart.
        /// </summary>
        internal void OnZoomLevel(object sender, EventArgs e) {
            mMapControl.Zoom = (double)mReRideControls.mZoomLevel.Value;
            ConfigureReRideGradeZoom();
        }

        private void OnMapZoomChanged(object sender, EventArgs e) {
            mReRideControls.mZoomLevel.Value = (decimal)mMapControl.Zoom;
            ConfigureReRideGradeZoom();
        }
        /// <summary>
        /// Looks up the clicked route by name among the active segments, taking the first match,
        /// and fills the segment list with that segment's rides.
        /// </summary>
        private void OnRouteClick(object sender, MapControl.RouteClickEventArgs e) {
            // A click on a route that is no active segment (the ride's fragment) lists nothing.
            SegmentTracker.Segment sel = null;
            foreach (SegmentTracker.Segment segment in mSegmentTracker.mActiveSegments) {
                if (segment.mName == e.mName) {
                    sel = segment;
                    break;
                }
            }
            if (sel == null) {
                return;
            }
            List<ListViewItem> list = mSegmentTracker.GetListOfRides(sel);
            mSegmentStatus.Items.Clear();
            foreach (ListViewItem item in list) {
                mSegmentStatus.Items.Add(item);
            }
        }

        /// <summary>
        /// The button caption picks the action: "Start" begins a ride, and any other caption stops
        /// the running one.
        /// </summary>
        internal void OnStart(object sender, EventArgs e) {
            if (mReRideControls.mStartBtn.Text == "Start") {
                // Equal counts mean the ride is untrimmed, so the whole reference route is drawn
                // as the fragment being ridden.
                if (mRideDataPoints.Count == mReferenceDataPoints.Count) {
                    List<PointLatLng> list = new List<PointLatLng>();
                    foreach (ProgressDataPoint dataPoint in mReferenceDataPoints) {
                        list.Add(new PointLatLng(PositionHelper.FromSemiCircleToDegrees(dataPoint.Latitude), PositionHelper.FromSemiCircleToDegrees(dataPoint.Longitude)));
                    }
                    mMapControl.AddRouteFragment(list);
                }
                mCurrentData.Clear();
                // Seeds the simulated elevation from the first ride point, so at least one ride
                // point must be loaded.
                mCurrentData.mElevation = mRideDataPoints[0].Altitude;
                mTotalPauseDistance = 0;
                // A ride stopped while paused leaves the flag set; a new ride starts unpaused.
                mPaused = false;
                // A fresh unsignalled event, so a Set from the previous ride does not stop this
                // one at once.
                mStop = new ManualResetEvent(false);
                mThread = new Thread(ReRideThread);
                mMapControl.Live = true;
                mMapControl.Reset();
                // Sets the slider and the map together to zoom 15 for riding.
                mMapControl.Zoom = (double)(mReRideControls.mZoomLevel.Value = 15);
                mThread.Start();
            } else {
                // The ride thread notices within one tick and exits both of its loops.
                mStop.Set();
            }
        }

        /// <summary>
        /// Started and Ended are raised on the UI thread through OnStarted and OnEnded; Resumed is
        /// raised from OnPause, and pausing raises nothing.
        /// </summary>
        public event EventHandler<EventArgs> Started;
        public event EventHandler<EventArgs> Resumed;
        public event EventHandler<EventArgs> Ended;

        /// <summary>
        /// The pause button caption decides the new state. While paused, the trainer keeps
        /// reporting distance, so the distance covered between pause and resume is added up and
        /// later subtracted in the ride loop.
        /// </summary>
        internal void OnPause(object sender, EventArgs e) {
            // The caption is read before it flips, so "Pause" means the ride was running and is
            // now pausing.
            mPaused = mReRideControls.mPauseBtn.Text == "Pause";
            if (mPaused) {
                mReRideControls.mPauseBtn.Text = "Resume";
            } else {
                mReRideControls.mPauseBtn.Text = "Pause";
            }
            if (mPaused) {
                mPauseDistanceStart = mCurrentData.mDistance;
            } else {
                // For example, pausing at a trainer distance of 1200 and resuming at 1350 adds
                // 150.
                mTotalPauseDistance += mCurrentData.mDistance - mPauseDistanceStart;
            }
            if (!mPaused) {
                Resumed?.Invoke(this, new EventArgs());
            }
        }

        /// <summary>
        /// Loads a route and resets everything that depends on it; nothing changes if the dialog is
        /// cancelled.
        /// </summary>
        internal void OnOpen(object sender, EventArgs e) {
            OpenFileDialog openFileDialog = new OpenFileDialog {
                InitialDirectory = Utils.GetLastFitFileLocation(),
                Filter = "Fit files|*.fit"
            };
            if (openFileDialog.ShowDialog() == DialogResult.OK) {
                mLastFileOpened = Path.GetFileName(openFileDialog.FileName);
                Cursor = Cursors.WaitCursor;
                mRoute = new Route(openFileDialog.FileName);
                mReferenceDataPoints = mRoute.mReferenceDataPoints;
                mRideDataPoints = mRoute.mRideDataPoints;
                mGradeSegments = mRoute.mGradeSegments;
                ProcessDataPoints();
                Cursor = Cursors.Default;
                // The segment tracker matches known segments against the full reference recording,
                // and the Segments button is enabled only if any matched.
                mSegmentTracker.SetCurrentRide(mReferenceDataPoints);
                mReRideControls.mSegmentsBtn.Enabled = mSegmentTracker.mActiveSegments.Count > 0;
                Utils.SetLastFitFileLocation(Path.GetDirectoryName(openFileDialog.FileName));
                mSetTitle(mLastFileOpened);
                mReRideStats.UpdateStaticStats(mRoute.RideStats);
                mReRideGrade.Reset();
            }
        }

        internal void OnSave(object sender, EventArgs e) {
            Save(true);
        }

        internal void OnSaveNoStrava(object sender, EventArgs e) {
            Save(false);
        }

        /// <summary>
        /// Writes the last ride under a default name of the date plus the opened file's name. Once
        /// saved, the temp file is deleted so that recovery is not offered on the next start.
        /// </summary>
        private void Save(bool useStrava) {
            SaveFileDialog saveFileDialog = new SaveFileDialog {
                InitialDirectory = Utils.GetLastFitFileLocation(),
                Filter = "Fit files|*.fit"
            };
            DateTime now = DateTime.Now;
            saveFileDialog.FileName = $"{now.Year}-{now.Month:00}-{now.Day:00} - " + mLastFileOpened;
            if (saveFileDialog.ShowDialog() == DialogResult.OK) {
                mFitFile.SaveActivity(saveFileDialog.FileName, mStartTime, mEndTime);
                if (File.Exists(mTempFile)) {
                    File.Delete(mTempFile);
                }
                Utils.SetLastFitFileLocation(Path.GetDirectoryName(saveFileDialog.FileName));
                if (useStrava) {
                    OnUploadToStrava?.Invoke(StravaConfiguration.Type.ReRideActivity, saveFileDialog.FileName);
                }
            }
        }

        /// <summary>
        /// Toggles the right-hand panel between stats and the segment list, drawing the active
        /// segments on the map only while the list is shown. It relies on that panel always holding
        /// exactly one control, which the constructor adds.
        /// </summary>
        internal void OnSegments(object sender, EventArgs e) {
            if (splitContainer2.Panel2.Controls[0] == mReRideStats) {
                splitContainer2.Panel2.Controls.Clear();
                splitContainer2.Panel2.Controls.Add(mSegmentStatus);
                foreach (SegmentTracker.Segment segment in mSegmentTracker.mActiveSegments) {
                    mMapControl.AddSegment(segment.mPoints, segment.mName);
                }
            } else {
                splitContainer2.Panel2.Controls.Clear();
                splitContainer2.Panel2.Controls.Add(mReRideStats);
                mMapControl.ClearSegments();
            }
        }

        /// <summary>
        /// Refits the map to the route and stores that zoom as the new baseline for chart widening.
        /// </summary>
        internal void OnZoomMap100Percent(object sender, EventArgs e) {
            if (mReferenceDataPoints.Count > 0) {
                mMapControl.ShowRoute();
                // The route shown again is the whole recording; a trimmed ride is its fragment.
                if (mRideDataPoints.Count != mReferenceDataPoints.Count) {
                    mMapControl.AddRouteFragment(mRideDataPoints.ConvertAll(p => new PointLatLng(PositionHelper.FromSemiCircleToDegrees(p.Latitude), PositionHelper.FromSemiCircleToDegrees(p.Longitude))));
                }
                // The slider and mZoom100 become equal, so ConfigureReRideGradeZoom sees a zoom
                // delta of zero and fills the panel.
                mReRideControls.mZoomLevel.Value = mZoom100 = (int)mMapControl.Zoom;
                ConfigureReRideGradeZoom();
            }
        }

        /// <summary>
        /// Binds the map to the live data and the chart, clears earlier fragments and segments, and
        /// fits the new route. It records the fitting zoom as the baseline and rebuilds the chart
        /// for the route's distance.
        /// </summary>
        private void ProcessDataPoints() {
            mMapControl.Set(ref mCurrentData, mReRideGrade);
            mMapControl.Live = false;
            mMapControl.ClearRouteFragment(true);
            mMapControl.ClearSegments();
            mMapControl.ShowRoute();
            mReRideControls.mZoomLevel.Value = mZoom100 = (int)mMapControl.Zoom;
            mReRideControls.mStartBtn.Enabled = Form1.CanStart();
            Cursor = Cursors.Default;
            mTotalDistance = mRoute.TotalDistance;
            mMapControl.TotalDistance = mTotalDistance;
            mReRideGrade.CreateGradeChartData();
            // The chart sits two split panels down, below what Mono's Refresh repaints.
            mReRideGrade.Invalidate();
            Refresh();
        }

        /// <summary>
        /// Runs on its own thread for one ride. It raises Started, zeroes the grade and, outside
        /// simulation, shows a countdown while window resizing is off. It then resets equipment
        /// data and waits three seconds before taking the first snapshot.
        /// </summary>
        private void ReRideThread() {
            int saveCount = 0;
            OnStarted(this, new EventArgs());
            mTotalRiddenDistance = 0;
            mEquipmentCollection.SendTargetGrade(0);
            if (!Utils.Simulation) {
                Form1.Sizable(false);
                mMapControl.ExecuteCountDown(5);
                Form1.Sizable(true);
            }
            lock (mCurrentData) {
                mEquipmentCollection.ResetCurrentData();
            }
            Thread.Sleep(3000);
            SycleData previousData;
            lock (mCurrentData) {
                previousData = new SycleData(mCurrentData);
            }
            // Baseline for the per-tick distance deltas that drive elevation.
            double previousDistance = mCurrentData.mDistance;
            double riddenPreviousDistance = mCurrentData.mDistance;
            double distance = 0;
            int pdpIndex = 0;
            // distance accumulates segment end points; for segments of 500 and 300 the first ends
            // at 500 and the second at 800.
            for (int gsIndex = 0; gsIndex < mGradeSegments.Length; gsIndex++) {
                mReRideStats.SetCurrentGradeSegment(mGradeSegments[gsIndex], (gsIndex + 1 < mGradeSegments.Length) ? mGradeSegments[gsIndex + 1] : null);
                mEquipmentCollection.SendTargetGrade(mGradeSegments[gsIndex].Grade);
                distance += mGradeSegments[gsIndex].Distance;
                while (true) {
                    // The timeout is the tick: 1000 ms at speed 1 and 250 ms at speed 4. A
                    // signalled event ends the ride.
                    if (mStop.WaitOne((int)(1000 / mSimulationSpeed))) {
                        OnStopped(this, new EventArgs());
                        break;
                    }

                    lock (mCurrentData) {  //Update elevation gain
                        // The delta comes from the previous snapshot, so it already has the pause
                        // distance removed. Elevation changes by grade/100 times the delta, so a 5
                        // percent grade over 20 adds 1, and only positive grades add to the gain.
                        double deltaDistance = previousData.mDistance - previousDistance;
                        previousDistance = previousData.mDistance;
                        if (mGradeSegments[gsIndex].Grade > 0) {
                            mCurrentData.mElevationGain += mGradeSegments[gsIndex].Grade / 100f * deltaDistance;
                        }
                        mCurrentData.mElevation += mGradeSegments[gsIndex].Grade / 100f * deltaDistance;
                        // Elapsed time rises by one per tick whatever the simulation speed.
                        mCurrentData.mElapsedTime += 1;
                        previousData.Update(mCurrentData);
                        previousData.mDistance -= mTotalPauseDistance;
                    }
                    // While paused, the loop only keeps ticking so that it can still see a stop.
                    // There is no movement, record or segment change.
                    if (!mPaused) {
                        if (riddenPreviousDistance == previousData.mDistance) { //Coasting, advance by current speed
                            // The speed value itself is added once per tick, for example speed 8
                            // adds 8.
                            mTotalRiddenDistance += previousData.mSpeed;
                        } else if (mTotalRiddenDistance < previousData.mDistance) { //Must cover at least previous distance
                            mTotalRiddenDistance = previousData.mDistance;
                        }
                        riddenPreviousDistance = previousData.mDistance;

                        // The search resumes from the last matched index, so progress only moves
                        // forward along the ride points.
                        PositionInformation pi = GetNextDataPoint(pdpIndex, (float)mTotalRiddenDistance);
                        double latitude = PositionHelper.FromSemiCircleToDegrees(pi.mDataPoint.Latitude);
                        double longitude = PositionHelper.FromSemiCircleToDegrees(pi.mDataPoint.Longitude);
                        PointLatLng current = new PointLatLng(latitude, longitude);
                        mMapControl.UpdateCurrentPosition(current);
                        pdpIndex = pi.mIndex;
                        UpdateSegmentDistance();
                        mReRideStats.Update(previousData);
                        // The recorded point carries the simulated elevation rather than the
                        // recorded one.
                        pi.mDataPoint.Altitude = (float)previousData.mElevation;
                        mFitFile.AddRecord(DateTime.Now, new PositionHelper.Position(pi.mDataPoint.Latitude, pi.mDataPoint.Longitude), (float)previousData.mDistance, (float)previousData.mSpeed, (byte)previousData.mCadence, (byte)previousData.mHeartRate, (ushort)previousData.mPowerWatts, (float?)previousData.mElevation);
                        // Counting starts at 0, so the temp file is written on the first record
                        // and then on every 60th.
                        if (saveCount % 60 == 0) {
                            mFitFile.SaveActivity(mTempFile, mStartTime, DateTime.Now);
                        }
                        saveCount++;
                        // Repaints the area below the map as wide as the ridden fraction; a width
                        // of 1000 with 5000 of 20000 ridden gives 250 pixels.
                        Invalidate(new Rectangle(0, mMapControl.Height, (int)(Width / mTotalDistance * mTotalRiddenDistance), Height));
                        mReRideGrade.UpdateStats(previousData, mTotalRiddenDistance / mTotalDistance);
                        // Passing the segment's cumulative end moves on to the next grade, and
                        // passing the last one ends the ride.
                        if (previousData.mDistance > distance) {
                            break;
                        }
                    }
                }
                // A ManualResetEvent stays signalled, so this zero-timeout check sees the stop
                // that broke the inner loop.
                if (mStop.WaitOne(0)) {
                    break;
                }
            }
            // The grade is zeroed again so that the trainer is left flat.
            mEquipmentCollection.SendTargetGrade(0);
            OnEnded(this, new EventArgs());
            mMapControl.RemovePositionIndicator();
        }

        /// <summary>
        /// For example, 250 W with an FTP of 200 gives 125.
        /// </summary>
        private ushort ConvertPowerToPercentOfFtp(ushort power) => (ushort)(power * 100f / mUserConfiguration.mFtp);

        /// <summary>
        /// Finds the pair of ride points whose distances bracket currentDistance, starting at
        /// index. It interpolates the position by the distance past the earlier point and returns
        /// that earlier index for the next search. The time becomes the span since the first ride
        /// point written as a year-1 time of day, so 1 h 5 min gives 01:05:00 and whole days are
        /// dropped. Altitude, speed, cadence, heart rate, power and distance are taken from the
        /// later point. If no pair matches, the last ride point and its index come back.
        /// </summary>
        internal PositionInformation GetNextDataPoint(int index, float currentDistance) {
            PositionInformation pi = new PositionInformation();
            DateTime previousTime = mRideDataPoints[0].Time;
            for (int i = index; i < mRideDataPoints.Count - 1; i++) {
                if (currentDistance >= mRideDataPoints[i].Distance && currentDistance <= mRideDataPoints[i + 1].Distance) {
                    PositionHelper.Position pos = PositionHelper.Interpolate(new PositionHelper.Position(mRideDataPoints[i].Latitude, mRideDataPoints[i].Longitude), new PositionHelper.Position(mRideDataPoints[i + 1].Latitude, mRideDataPoints[i + 1].Longitude), currentDistance - mRideDataPoints[i].Distance);
                    TimeSpan nextDuration = mRideDataPoints[i + 1].Time - previousTime;
                    previousTime = new DateTime(1, 1, 1, nextDuration.Hours, nextDuration.Minutes, nextDuration.Seconds);
                    pi = new PositionInformation {
                        mIndex = i,
                        mDataPoint = new ProgressDataPoint(previousTime, pos.Latitude, pos.Longitude, mRideDataPoints[i + 1].Altitude, mRideDataPoints[i + 1].Speed, mRideDataPoints[i + 1].Cadence, mRideDataPoints[i + 1].HeartRate, mRideDataPoints[i + 1].Power, mRideDataPoints[i + 1].Distance)
                    };
                    break;
                }
            }
            if (pi.mDataPoint == null && index == 0) { //Past the end so just show the last and finish
                pi = new PositionInformation() {
                    mIndex = mRideDataPoints.Count - 1,
                    mDataPoint = mRideDataPoints[mRideDataPoints.Count - 1]
                };
            }
            if (pi.mDataPoint == null) { //Must be a pause in the ride data
                pi = new PositionInformation() {
                    mIndex = mRideDataPoints.Count - 1,
                    mDataPoint = mRideDataPoints[mRideDataPoints.Count - 1]
                };
            }
            return pi;
        }

        /// <summary>
        /// Locates the grade segment containing the raw trainer distance, which has no pause
        /// correction, by walking cumulative segment ends. With segments of 500 and 300 and a
        /// distance of 650, the end 800 is the first past it, giving remaining 150 and elapsed 150.
        /// Past the last segment, both stay 0.
        /// </summary>
        private void UpdateSegmentDistance() {
            int remainingSegmentDistance = 0;
            int elapsedSegmentDistance = 0;
            double distance;
            lock (mCurrentData) {
                distance = mCurrentData.mDistance;
            }
            lock (mGradeSegments) {
                double segmentEndDistance = 0;
                foreach (GradeSegment gradeSegment in mGradeSegments) {
                    segmentEndDistance += gradeSegment.Distance;
                    if (segmentEndDistance > distance) {
                        remainingSegmentDistance = (int)(segmentEndDistance - distance);
                        elapsedSegmentDistance = (int)(gradeSegment.Distance - remainingSegmentDistance);
                        break;
                    }
                }
            }
            // The remaining route distance is the total minus the trainer distance.
            mMapControl.SetDistances(remainingSegmentDistance, elapsedSegmentDistance, mTotalDistance - distance);
        }

        /// <summary>
        /// Locks because the ride thread reads and updates the same object.
        /// </summary>
        private void OnCurrentStateUpdate(object sender, FitnessEquipment.CurrentState e) {
            lock (mCurrentData) {
                mCurrentData.mPowerWatts = e.Power;
                mCurrentData.mPowerPercentOfFtp = ConvertPowerToPercentOfFtp((ushort)e.Power);
                mCurrentData.mDistance = e.DistanceTraveled;
                mCurrentData.mSpeed = e.Speed;
            } 
        }

        private void OnCurrentStateUpdate(object sender, CadenceSensor.CurrentState e) {
            lock (mCurrentData) {
                mCurrentData.mCadence = e.Cadence;
            }
        }

        private void OnCurrentStateUpdate(object sender, HeartRateMonitor.CurrentState e) {
            lock (mCurrentData) {
                mCurrentData.mHeartRate = e.HeartRate;
                mCurrentData.mHeartRRInterval = e.RRInterval;
            }
        }

        public void SetSensorStatus(bool present) {
            mReRideControls.mStartBtn.Enabled = present;
        }

        /// <summary>
        /// Called from the ride thread; Invoke runs the body on the UI thread and waits for it.
        /// While a ride runs, Open and both Save buttons are disabled and a new activity is
        /// created.
        /// </summary>
        private void OnStarted(object sender, EventArgs e) {
            if (mReRideControls.mStartBtn.InvokeRequired) {
                VoidDelegate vdelegate = ((object s, EventArgs ea) => OnStarted(s, ea));
                mReRideControls.mStartBtn.Invoke(vdelegate, new object[] { sender, e });
            } else {
                mMapControl.Live = true;
                mStartTime = DateTime.Now;
                mReRideControls.mStartBtn.Text = "Stop";
                mReRideControls.mPauseBtn.Enabled = true;
                mReRideControls.mOpenBtn.Enabled = false;
                mReRideControls.mSaveBtn.Enabled = false;
                mReRideControls.mSaveSplitBtn.Enabled = false;
                mFitFile = new FitFileData();
                Started?.Invoke(sender, e);
            }
        }

        /// <summary>
        /// Only resets the buttons; OnEnded still runs after the loops exit.
        /// </summary>
        private void OnStopped(object sender, EventArgs e) {
            if (mReRideControls.mStartBtn.InvokeRequired) {
                VoidDelegate vdelegate = ((object s, EventArgs ea) => OnStopped(s, ea));
                mReRideControls.mStartBtn.Invoke(vdelegate, new object[] { sender, e });
            } else {
                mReRideControls.mStartBtn.Text = "Start";
                mReRideControls.mPauseBtn.Text = "Pause";
                mReRideControls.mPauseBtn.Enabled = false;
            }
        }

        /// <summary>
        /// Restores the buttons and records the end time used by Save. It also clears mThread.
        /// </summary>
        private void OnEnded(object sender, EventArgs e) {
            if (mReRideControls.mStartBtn.InvokeRequired) {
                VoidDelegate vdelegate = ((object s, EventArgs ea) => OnEnded(s, ea));
                mReRideControls.mStartBtn.Invoke(vdelegate, new object[] { sender, e });
            } else {
                mMapControl.Live = false;
                mEndTime = DateTime.Now;
                mReRideControls.mStartBtn.Text = "Start";
                mReRideControls.mPauseBtn.Text = "Pause";
                mReRideControls.mPauseBtn.Enabled = false;
                mReRideControls.mOpenBtn.Enabled = true;
                mReRideControls.mSaveBtn.Enabled = true;
                mReRideControls.mSaveSplitBtn.Enabled = true;
                mThread = null;
                Ended?.Invoke(sender, e);
            }
        }
        private delegate void VoidDelegate(object sender, EventArgs e);

        internal ReRideControls GetReRideControls() {
            return mReRideControls;
        }

        /// <summary>
        /// Rejects a start point at or after the end point unless the route is being reset, and
        /// tells the sender through mCancel. Otherwise it trims the route and refreshes distances,
        /// stats and chart, and a reset removes the fragment drawing.
        /// </summary>
        internal void OnRouteChanged(object sender, RouteChangeEventArgs e) {
            if (e.mEventType != RouteChangeType.RouteReset && e.mStartPosition.mDataPoint.Distance >= e.mEndPosition.mDataPoint.Distance) {
                e.mCancel = true;
                MessageBox.Show("Start position cannot come after end position.");
            } else {
                List<PointLatLng> list = mRoute.ChangeRoute(e.mEventType, e.mStartPosition, e.mEndPosition);
                mRideDataPoints = mRoute.mRideDataPoints;
                mReRideStats.UpdateStaticStats(mRoute.RideStats);
                mTotalDistance = mRoute.TotalDistance;
                mMapControl.TotalDistance = mTotalDistance;
                mReRideGrade.CreateGradeChartData();
                if (e.mEventType == RouteChangeType.RouteReset) {
                    mMapControl.ClearRouteFragment(true);
                } else {
                    mMapControl.AddRouteFragment(list);
                }
                Refresh();
            }
        }

        /// <summary>
        /// Needs both ends of the new segment. It asks for a name, and cancelling the dialog
        /// reports back through mCancel.
        /// </summary>
        internal void OnSegmentChanged(object sender, SegmentEventArgs e) {
            if (e.mStartPosition != null && e.mEndPosition != null) {
                NewSegmentName newSegmentName = new NewSegmentName() {
                    Size = Form1.GetSize()
                };
                if (newSegmentName.ShowDialog() == DialogResult.OK) {
                    mSegmentTracker.AddSegment(e.mStartPosition.mDataPoint, e.mEndPosition.mDataPoint, newSegmentName.mSegmentName.Text);
                } else {
                    e.mCancel = true;
                }
            }
        }

        /// <summary>
        /// The value divides the tick length in the ride loop.
        /// </summary>
        internal void SetSimulationSpeed(int speed) {
            mSimulationSpeed = speed;
        }

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            // Any error while deleting the temp file is ignored so disposal still completes.
            try {
                File.Delete(mTempFile);
            } catch (Exception) {
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds a horizontal split whose top holds a vertical split of map and side panel and
        /// whose scrollable bottom holds the chart. Layout is suspended until all sizes are set.
        /// </summary>
        private void InitializeComponent() {
            splitContainer1 = new SplitContainer();
            splitContainer2 = new SplitContainer();
            ((ISupportInitialize)splitContainer1).BeginInit();
            splitContainer1.Panel1.SuspendLayout();
            splitContainer1.SuspendLayout();
            ((ISupportInitialize)splitContainer2).BeginInit();
            splitContainer2.SuspendLayout();
            SuspendLayout();
            // 
            // splitContainer1
            // 
            splitContainer1.Dock = DockStyle.Fill;
            splitContainer1.Location = new Point(0, 0);
            splitContainer1.Name = "splitContainer1";
            splitContainer1.Orientation = Orientation.Horizontal;
            splitContainer1.Panel1.Controls.Add(splitContainer2);
            splitContainer1.Panel2.AutoScroll = true;
            splitContainer1.Size = new Size(984, 569);
            splitContainer1.SplitterDistance = 424;
            splitContainer1.TabIndex = 16;
            // 
            // splitContainer2
            // 
            splitContainer2.Dock = DockStyle.Fill;
            splitContainer2.Location = new Point(0, 0);
            splitContainer2.Name = "splitContainer2";
            splitContainer2.Size = new Size(984, 424);
            splitContainer2.SplitterDistance = 760;
            splitContainer2.TabIndex = 16;
            // 
            // ReRide
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(splitContainer1);
            Name = "ReRide";
            Size = new Size(984, 569);
            splitContainer1.Panel1.ResumeLayout(false);
            ((ISupportInitialize)splitContainer1).EndInit();
            splitContainer1.ResumeLayout(false);
            ((ISupportInitialize)splitContainer2).EndInit();
            splitContainer2.ResumeLayout(false);
            ResumeLayout(false);
        }
    }
}
