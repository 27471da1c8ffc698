/*
 * Draws a ride profile chart: grade as a step line symmetric about the vertical middle, a filled
 * elevation area, labels on notable grade peaks, a shaded completion band, and heart rate, RR
 * interval, cadence, power and speed traces. CreateGradeChartData turns ReRide.mGradeSegments and
 * mRideDataPoints into pixel points, and OnSizeChanged reruns it and replays every stored sample,
 * because all point lists depend on Width and Height. UpdateStats moves each sample onto the UI
 * thread, stores it and appends trace points. While mReRide.mThread is null, mouse moves show a
 * cursor, a position popup and a map marker, and a left-button drag raises RouteChanged.
 */
namespace Ixtezo.Sycle
{
    using GMap.NET;
    using Ixtezo.Components.SycleLib;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Windows.Forms;

    public class ReRideGrade : UserControl
    {
        /// <summary>
        /// Fraction of the ride completed, clamped to at most 1.0 in UpdateStats; OnPaint shades
        /// this fraction of the width.
        /// </summary>
        private double mComplete;
        protected int mSamples;
        /// <summary>
        /// Length of the ring buffers below; with a value of 1 each average in UpdatePoints is
        /// simply the latest sample.
        /// </summary>
        protected const int SampleSize = 1;
        protected float[] mHeartRateSamples = new float[SampleSize];
        protected float[] mHeartRRIntervalSamples = new float[SampleSize];
        protected float[] mCadenceSamples = new float[SampleSize];
        protected double[] mPowerSamples = new double[SampleSize];
        /// <summary>
        /// Every received sample, with mElapsedTime replaced by its completion fraction, kept so
        /// OnSizeChanged can replot all traces at a new size; it is also the object locked around
        /// additions and replays.
        /// </summary>
        private List<SycleData> mSycleData;
        protected List<PointF> mHeartRatePoints;
        protected List<PointF> mHeartRRIntervalPoints;
        protected List<PointF> mCadencePoints;
        protected List<PointF> mSpeedPoints;
        protected List<PointF> mPowerPoints;
        private bool mMouseDown;
        /// <summary>
        /// The Temp pair holds the drag's anchor index and its current end index, while mIndexStart
        /// and mIndexEnd bound the data points spread across the full width.
        /// </summary>
        private int mIndexStartTemp;
        private int mIndexEndTemp;
        private int mIndexStart;
        private int mIndexEnd;
        private ReRide mReRide;
        private ProfileStatus mProfileStatus;
        /// <summary>
        /// Chooses in CreateGradeChartData between elevation rebuilt from the segment grades (true)
        /// and elevation taken from the recorded data points.
        /// </summary>
        private bool mUseNewElevationProfile = true;
        private delegate void UpdateStatsDelegate(SycleData sycleData, double percentComplete);
        protected List<PointF> mGrade;
        protected List<PointF> mElevation;
        private bool mShowCursorLocation;
        /// <summary>
        /// Distance to the start of the segment under the cursor, written by GetSegment and read
        /// right after it to look up the matching data point.
        /// </summary>
        private float mCursorDistance;
        /// <summary>
        /// Cursor x position in pixels, drawn as a vertical line when mShowCursorLocation is set.
        /// </summary>
        private int mCursorLocation;
        private IContainer components;
        /// <summary>
        /// Filled by FindPeaks and sorted by descending grade, so PaintPeaks gives steeper peaks
        /// the first claim on label space.
        /// </summary>
        private List<InterestingPeak> mInterestingPeaks = new List<InterestingPeak>();

        /// <summary>
        /// Raised on left mouse-button release with the selected start and end data points.
        /// </summary>
        internal event EventHandler<RouteChangeEventArgs> RouteChanged;

        internal ReRideGrade(ReRide reRide)
        {
            this.DoubleBuffered = true;
            this.mReRide = reRide;
            this.mGrade = new List<PointF>();
            this.mElevation = new List<PointF>();
            // InitializeComponent also wires the Paint event to OnPaint.
            this.InitializeComponent();
            Dock = DockStyle.Fill;

            mProfileStatus = new ProfileStatus();

            this.Reset();
        }

        /// <summary>
        /// Replaces the trace lists and the sample history with empty ones; the ring buffers and
        /// mSamples keep their current values.
        /// </summary>
        internal void Reset()
        {
            this.mHeartRatePoints = new List<PointF>();
            this.mHeartRRIntervalPoints = new List<PointF>();
            this.mCadencePoints = new List<PointF>();
            this.mSpeedPoints = new List<PointF>();
            this.mPowerPoints = new List<PointF>();
            this.mSycleData = new List<SycleData>();
        }

        /// <summary>
        /// Rebuilds everything that depends on pixel size: the grade and elevation points, two
        /// gradient brushes spanning the new height, and all trace points replayed from the stored
        /// samples.
        /// </summary>
        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);

            this.CreateGradeChartData();

            // The previous brush is disposed before it is replaced, because every resize creates a
            // new one.
            Ui.mGradeChartBackground.Dispose();
            Ui.mGradeChartBackground = new
                LinearGradientBrush(new Point(0, 0),
                                    new Point(0, this.Height),
                                    Ui.mBackGroundTopColor,
                                    Ui.mBackGroundBottomColor);
            // The three-stop blend overrides the brush's two colours and puts grey at half the
            // height, the row where OnPaint draws the zero-grade line.
            ColorBlend colorBlend = new ColorBlend(3);
            colorBlend.Colors = new Color[3] {
                                Ui.mBackGroundTopColor,
                                Color.Gray,
                                Ui.mBackGroundTopColor };
            colorBlend.Positions = new float[3] { 0.0f, 0.5f, 1.0f };
            Ui.mGradeChartBackground.InterpolationColors = colorBlend;

            Ui.mElevationBackground.Dispose();
            Ui.mElevationBackground = new
                LinearGradientBrush(new Point(0, 0),
                                    new Point(0, this.Height),
                                    Ui.mBackGroundTopColor,
                                    Ui.mBackGroundBottomColor);
            colorBlend = new ColorBlend(3);
            colorBlend.Colors = new Color[3] {
                                Color.Black,
                                Color.Blue,
                                Color.Black };
            colorBlend.Positions = new float[3] { 0.0f, 0.5f, 1.0f };
            Ui.mElevationBackground.InterpolationColors = colorBlend;

            // The ring buffers are zeroed so the replayed averages begin from nothing, and the
            // lock stops additions under the same lock while the lists are rebuilt.
            lock (this.mSycleData)
            {
                Array.Clear(mHeartRateSamples, 0, mHeartRateSamples.Length);
                Array.Clear(mHeartRRIntervalSamples, 0, mHeartRRIntervalSamples.Length);
                Array.Clear(mCadenceSamples, 0, mCadenceSamples.Length);
                Array.Clear(mPowerSamples, 0, mPowerSamples.Length);
                this.mHeartRatePoints = new List<PointF>();
                this.mHeartRRIntervalPoints = new List<PointF>();
                this.mCadencePoints = new List<PointF>();
                this.mSpeedPoints = new List<PointF>();
                this.mPowerPoints = new List<PointF>();

                foreach (SycleData sycleData in this.mSycleData)
                {
                    // Each stored sample's mElapsedTime holds the completion fraction set in
                    // UpdateStats, which becomes the x position here.
                    this.UpdatePoints(sycleData, sycleData.mElapsedTime);
                }
            }
        }

        /// <summary>
        /// Each grade segment yields two points, at its start x and end x with the same y, so
        /// consecutive pairs form flat steps joined by vertical edges; the elevation polygon is
        /// then built and closed along the bottom edge.
        /// </summary>
        internal void CreateGradeChartData()
        {
            float minGrade = float.MaxValue;
            float maxGrade = float.MinValue;

            // Create the profile
            foreach (GradeSegment gs in this.mReRide.mGradeSegments)
            {
                minGrade = minGrade < gs.Grade ? minGrade : gs.Grade;
                maxGrade = maxGrade > gs.Grade ? maxGrade : gs.Grade;
            }

            // Make sure that it is a symmetrical scale, so 0 is in the middle
            minGrade = Math.Abs(minGrade);
            // maxOrgGrade keeps the magnitude of the largest grade before the steepest descent is
            // taken into account; FindPeaks uses half of it as its threshold.
            maxGrade = Math.Abs(maxGrade);
            float maxOrgGrade = maxGrade;
            maxGrade = maxGrade > minGrade ? maxGrade : minGrade;

            // Calculate the mapping
            float offset = this.Height / 2;
            // The largest grade magnitude reaches 40% of the height away from the middle. Example:
            // Height 200 and largest magnitude 8 give 200 * 0.8 / 8 / 2 = 10 pixels per grade
            // percent, so a grade of 8 plots at y = 100 - 80 = 20.
            float pixelsPerGrade = (this.Height * 0.8f) / maxGrade / 2;
            // When every grade is zero and the height is positive the division gives infinity; the
            // scale falls back to 1, and every step then lies on the middle row.
            if (float.IsInfinity(pixelsPerGrade))
            {
                pixelsPerGrade = 1.0f;
            }

            // Peak labels use the same offset and scale as the grade line, so each label lines up
            // with its step.
            this.FindPeaks(offset, pixelsPerGrade, maxOrgGrade);

            // Create the chart data
            float distance = 0;
            this.mGrade.Clear();
            foreach (GradeSegment gs in this.mReRide.mGradeSegments)
            {
                // x is the share of mTotalDistance covered so far times the width. Example: Width
                // 1000, a 20 km total and a segment starting at 5 km give x1 = 250.
                float x1 = (float) (this.Width / this.mReRide.mTotalDistance * distance);
                distance += gs.Distance;
                this.mGrade.Add(new PointF(x1, offset - (pixelsPerGrade * gs.Grade)));
                float x2 = (float) (this.Width / this.mReRide.mTotalDistance * distance);
                this.mGrade.Add(new PointF(x2, offset - (pixelsPerGrade * gs.Grade)));
            }

            if (mUseNewElevationProfile)
            {
                // First calculate the min/max
                if (this.mReRide.mRideDataPoints.Count > 0)
                {
                    double distance2 = 0;
                    // Altitude starts from the first data point's recorded altitude and then adds
                    // each segment's rise, grade / 100 times its distance, so this profile follows
                    // the segments rather than the recorded altitudes. Example: 2% over 500 adds
                    // 10.
                    float altitude = this.mReRide.mRideDataPoints[0].Altitude;
                    float minAltitude = altitude;
                    float maxAltitude = altitude;
                    foreach (GradeSegment gsa in this.mReRide.mGradeSegments)
                    {
                        altitude += gsa.Grade / 100.0f * gsa.Distance;

                        // distance2 ends as the summed segment distance, which scales x below so
                        // that the last segment ends exactly at Width.
                        distance2 += gsa.Distance;

                        minAltitude = minAltitude < altitude ? minAltitude : altitude;
                        maxAltitude = maxAltitude > altitude ? maxAltitude : altitude;
                    }

                    this.mElevation.Clear();
                    {
                        // Create the ride data chart data
                        double distance3 = 0;
                        {
                            // Create the ride data chart data
                            float pixelsPerAltitude = (this.Height * 0.9f) / (maxAltitude - minAltitude);
                            // A flat route would divide by zero; its profile lies on the bottom.
                            if (maxAltitude == minAltitude)
                            {
                                pixelsPerAltitude = 0;
                            }

                            // The area starts at the bottom-left corner and ends at the
                            // bottom-right corner, so FillPolygon fills everything below the
                            // profile.
                            this.mElevation.Add(new PointF(0, this.Height));

                            altitude = this.mReRide.mRideDataPoints[0].Altitude;

                            foreach (GradeSegment gsa in this.mReRide.mGradeSegments)
                            {
                                distance3 += gsa.Distance;

                                altitude += gsa.Grade / 100.0f * gsa.Distance;

                                float xa = (float) (this.Width / distance2 * distance3);
                                // The altitude range spans 90% of the height over a base at 95%,
                                // which leaves a 5% margin top and bottom. Example: Height 200
                                // with altitudes 100 to 300 gives a scale of 180 / 200 = 0.9, so
                                // 300 plots at 190 - 180 = 10 and 100 plots at 190.
                                this.mElevation.Add(new PointF(xa, this.Height * 0.95f - (pixelsPerAltitude * (altitude - minAltitude))));
                            }
                            this.mElevation.Add(new PointF(this.Width, this.Height));
                        }
                    }
                }
            }
            else
            {
                // This branch takes each recorded point's own altitude and distance, scaling x by
                // mTotalDistance.
                float minAltitude = float.MaxValue;
                float maxAltitude = float.MinValue;
                // First calculate the min/max
                foreach (ProgressDataPoint rideDataPoint in this.mReRide.mRideDataPoints)
                {
                    minAltitude = minAltitude < rideDataPoint.Altitude ? minAltitude : rideDataPoint.Altitude;
                    maxAltitude = maxAltitude > rideDataPoint.Altitude ? maxAltitude : rideDataPoint.Altitude;
                }

                this.mElevation.Clear();
                // Create the ride data chart data
                float pixelsPerAltitude = (this.Height * 0.9f);
                if (this.mReRide.mRideDataPoints.Count > 0)
                {
                    // The range division runs only when points exist; with none, the loop below
                    // adds nothing and only the two bottom corners remain.
                    pixelsPerAltitude = pixelsPerAltitude / (maxAltitude - minAltitude);
                }

                this.mElevation.Add(new PointF(0, this.Height));

                foreach (ProgressDataPoint rideDataPoint in this.mReRide.mRideDataPoints)
                {
                    float x = (float) (this.Width / this.mReRide.mTotalDistance * rideDataPoint.Distance);
                    this.mElevation.Add(new PointF(x, this.Height * 0.95f - (pixelsPerAltitude * (rideDataPoint.Altitude - minAltitude))));
                }
                this.mElevation.Add(new PointF(this.Width, this.Height));
            }
        }

        /// <summary>
        /// Works as a small state machine that needs at least one segment, since the first one is
        /// read as the starting peak. Outside a descent, once a grade or the running peak exceeds
        /// half of maxGrade, it follows the rising grade; the first lower grade records the peak,
        /// anchored at that lower segment's start x and grade y, and starts a descent. Example:
        /// threshold 4 with grades 2, 5, 7, 3 records 7. The descent follows falling grades until
        /// one is not lower, which then becomes the new running peak.
        /// </summary>
        private void FindPeaks(float offset, float pixelsPerGrade, float maxGrade)
        {
            float distance = 0;
            this.mInterestingPeaks.Clear();

            float halfMaxGrade = maxGrade / 2;
            bool decSection = false;

            GradeSegment peakMax = this.mReRide.mGradeSegments[0];
            GradeSegment peakMin = this.mReRide.mGradeSegments[0];
            foreach (GradeSegment gs in this.mReRide.mGradeSegments)
            {
                float x = (float) (this.Width / this.mReRide.mTotalDistance * distance);
                distance += gs.Distance;

                if (decSection)
                {
                    if (gs.Grade < peakMin.Grade)
                    {
                        peakMin = gs;
                    }
                    else
                    {
                        decSection = false;
                        peakMax = gs;
                    }
                }
                else
                {
                    // The running peak also passes this test, so tracking continues even when the
                    // next grade alone falls below the threshold.
                    if (gs.Grade > halfMaxGrade || peakMax.Grade > halfMaxGrade)
                    {
                        if (gs.Grade > peakMax.Grade)
                        {
                            peakMax = gs;
                        }
                        else if (gs.Grade < peakMax.Grade)
                        {
                            this.mInterestingPeaks.Add(new InterestingPeak(peakMax, new PointF(x, offset - (pixelsPerGrade * gs.Grade))));
                            decSection = true;
                            // The descent compares against the recorded peak, so it continues only
                            // while grades keep falling below the lowest seen so far.
                            peakMin = peakMax;
                        }
                    }
                }
            }

            // Sort it
            this.mInterestingPeaks.Sort(delegate(InterestingPeak x, InterestingPeak y)
            {
                // Sorting in descending order of grade puts the steepest peak first.
                return y.mGradeSegment.Grade.CompareTo(x.mGradeSegment.Grade);
            });
        }

        /// <summary>
        /// Pairs a peak's grade segment with the pixel point where its label is anchored.
        /// </summary>
        class InterestingPeak
        {
            internal GradeSegment mGradeSegment;
            internal PointF mPoint;

            internal InterestingPeak(GradeSegment gradeSegment, PointF point)
            {
                this.mGradeSegment = gradeSegment;
                this.mPoint = point;
            }
        }

        /// <summary>
        /// May be called from any thread; off the UI thread it re-invokes itself through Invoke,
        /// which waits for the UI thread, so everything after the check runs on the UI thread.
        /// </summary>
        internal void UpdateStats(SycleData sycleData, double percentComplete)
        {
            if (this.InvokeRequired)
            {
                UpdateStatsDelegate usd = new UpdateStatsDelegate(UpdateStats);
                this.Invoke(usd, new object[] { sycleData, percentComplete });
                return;
            }

            // The stored entry is a new SycleData built from the sample, with mElapsedTime set to
            // the completion fraction that later serves as its x position when OnSizeChanged
            // replays it.
            SycleData tmpData = new SycleData(sycleData);
            tmpData.mElapsedTime = percentComplete;
            lock (this.mSycleData)
            {
                this.mSycleData.Add(tmpData);
            }

            this.UpdatePoints(sycleData, percentComplete);

            this.mComplete = percentComplete;
            if (this.mComplete > 1.0)
            {
                this.mComplete = 1.0;
            }

            // Once progress passes half of the parent's width, the parent is scrolled so progress
            // stays at the visible middle. Example: parent 400, Width 2000 and completion 0.5 give
            // progress 1000 and a scroll to 800. AutoScrollPosition.X is negative when scrolled,
            // so the inner test scrolls only while progress is at or right of the visible middle.
            // The cast requires the parent to be a SplitterPanel.
            int parentWidth = this.Parent.Width;
            int progressWidth = (int) (this.Width * this.mComplete);

            if (progressWidth > parentWidth / 2)
            {
                Point scrollPosition = new Point(progressWidth - parentWidth / 2, 0);
                SplitterPanel panel = (SplitterPanel) this.Parent;
                if ((progressWidth + panel.AutoScrollPosition.X) >= (parentWidth / 2))
                {
                    panel.AutoScrollPosition = scrollPosition;
                }
            }

            this.Refresh();
        }

        /// <summary>
        /// Writes the sample into the ring buffers at mSamples modulo SampleSize, averages each
        /// buffer and appends one point to every trace at x = Width * percentComplete, so all five
        /// lists always grow together. Each value is scaled upward from the bottom edge.
        /// </summary>
        private void UpdatePoints(SycleData sycleData, double percentComplete)
        {
            this.mSamples++;
            this.mHeartRateSamples[this.mSamples % SampleSize] = sycleData.mHeartRate;
            this.mHeartRRIntervalSamples[this.mSamples % SampleSize] = sycleData.mHeartRRInterval;
            this.mCadenceSamples[this.mSamples % SampleSize] = sycleData.mCadence;
            this.mPowerSamples[this.mSamples % SampleSize] = sycleData.mPowerWatts;
            // Speed is plotted as received and is not buffered or averaged.
            double speed = sycleData.mSpeed;

            float averageHeartRate = 0;
            float averageHeartRRInterval = 0;
            float averageCadence = 0;
            double averagePower = 0;
            for (int i = 0; i < SampleSize; i++)
            {
                averageHeartRate += this.mHeartRateSamples[i];
                averageHeartRRInterval += this.mHeartRRIntervalSamples[i];
                averageCadence += this.mCadenceSamples[i];
                averagePower += this.mPowerSamples[i];
            }
            averageHeartRate /= SampleSize;
            averageHeartRRInterval /= SampleSize;
            averageCadence /= SampleSize;
            averagePower /= SampleSize;

            float x = (float )(this.Width * percentComplete);
            UserConfiguration uc = UserConfiguration.GetConfiguration();
            // Max heart rate is half that of the vertical screen estate
            float value = averageHeartRate / (2 * uc.mMaxHeartRate);
            // Example: Height 300, maximum heart rate 180 and an average of 90 give 90 / 360 =
            // 0.25, so y = 300 - 75 = 225.
            float y = this.Height * value;
            y = this.Height - y;
            this.mHeartRatePoints.Add(new PointF(x, y));

            // A heart rr interval of 1150 fills the vertical screen estate
            value = averageHeartRRInterval / 1150.0f;
            y = this.Height * value;
            y = this.Height - y;
            this.mHeartRRIntervalPoints.Add(new PointF(x, y));

            // Max cadence is half that of the vertical screen estate
            value = averageCadence / (2 * uc.mMaxCadence);
            y = this.Height * value;
            y = this.Height - y;
            this.mCadencePoints.Add(new PointF(x, y));

            // Max speed is half that of the vertical screen estate
            value = (float) speed / (2 * uc.mMaxSpeed);
            y = this.Height * value;
            y = this.Height - y;
            this.mSpeedPoints.Add(new PointF(x, y));

            // Max power is half that of the vertical screen estate
            value = (float) averagePower / (2 * uc.mFtp);
            // A power equal to mFtp reaches the middle of the height.
            y = this.Height * value;
            y = this.Height - y;
            this.mPowerPoints.Add(new PointF(x, y));
        }

        /// <summary>
        /// Labels peaks in sorted order, centring each text just above its anchor point; a label is
        /// skipped when a text-sized box with its top-left at the anchor overlaps the box of any
        /// label already drawn.
        /// </summary>
        private void PaintPeaks(Graphics dc)
        {
            List<RectangleF> exclusionZone = new List<RectangleF>();
            foreach (InterestingPeak ip in this.mInterestingPeaks)
            {
                string s = ip.mGradeSegment.Grade.ToString("0.0");
                SizeF textArea = dc.MeasureString(s, Ui.mGradePointsFont);
                RectangleF area = new RectangleF(ip.mPoint, textArea);
                bool intersect = false;
                for (int i = 0; i < exclusionZone.Count && !intersect; i++)
                {
                    intersect = area.IntersectsWith(exclusionZone[i]);
                }
                if (!intersect)
                {
                    dc.DrawString(s, Ui.mGradePointsFont, Ui.mGradePen.Brush, new PointF(ip.mPoint.X - (textArea.Width / 2), ip.mPoint.Y - textArea.Height));
                    exclusionZone.Add(area);
                }
            }
        }

        /// <summary>
        /// Layers are drawn in order, each over the previous ones: background, elevation, zero
        /// line, grade steps, peak labels and cursor, then the completion band, the traces and the
        /// drag highlight.
        /// </summary>
        protected void OnPaint(object sender, PaintEventArgs e)
        {
            e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;

            // Fill in background
            e.Graphics.FillRectangle(Ui.mGradeChartBackground, new Rectangle(0, 0, this.Width, this.Height));

            // The profile layers, elevation included, are drawn only once grade points exist.
            if (this.mGrade.Count > 0)
            {
                // Paint the Ride data
                e.Graphics.FillPolygon(Ui.mElevationBackground, this.mElevation.ToArray());

                // Draw zero line
                int zeroLine = this.Height / 2;
                e.Graphics.DrawLine(Ui.mGradePen, new Point(0, zeroLine), new Point(this.Width, zeroLine));
                e.Graphics.DrawLines(Ui.mGradePen, this.mGrade.ToArray());
                this.PaintPeaks(e.Graphics);

                if (this.mShowCursorLocation)
                {
                    // Draw cursor
                    e.Graphics.DrawLine(Ui.mGradePen, new Point(this.mCursorLocation, 0), new Point(this.mCursorLocation, this.Height));
                }
            }

            // Paint completion
            e.Graphics.FillRectangle(Ui.mTimeBrush, new Rectangle(0, 0, (int) (this.Width * this.mComplete), this.Height));

            // Paint data
            if (this.mHeartRatePoints.Count > 1)
            {
                // DrawLines needs at least two points; since every trace list grows together in
                // UpdatePoints, the heart-rate count stands for all of them.
                e.Graphics.DrawLines(Ui.mHeartRatePen, this.mHeartRatePoints.ToArray());

                if (UIConfiguration.GetConfiguration().mShowRRInterval)
                    e.Graphics.DrawLines(Ui.mRRIntervalPen, this.mHeartRRIntervalPoints.ToArray());
                e.Graphics.DrawLines(Ui.mCadencePen, this.mCadencePoints.ToArray());
                e.Graphics.DrawLines(Ui.mPowerPen, this.mPowerPoints.ToArray());
                e.Graphics.DrawLines(Ui.mSpeedPen, this.mSpeedPoints.ToArray());
            }

            if (this.mMouseDown)
            {
                // While dragging, distances measured from mIndexStart map onto the width, and the
                // two branches order the ends so the highlight rectangle's width is positive.
                float distanceToPixels = this.Width / (this.mReRide.mRideDataPoints[mIndexEnd].Distance - this.mReRide.mRideDataPoints[mIndexStart].Distance);
                RectangleF highLightRect = new RectangleF();
                if (this.mIndexStartTemp < this.mIndexEndTemp)
                {
                    highLightRect = new RectangleF(distanceToPixels * (this.mReRide.mRideDataPoints[mIndexStartTemp].Distance - this.mReRide.mRideDataPoints[mIndexStart].Distance),
                                                   0,
                                                   distanceToPixels * (this.mReRide.mRideDataPoints[mIndexEndTemp].Distance - this.mReRide.mRideDataPoints[mIndexStartTemp].Distance),
                                                   this.Height);
                }
                else
                {
                    highLightRect = new RectangleF(distanceToPixels * (this.mReRide.mRideDataPoints[mIndexEndTemp].Distance - this.mReRide.mRideDataPoints[mIndexStart].Distance),
                                                   0,
                                                   distanceToPixels * (this.mReRide.mRideDataPoints[mIndexStartTemp].Distance - this.mReRide.mRideDataPoints[mIndexEndTemp].Distance),
                                                   this.Height);
                }
                e.Graphics.FillRectangle(Ui.mHighlightBrush, highLightRect);
            }
        }

        /// <summary>
        /// Finds the first pair of grade points whose x range contains location.X; because each
        /// segment adds two points, halving the pair index gives the segment index. A location
        /// beyond every point ends with i = Count - 1, which maps to the last segment. The distance
        /// of all preceding segments is summed into mCursorDistance.
        /// </summary>
        protected Segment GetSegment(Point location)
        {
            int i = 0;
            for (; i < (this.mGrade.Count - 1); i++)
            {
                if (location.X >= this.mGrade[i].X)
                {
                    if (location.X <= this.mGrade[i + 1].X)
                    {
                        break;
                    }
                }
            }
            i = i / 2;
            if (i < this.mReRide.mGradeSegments.Count)
            {
                this.mCursorDistance = 0;
                for (int j = 0; j < i; j++)
                {
                    this.mCursorDistance += this.mReRide.mGradeSegments[j].Distance;
                }
                return this.mReRide.mGradeSegments[i];
            }
            return null;
        }

        /// <summary>
        /// Lets other code place the cursor at a ride distance, taking the last data point's
        /// distance as the full width; it then shows the same popup as a mouse move at y 10, but
        /// does not move the map marker.
        /// </summary>
        public void ShowCursor(bool show, double distance)
        {
            this.mShowCursorLocation = show;
            if (this.mShowCursorLocation)
            {
                this.mCursorLocation = (int) (this.Width * distance /
                                              this.mReRide.mRideDataPoints[this.mReRide.mRideDataPoints.Count - 1].Distance);
                Point mouseLocation = new Point(mCursorLocation, 10);
                GradeSegment segment = (GradeSegment) GetSegment(mouseLocation);
                if (segment != null)
                {
                    // mCursorDistance must have just been set by GetSegment, so the data point
                    // looked up is the one for the segment under the cursor.
                    PositionInformation positionInformation = mReRide.GetNextDataPoint(0, this.mCursorDistance);
                    double latitude = PositionHelper.FromSemiCircleToDegrees(positionInformation.mDataPoint.Latitude);
                    double longitude = PositionHelper.FromSemiCircleToDegrees(positionInformation.mDataPoint.Longitude);
                    
                    ShowProfileStatus(mouseLocation, latitude, longitude, positionInformation, segment.Grade);
                }
            }
            else
            {
                this.mProfileStatus.Hide();
            }
            this.Refresh();
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            // The cursor is cleared first, so it stays hidden whenever a ride thread is running.
            this.mShowCursorLocation = false;
            base.OnMouseMove(e);

            if (this.mReRide.mThread == null)
            {
                if (e.Button == MouseButtons.Left)
                {
                    // While the left button is held, the drag's end follows the mouse and OnPaint
                    // shades the span.
                    int indexEnd = this.ConvertMouseCoordinateToDataPointIndex(e.Location);
                    if (e.Button == MouseButtons.Left)
                    {
                        this.mIndexEndTemp = indexEnd;
                    }
                }
                this.mShowCursorLocation = true;
                this.mCursorLocation = e.Location.X;
                this.Refresh();

                GradeSegment segment = (GradeSegment) GetSegment(e.Location);
                if (segment != null)
                {
                    PositionInformation positionInformation = mReRide.GetNextDataPoint(0, this.mCursorDistance);
                    double latitude = PositionHelper.FromSemiCircleToDegrees(positionInformation.mDataPoint.Latitude);
                    double longitude = PositionHelper.FromSemiCircleToDegrees(positionInformation.mDataPoint.Longitude);
                    PointLatLng pi = new PointLatLng(latitude, longitude);
                    // The same point is marked on the map, which OnMouseLeave removes.
                    this.mReRide.mMapControl.IndicatePosition(pi);

                    ShowProfileStatus(e.Location, latitude, longitude, positionInformation, segment.Grade);
                }
            }
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);

            // Cleanup only runs when no ride thread exists, but the control is always repainted.
            if (this.mReRide.mThread == null)
            {
                this.mReRide.mMapControl.RemovePositionIndicator();
                this.mShowCursorLocation = false;
                mProfileStatus.Hide();
            }
            this.Refresh();
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (e.Button == MouseButtons.Left)
            {
                this.mMouseDown = true;
                // The range is reset to the whole ride before the press is converted, so the
                // anchor index is found on the full-width scale.
                this.mIndexStart = 0;
                this.mIndexEnd = this.mReRide.mRideDataPoints.Count - 1;
                this.mIndexStartTemp = this.ConvertMouseCoordinateToDataPointIndex(e.Location);
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);

            if (e.Button == MouseButtons.Left)
            {
                this.mMouseDown = false;
                this.mIndexEndTemp = this.ConvertMouseCoordinateToDataPointIndex(e.Location);
                RouteChangeEventArgs rc = new RouteChangeEventArgs();

                // The indices are ordered so that start is lower; a release left of the anchor
                // reports RouteEnd, otherwise RouteStart.
                if (this.mIndexStartTemp < this.mIndexEndTemp)
                {
                    rc.mEventType = RouteChangeType.RouteStart;
                    this.mIndexStart = this.mIndexStartTemp;
                    this.mIndexEnd = this.mIndexEndTemp;
                }
                else
                {
                    rc.mEventType = RouteChangeType.RouteEnd;
                    this.mIndexStart = this.mIndexEndTemp;
                    this.mIndexEnd = this.mIndexStartTemp;
                }

                // A span under 10 points counts as a click and resets the selection to the whole
                // ride, reported as RouteReset. Example: anchor 120 and release 115 give a span of
                // 5.
                if (this.mIndexEnd - this.mIndexStart < 10)
                {
                    rc.mEventType = RouteChangeType.RouteReset;
                    this.mIndexStart = 0;
                    this.mIndexEnd = this.mReRide.mRideDataPoints.Count - 1;
                }

                rc.mStartPosition = new RoutePosition();
                rc.mStartPosition.mDataPoint = this.mReRide.mRideDataPoints[this.mIndexStart];
                rc.mEndPosition = new RoutePosition();
                rc.mEndPosition.mDataPoint = this.mReRide.mRideDataPoints[this.mIndexEnd];

                if (this.RouteChanged != null)
                {
                    this.RouteChanged(this, rc);
                }

                // The chart data and brushes are rebuilt after the handlers have run.
                this.OnSizeChanged(e);

                this.Refresh();
            }
        }

        /// <summary>
        /// Scans linearly from mIndexStart for the first point whose distance from the range start,
        /// in pixels, lies right of location.X, and returns mIndexEnd when none does.
        /// </summary>
        private int ConvertMouseCoordinateToDataPointIndex(Point location)
        {
            float distanceToPixels = this.Width / (this.mReRide.mRideDataPoints[mIndexEnd].Distance - this.mReRide.mRideDataPoints[mIndexStart].Distance);
            int i = this.mIndexStart;
            for (; i < this.mIndexEnd; i++)
            {
                if ((this.mReRide.mRideDataPoints[i].Distance - this.mReRide.mRideDataPoints[this.mIndexStart].Distance) * distanceToPixels > location.X)
                {
                    break;
                }
            }
            return i;
        }

        private void ShowProfileStatus(Point location,
                                       double latitude,
                                       double longitude, 
                                       PositionInformation positionInformation,
                                       float grade)
        {
            // The popup is placed 15 pixels right of the cursor and flipped to its left when its
            // right edge would come within 20 pixels of this control's edge; the position is
            // converted to screen coordinates before it is assigned.
            this.mProfileStatus.BringToFront();
            this.mProfileStatus.mLatitude.Text = string.Format("{0:0.000}°", latitude);
            this.mProfileStatus.mLongitude.Text = string.Format("{0:0.000}°", longitude);
            this.mProfileStatus.mAltitude.Text = string.Format("{0:0.00} {1}", UserConfiguration.Elevation(positionInformation.mDataPoint.Altitude), UserConfiguration.AltitudeUnits);
            this.mProfileStatus.mGrade.Text = string.Format("{0:0.00} %", grade);
            this.mProfileStatus.mDistance.Text = string.Format("{0:0.00} {1}", UserConfiguration.Distance(positionInformation.mDataPoint.Distance), UserConfiguration.DistanceUnits);
            // Only the time of day is shown, as hours, minutes and seconds.
            this.mProfileStatus.mTime.Text = string.Format("{0:00}:{1:00}:{2:00}", positionInformation.mDataPoint.Time.Hour, positionInformation.mDataPoint.Time.Minute, positionInformation.mDataPoint.Time.Second);
                    
            Point position = new Point(location.X + 15, 15);
            if ((position.X + this.mProfileStatus.Width + 20) > this.Width)
            {
                position = new Point(location.X - 15 - this.mProfileStatus.Width, 15);
            }

            this.mProfileStatus.Location = this.PointToScreen(position);
            this.mProfileStatus.Show();
            this.mProfileStatus.Refresh();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);

            // The popup is not held in components, so it is disposed separately here.
            mProfileStatus.Dispose();
        }

        private void InitializeComponent()
        {
            this.components = new Container();

            this.AutoScaleMode = AutoScaleMode.Font;
            this.Paint += new PaintEventHandler(this.OnPaint);
        }
    }
}
