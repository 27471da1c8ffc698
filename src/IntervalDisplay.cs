/*
 * A Windows Forms control that shows a training plan as a row of interval segments scaled to its
 * width. While in editing mode, the user builds or changes the plan by drag-and-drop and a context
 * menu; while not editing, the control plots live ride samples over the plan. Segments live in
 * mIntervals, which is the same list object as the base class's mSegments, and AddInterval and
 * InsertInterval both finish with UpdateSegments, which recomputes total time, segment widths and
 * every plotted point. Plans are read from XML by LoadFile and written by SaveToFile, which
 * reloads the written file to check it. Live samples arrive through UpdateDisplay, are stored in
 * mSycleData and turned into screen points by UpdatePoints, and OnPaint draws everything in a
 * fixed layering order.
 */
using System;
using System.Drawing;
using System.IO;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml;
using System.Collections.ObjectModel;
using System.Drawing.Drawing2D;

namespace Ixtezo.Sycle
{
    /// <summary>
    /// Adds interval-specific layout, file loading and saving, live plotting and editing handlers
    /// on top of BaseDisplay, which owns the segment list, the stored samples, the plotted point
    /// lists and the editing flag that these methods check.
    /// </summary>
    class IntervalDisplay : BaseDisplay
    {
        /// <summary>
        /// Indexes into mLabelLocations, so each on-screen label keeps its last drawn rectangle in
        /// a fixed slot; the seven members match the seven rectangles allocated below.
        /// </summary>
        private enum LabelLocations
        {
            FTP,
            LTHR,
            Heart,
            RRInterval,
            Cadence,
            Power,
            Speed
        }

        /// <summary>
        /// Vertical scales in pixels, applied as Height minus scale times value over 100, so for
        /// power and heart rate the scale is the pixel height of 100 percent; speed is the
        /// exception and is multiplied by its scale directly.
        /// </summary>
        private float mPowerScale;
        private float mCadenceScale;
        private float mHeartRateScale;
        private float mRRIntervalScale;
        private float mSpeedScale;

        /// <summary>
        /// Sum of all segment widths from UpdateSegments; sample x positions are
        /// mTotalIntervalWidth / mTotalTime times elapsed seconds.
        /// </summary>
        private float mTotalIntervalWidth;

        /// <summary>
        /// Seconds already spent in, and still left in, the segment containing the current elapsed
        /// time, refreshed by UpdateIntervalTime on each sample and shown by DrawRemainingTime.
        /// </summary>
        private int mElapsedIntervalTime;
        private int mRemainingIntervalTime;
        /// <summary>
        /// Widest time text drawn to the right of the progress line, in pixels, measured during
        /// paint and used by UpdateDisplay to widen the invalidated area.
        /// </summary>
        private int mRemainingTimeWidth;

        /// <summary>
        /// Typed alias of the base mSegments list; both names refer to the same object, so changes
        /// here are what the base class sees.
        /// </summary>
        private IntervalSegmentList mIntervals;
        /// <summary>
        /// Total plan length in seconds; zero when there are no segments.
        /// </summary>
        private float mTotalTime;

        /// <summary>
        /// Target heart-rate bound lines, filled only for heart-rate interval training and drawn
        /// under the data in OnPaint.
        /// </summary>
        protected List<PointF> mLowerHeartRatePoints;
        protected List<PointF> mUpperHeartRatePoints;

        private IContainer components;

        /// <summary>
        /// Version tags for the native training file; mCurrentFileVersion is set while loading and
        /// decides, per Interval element, whether the value is read from "power" or "target", so it
        /// must be set before any interval node is processed.
        /// </summary>
        string mVersion_0_0 = "0.0";
        string mVersion_1_0 = "1.0";
        string mCurrentFileVersion = "";

        /// <summary>
        /// Last drawn label rectangles, used by DrawThresholds and DrawLabel to push overlapping
        /// labels apart.
        /// </summary>
        RectangleF[] mLabelLocations = new RectangleF[7];

        /// <summary>
        /// Builds the Edit and Delete menu at positions 0 and 1; OnContextMenuPopup relies on Edit
        /// being item 0.
        /// </summary>
        public IntervalDisplay()
        {
            // create our context menu
            mMenu = new ContextMenu();
            mMenu.MenuItems.Add("Edit", new EventHandler(OnEdit));
            mMenu.MenuItems.Add("Delete", new EventHandler(OnDelete));
            mMenu.Popup += new EventHandler(OnContextMenuPopup);

            // The base class owns mSegments; storing the same instance in mIntervals gives this
            // class typed access without a second list to keep in step.
            mSegments = new IntervalSegmentList();
            mIntervals = (IntervalSegmentList) mSegments;

            mTotalTime = 0.0f;

            mLowerHeartRatePoints = new List<PointF>();
            mUpperHeartRatePoints = new List<PointF>();

            // Last, because its ResumeLayout may autoscale the control, and the size handler
            // reads the lists above.
            InitializeComponent();
        }

		/// <summary>
		/// Derives the vertical scales and the two threshold lines from the control size, the
		/// training type and the static IntervalSegment.mMaximumPercent. Example for power
		/// training: Height 400, HeightRestriction 40 and maximum 150 give mPowerScale = 360 / 1.5
		/// = 240, so the FTP line (100 percent) sits at y = 400 - 240 = 160 and a 150 percent
		/// segment reaches y = 40.
		/// </summary>
		internal override void SetPlotScaling ()
		{
            // A zero-sized control, for example before first layout, leaves all scales unchanged.
            if (this.Height > 0 && this.Width > 0)
            {
                if (mTrainingType == TrainingType.PowerInterval || mTrainingType == TrainingType.HeartRateMaximumMeasurement)
                {
                    // Scaling by the highest segment percentage keeps the tallest segment exactly
                    // HeightRestriction pixels below the top, however high the plan goes.
                    mPowerScale = (this.Height - IntervalSegment.HeightRestriction) / (IntervalSegment.mMaximumPercent / 100.0f);
                }
                else
                {
                    // For other training types, Height / 2 is integer division, so 100 percent
                    // power sits at half height, rounded down for odd heights.
                    mPowerScale = this.Height / 2;
                }

                if (mTrainingType == TrainingType.HeartRateInterval)
                {
                    mHeartRateScale = (this.Height - IntervalSegment.HeightRestriction) / (IntervalSegment.mMaximumPercent / 100.0f);
                }
                else
                {
                    mHeartRateScale = this.Height / 2;
                }

                // Integer divisions: with Height 400 these give 20, 40 and 8 pixels, so a cadence
                // of 100 plots 40 pixels above the bottom and a speed of 10 plots 80 pixels up.
                mRRIntervalScale = this.Height / 20;
                mCadenceScale = this.Height / 10;
                mSpeedScale = this.Height / 50;

                // The FTP line is drawn at 100 percent of the power scale across the full width.
                mFtpPowerPoints[0] = new PointF(0.0f, this.Height - mPowerScale);
                mFtpPowerPoints[1] = new PointF(this.Width, this.Height - mPowerScale);

                // LTHR as a truncated percentage of maximum heart rate: LTHR 170 and maximum 190
                // give 89.47, stored as 89.
                ushort lthrPercent = (ushort)(UserConfiguration.GetConfiguration().mLTHR * 1.0f / UserConfiguration.GetConfiguration().mMaxHeartRate * 100.0f);
                // The line is placed at that percentage on the heart-rate scale; with
                // mHeartRateScale 200 and Height 400 it lands at y = 400 - 178 = 222.
                mMaxHeartRatePoints[0] = new PointF(0.0f, this.Height - mHeartRateScale * lthrPercent / 100.0f);
                mMaxHeartRatePoints[1] = new PointF(this.Width, this.Height - mHeartRateScale * lthrPercent / 100.0f);
            }
		}

        #region Public methods
        /// <summary>
        /// Drops the heart-rate bound lines this class adds, then lets the base clear its own
        /// state.
        /// </summary>
        public override void ClearDisplay()
		{
            mLowerHeartRatePoints.Clear();
            mUpperHeartRatePoints.Clear();

            base.ClearDisplay();
		}

        /// <summary>
        /// Appends a segment; only allowed in editing mode, otherwise throws. The static maximum is
        /// raised first and the segment gets this control's height, then UpdateSegments recomputes
        /// widths and points for the whole plan.
        /// </summary>
        public void AddInterval(IntervalSegment interval)
        {
            if (!Editing)
            {
                throw new Exception("Can only add intervals while editing.");
            }

            // Can only raise the shared maximum, never lower it, so adding a segment is cheap;
            // edits and deletes call the full recount instead.
            UpdateMaximumPercent(interval);

            interval.mParent = this;
            mIntervals.Add(interval);
			UpdateSegments ();
        }

        /// <summary>
        /// Places a segment directly before or after an existing one. Only allowed in editing mode,
        /// otherwise throws.
        /// </summary>
        public void InsertInterval(IntervalSegment reference, IntervalSegment interval, InsertionType insertionType)
        {
            if (!Editing)
            {
                throw new Exception("Can only add intervals while editing.");
            }

            // Matches by reference, and only the first occurrence is used. If reference is not in
            // the list, nothing is inserted, but the maximum and parent below are still updated.
            for (int i = 0; i < mIntervals.Count; i++)
            {
                if (mIntervals[i] == reference)
                {
                    if (insertionType == InsertionType.Before)
                    {
                        mIntervals.Insert(i, interval);
                        break;
                    }
                    else
                    {
                        mIntervals.Insert(i + 1, interval);
                        break;
                    }
                }
            }

            UpdateMaximumPercent(interval);

            interval.mParent = this;
			UpdateSegments ();
        }

        /// <summary>
        /// Returns the segment whose time span contains time, walking the cumulative durations. A
        /// time exactly on a boundary belongs to the earlier segment: with durations 60 and 120,
        /// time 60 returns the first, 61 returns the second, and anything above 180 returns null.
        /// </summary>
        internal IntervalSegment GetInterval(double time)
        {
            float elapsed = 0;

            foreach (IntervalSegment i in Intervals)
            {
                if (time > (elapsed + i.Time))
                {
                    elapsed += i.Time;
                }
                else
                {
                    return i;
                }
            }

            return null;
        }
        #endregion

        /// <summary>
        /// Widens the static IntervalSegment.mMaximumPercent to cover one segment's begin and end
        /// percentages; that value is shared by every segment and drives SetPlotScaling.
        /// </summary>
        private void UpdateMaximumPercent(IntervalSegment interval)
        {
            // reset the maximum percent if neccessary
            ushort maximumPercent = IntervalSegment.mMaximumPercent;
            // Example: a maximum of 120 and a ramp from 100 to 140 leave 140.
            maximumPercent = maximumPercent > interval.PercentBegin ? maximumPercent : interval.PercentBegin;
            maximumPercent = maximumPercent > interval.PercentEnd ? maximumPercent : interval.PercentEnd;

            IntervalSegment.mMaximumPercent = maximumPercent;

            // Segments need the control height to lay out their own points.
            interval.Height = this.Height;
        }

        /// <summary>
        /// Recomputes the shared maximum from scratch over all segments, so it can also drop after
        /// an edit or delete; with no segments it becomes 0.
        /// </summary>
        private void UpdateMaximumPercent()
        {
            // figure out the maximum percentage of all the segments
            ushort maximumPercent = 0;

            for (int i=0; i<mIntervals.Count; i++)
            {
                maximumPercent = maximumPercent > mIntervals[i].PercentBegin ? maximumPercent : mIntervals[i].PercentBegin;
                maximumPercent = maximumPercent > mIntervals[i].PercentEnd ? maximumPercent : mIntervals[i].PercentEnd;
            }

            IntervalSegment.mMaximumPercent = maximumPercent;
        }

        /// <summary>
        /// Relays out the whole plan and replays every stored sample. Total time is summed first
        /// because each segment width depends on it; then every point list is rebuilt from
        /// mSycleData. Because UpdatePoints also advances mSamples and the rolling sample slots,
        /// the replay passes through the same smoothing path as live data.
        /// </summary>
        public override void UpdateSegments()
        {   
            // update the segment list parameters
            mTotalTime = 0.0f;

            foreach (IntervalSegment i in mIntervals)
            {
                mTotalTime += i.Time;
            }

            // update the segment time parameters
            mTotalIntervalWidth = 0;

            // Example: Width 600 and a total of 1200 seconds give 0.5 px/s, so a 300 second
            // segment is 150 pixels wide. With no segments this divides by zero, but the loop
            // below then has nothing to size.
            float pixelsPerSecond = this.Width / mTotalTime;
            foreach (IntervalSegment i in mIntervals)
            {
                i.Height = this.Height;
                // Widths come from time, and segments are painted left to right by summing these
                // widths in OnPaint.
                i.Width = i.Time * pixelsPerSecond;

                mTotalIntervalWidth += i.Width;

                i.UpdatePoints();
            }

            // remove the old line plots
            mLowerHeartRatePoints = new List<PointF>();
            mUpperHeartRatePoints = new List<PointF>();

            // New lists replace the old ones rather than clearing them, so a paint already holding
            // the previous lists is not affected by the rebuild.
            mHeartRatePoints = new List<PointF>();
            mHeartRRIntervalPoints = new List<PointF>();
            mCadencePoints = new List<PointF>();
            mSpeedPoints = new List<PointF>();
            mPowerPoints = new List<PointF>();

            // create the line plot again with the new offsets
            lock (mSycleData)
            {
                // Held under the same lock UpdateDisplay uses when appending, so no sample is
                // added halfway through the replay.
                foreach (SycleData data in mSycleData)
                {
                    UpdatePoints(data);
                }
            }
        }

        /// <summary>
        /// Feeds one live sample in; only allowed when not editing, otherwise throws. It updates
        /// the current readings and interval timing, stores the sample, adds its plot points, and
        /// then invalidates only the area from the left edge to the sample's x position plus room
        /// for the time labels, together with the status area, instead of repainting the whole
        /// control.
        /// </summary>
        public void UpdateDisplay(SycleData sycleData)
        {
            if (Editing)
            {
                throw new Exception("Display can only be updated with data while not editing.");
            }

            // copy the data to our own data structure
            // set the elapsed time based on samples
            lock (mCurrentCycleData)
            {
                // UpdateIntervalTime locks mCurrentCycleData again; the lock is re-entrant for the
                // same thread, so this nesting does not block.
                mCurrentCycleData.Update(sycleData);
                UpdateIntervalTime();
            }

            // store the current data
            lock (mSycleData)
            {
                // Kept so that UpdateSegments can rebuild all points after a relayout and OnPaint
                // can find the latest elapsed time.
                mSycleData.Add(sycleData);
            }

            // update the end
            UpdatePoints(sycleData);

            // update the current section by invalidating the rectangle 
            this.Invalidate(new Rectangle(0, 0, (int)((this.Width / mTotalTime) * sycleData.mElapsedTime) + mRemainingTimeWidth + mRemainingTimeWidth, this.Height));
            this.Invalidate(mStatusRectangle);
        }

        /// <summary>
        /// Finds the segment holding the current elapsed time by accumulating durations. Example:
        /// durations 60 and 120 with 100 seconds elapsed: the running sum 60 is not past 100, 180
        /// is, so 80 seconds remain and 40 have passed in that segment. Past the end of the plan,
        /// both fields keep their previous values.
        /// </summary>
        private void UpdateIntervalTime()
        {
            double currentElapsed;

            // Copies the elapsed time out first so the interval list is walked without holding the
            // sample lock.
            lock (mCurrentCycleData)
            {
                currentElapsed = mCurrentCycleData.mElapsedTime;
            }

            lock (mIntervals)
            {
                double elapsedIntervalTime = 0;

                foreach (IntervalSegment i in mIntervals)
                {
                    elapsedIntervalTime += i.Time;
                    if (elapsedIntervalTime > currentElapsed)
                    {
                        // Both results are truncated to whole seconds for display.
                        mRemainingIntervalTime = (int)(elapsedIntervalTime - currentElapsed);
                        mElapsedIntervalTime = (int)(i.Time - mRemainingIntervalTime);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Turns one sample into one point on each plotted line. Heart rate, RR interval, cadence
        /// and power go into alternating slots chosen by mSamples % 2 and are summed over
        /// SampleSize entries, then halved, which smooths the lines; speed is plotted raw.
        /// </summary>
        protected override void UpdatePoints(SycleData sycleData)
        {
            mSamples++;

            float heartRate;
            float heartRRInterval;
            float cadence;
            float speed;
            float power;

            lock (sycleData)
            {
                // The sample is locked while its fields are read, since the same object may still
                // be written elsewhere.
                mHeartRateSamples[mSamples % 2] = sycleData.mHeartRate;
                mHeartRRIntervalSamples[mSamples % 2] = sycleData.mHeartRRInterval;
                mCadenceSamples[mSamples % 2] = sycleData.mCadence;
                mPowerSamples[mSamples % 2] = (float)sycleData.mPowerPercentOfFtp;

                speed = (float)sycleData.mSpeed;
            }

            heartRate = 0;
            heartRRInterval = 0;
            cadence = 0;
            power = 0;

            for (int i = 0; i < SampleSize; i++)
            {
                heartRate += mHeartRateSamples[i];
                heartRRInterval += mHeartRRIntervalSamples[i];
                cadence += mCadenceSamples[i];
                power += mPowerSamples[i];
            }

            // Halving turns the sum of the two alternating slots into their mean.
            heartRate /= 2;
            heartRRInterval /= 2;
            cadence /= 2;
            power /= 2;

            // create the new data for plotting
            float x = 0.0f;

            lock (mSycleData)
            {
                // Uses the summed segment width rather than Width, so points line up with the
                // painted segments. Example: width 600, 1200 s total and 300 s elapsed give x =
                // 150.
                x = (float)((mTotalIntervalWidth / mTotalTime) * sycleData.mElapsedTime);
            }

            if (mTrainingType == TrainingType.HeartRateInterval)
            {
                lock (mSycleData)
                {
                    // Target bounds are stored as percentages of maximum heart rate and are scaled
                    // like the heart-rate line.
                    mLowerHeartRatePoints.Add(new PointF(x, this.Height - mHeartRateScale * sycleData.mMinimumHeartRateTarget / 100));
                    mUpperHeartRatePoints.Add(new PointF(x, this.Height - mHeartRateScale * sycleData.mMaximumHeartRateTarget / 100));
                }
            }

            // Converts beats per minute to percent of maximum heart rate: 150 bpm with a maximum
            // of 200 gives 75, plotted 0.75 times mHeartRateScale above the bottom.
            heartRate /= UserConfiguration.GetConfiguration().mMaxHeartRate;
            heartRate *= 100;

            mHeartRatePoints.Add(new PointF(x, this.Height - mHeartRateScale * heartRate / 100));
            mHeartRRIntervalPoints.Add(new PointF(x, this.Height - mRRIntervalScale * heartRRInterval / 100));
            mCadencePoints.Add(new PointF(x, this.Height - mCadenceScale * cadence / 100));
            // Speed is multiplied by its scale directly, not divided by 100 like the other values.
            mSpeedPoints.Add(new PointF(x, this.Height - speed * mSpeedScale));
            mPowerPoints.Add(new PointF(x, this.Height - mPowerScale * power / 100));
        }

        /// <summary>
        /// Replaces the current plan with one read from fileName; only allowed in editing mode,
        /// otherwise throws. The list and the shared maximum are reset first, so segments added
        /// while parsing start from zero, then scaling is redone and the control repainted. The
        /// returned type is whatever the parser left in mTrainingType.
        /// </summary>
        internal TrainingType LoadFile(string fileName)
        {
            if (!Editing)
            {
                throw new Exception("Can only open a training file while editing.");
            }

            // reset everything
            mIntervals.Clear();
            UpdateMaximumPercent();

            // The extension test is exact and case-sensitive; every other extension, including
            // upper-case ".ZWO", goes to the native parser.
            if (Path.GetExtension(fileName) == ".zwo")
            {
                ProcessZwiftFile(fileName);
            }
            else
            {
                ProcessSycleFile(fileName);
            }

            SetPlotScaling();
            this.Refresh();

            return mTrainingType;
        }

        /// <summary>
        /// Reads a .zwo XML workout as power training: the root workout_file contains a workout
        /// element, whose children are processed in order. Warmup and Cooldown become ramps,
        /// SteadyState becomes a flat segment, IntervalsT expands into repeated on/off pairs, and
        /// any other element name is skipped. An exception at any step is caught and discarded,
        /// leaving the segments added before the failure.
        /// </summary>
        private void ProcessZwiftFile(String fileName)
        {
            XmlDocument document;

            document = new XmlDocument();

            try
            {
                // The type and height restriction are set before any segment is added, because
                // AddInterval sizes segments against them.
                mTrainingType = TrainingType.PowerInterval;
                IntervalSegment.HeightRestriction = IntervalSegment.PowerHeightRestriction;

                document.Load(fileName);

                // now go through all the nodes
                XmlNode root = document.SelectSingleNode("workout_file");
                // Throws, and so ends the load silently, if either element is missing.
                XmlNode workoutNode = root.SelectSingleNode("workout");
                XmlNode intervalsNode = workoutNode.FirstChild;              

                // go through the intervals
                for (XmlNode node = intervalsNode; node != null; node = node.NextSibling)
                {
                    if (node.Name == "Warmup")
                    {
                        ProcessIntervalNodeZwiftRamp(node);
                    }
                    else if (node.Name == "SteadyState")
                    {
                        ProcessIntervalNodeZwift(node);
                    }
                    else if (node.Name == "Cooldown")
                    {
                        ProcessIntervalNodeZwiftRamp(node);
                    }
                    else if (node.Name == "IntervalsT")
                    {
                        ProcessIntervalNodeZwiftLoop(node);
                    }
                }

                // store the file name
                mFileName = fileName;
                // ClearDisplay runs with Editing briefly false, and editing mode is then restored
                // for the loaded plan.
                Editing = false;
                ClearDisplay();
                Editing = true;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Builds a ramp from Duration, PowerLow and PowerHigh, with power given as a fraction of
        /// FTP and time in whole seconds.
        /// </summary>
        private void ProcessIntervalNodeZwiftRamp(XmlNode node)
        {
            string time = node.Attributes["Duration"].Value;
            string powerLowPercent = node.Attributes["PowerLow"].Value;
            string powerHighPercent = node.Attributes["PowerHigh"].Value;

            // Fraction to percent, truncated: 0.755 becomes 75. Decimal keeps 1.15 at 115, where
            // double arithmetic gives 114.99... and so 114.
            ushort lowPercent = (ushort)(decimal.Parse(powerLowPercent) * 100);
            ushort highPercent = (ushort)(decimal.Parse(powerHighPercent) * 100);

            // Orders the two values so that Warmup always ramps up and Cooldown always ramps down,
            // whichever way round the file gives them. Example: PowerLow 0.75 and PowerHigh 0.5
            // become 50 and 75.
            if (highPercent < lowPercent)
            {
                ushort tmp = lowPercent;
                lowPercent = highPercent;
                highPercent = tmp;
            }

            IntervalSegment interval = null;

            // The three-argument Create takes begin percent, end percent and time.
            if (node.Name == "Warmup")
            {
                interval = IntervalSegment.Create(lowPercent, highPercent, ushort.Parse(time));
            }
            else
            {
                interval = IntervalSegment.Create(highPercent, lowPercent, ushort.Parse(time));
            }

            AddInterval(interval);
        }

        /// <summary>
        /// A flat segment: Power 0.9 with Duration 300 becomes 90 percent for 300 seconds,
        /// truncated the same way as the ramps.
        /// </summary>
        private void ProcessIntervalNodeZwift(XmlNode node)
        {
            string time = node.Attributes["Duration"].Value;
            string powerPercent = node.Attributes["Power"].Value;

            IntervalSegment interval = IntervalSegment.Create((ushort)(decimal.Parse(powerPercent) * 100), ushort.Parse(time));
            AddInterval(interval);
        }

        /// <summary>
        /// Expands an on/off repeat into individual segments in order, so Repeat 3 adds six
        /// segments alternating on and off; a repeat of 0 or less adds none. The attributes are
        /// read once, but the values are parsed again on each pass.
        /// </summary>
        private void ProcessIntervalNodeZwiftLoop(XmlNode node)
        {
            int repeat = int.Parse(node.Attributes["Repeat"].Value);
            string onTime = node.Attributes["OnDuration"].Value;
            string onPower = node.Attributes["OnPower"].Value;
            string offTime = node.Attributes["OffDuration"].Value;
            string offPower = node.Attributes["OffPower"].Value;

            for (int i = 0; i < repeat; i++)
            {
                // do the on interval
                IntervalSegment interval = IntervalSegment.Create((ushort)(decimal.Parse(onPower) * 100), ushort.Parse(onTime));
                AddInterval(interval);

                // do the off interval
                interval = IntervalSegment.Create((ushort)(decimal.Parse(offPower) * 100), ushort.Parse(offTime));
                AddInterval(interval);
            }
        }

        /// <summary>
        /// Reads the native training XML: the root Sycle.Training, an optional version attribute, a
        /// Type element for version 1.0, and an Intervals element whose Interval and Loop children
        /// are expanded in order. Any exception during loading or parsing is caught and discarded,
        /// leaving the segments added before the failure.
        /// </summary>
        private void ProcessSycleFile(String fileName)
        {
            XmlDocument document;

            document = new XmlDocument();

            try
            {
                // load the document
                document.Load(fileName);

                // check the version
                XmlNode root = document.SelectSingleNode("Sycle.Training");

                // A missing version attribute throws here and is treated as version 0.0 power
                // training.
                try
                {
                    mCurrentFileVersion = root.Attributes["version"].Value;
                }
                catch (Exception)
                {
                    // Any other version string, including "0.0" given explicitly, keeps the
                    // mTrainingType already set.
                    mCurrentFileVersion = mVersion_0_0;
                    mTrainingType = TrainingType.PowerInterval;
                }

                if (mCurrentFileVersion == mVersion_1_0)
                {
                    // determine the type
                    XmlNode trainingTypeNode = root.SelectSingleNode("Type");
                    // The Type text must be a TrainingType member name, such as one produced by
                    // ToString in SaveToFile.
                    mTrainingType = (TrainingType)Enum.Parse(mTrainingType.GetType(), trainingTypeNode.InnerText);
                }

                // Every type other than power interval uses the heart-rate height restriction.
                if (mTrainingType == TrainingType.PowerInterval)
                {
                    IntervalSegment.HeightRestriction = IntervalSegment.PowerHeightRestriction;
                }
                else
                {
                    IntervalSegment.HeightRestriction = IntervalSegment.HeartRateHeightRestriction;
                }

                // now go through all the nodes
                root = root.SelectSingleNode("Intervals");
                // Children other than Interval and Loop, such as comments or whitespace nodes, are
                // skipped by the name checks below.
                XmlNode intervalsNode = root.FirstChild;

                // go through the intervals
                for (XmlNode node = intervalsNode; node != null; node = node.NextSibling)
                {
                    if (node.Name == "Interval")
                    {
                        ProcessIntervalNode(node);
                    }
                    else if (node.Name == "Loop")
                    {
                        ProcessLoopNode(node);
                    }
                }

                // store the file name
                mFileName = fileName;
                Editing = false;
                ClearDisplay();
                Editing = true;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Reads one Interval element. The target holds one percentage for a flat segment or
        /// "begin,end" for a ramp, for example target "80,120" with time "300", and version 0.0
        /// files store it under "power" instead.
        /// </summary>
        private void ProcessIntervalNode(XmlNode node)
        {
            string[] targetValues;

            if (mCurrentFileVersion == mVersion_0_0)
            {
                targetValues = node.Attributes["power"].Value.Split(',');
            }
            else
            {
                targetValues = node.Attributes["target"].Value.Split(',');
            }

            string time = node.Attributes["time"].Value;

            // create the interval
            IntervalSegment interval = IntervalSegment.Create(ushort.Parse(targetValues[0]),
                                        targetValues.Length == 1 ? ushort.Parse(targetValues[0]) :
                                        ushort.Parse(targetValues[1]), ushort.Parse(time));
            // Each segment goes through AddInterval, so the editing check and the shared maximum
            // apply as for user edits.
            AddInterval(interval);
        }

        /// <summary>
        /// Expands a Loop element count times, recursing into nested loops, so the nesting is
        /// flattened into a plain list; TrySave finds the repeats again when saving. A count of 0
        /// adds nothing.
        /// </summary>
        private void ProcessLoopNode(XmlNode node)
        {
            // get the number of iterations
            int count = int.Parse(node.Attributes["count"].Value);

            for (int i = 0; i < count; i++)
            {
                for (XmlNode childNode = node.FirstChild; childNode != null; childNode = childNode.NextSibling)
                {
                    if (childNode.Name == "Interval")
                    {
                        ProcessIntervalNode(childNode);
                    }
                    else if (childNode.Name == "Loop")
                    {
                        ProcessLoopNode(childNode);
                    }
                }
            }
        }

        /// <summary>
        /// True when both lists have the same length and each pair matches in begin percent, end
        /// percent and time; a length mismatch, including an empty second list, returns false.
        /// </summary>
        private bool Compare(List<IntervalSegment> list1, List<IntervalSegment> list2)
        {
            // we don't have enough
            if (list1.Count != list2.Count)
            {
                return false;
            }

            // compare
            for (int i = 0; i < list1.Count; i++)
            {
                if (list1[i].PercentBegin != list2[i].PercentBegin ||
                    list1[i].PercentEnd != list2[i].PercentEnd ||
                    list1[i].Time != list2[i].Time)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Copies count consecutive segments starting at offset, always reading from mIntervals;
        /// the caller keeps offset plus count within the list.
        /// </summary>
        private List<IntervalSegment> GetIntervals(IntervalSegmentList intervals, int offset, int count)
        {
            List<IntervalSegment> list = new List<IntervalSegment>();

            int index = offset;
            while (list.Count < count)
            {
                list.Add(mIntervals[index]);
                index++;
            }

            return list;
        }

        /// <summary>
        /// Writes the segments under intervalsNode, compressing runs of an identical block of two
        /// or more segments into Loop elements. At each position, block sizes are tried from 2
        /// upward; for each size, the following blocks are compared with the first one until one
        /// differs. Example A B A B C: the block [A,B] matches once more, so a Loop with count 2 is
        /// written, the position jumps to C, and C is written alone. Ramps at the current position
        /// are always written singly, and a lone repeated segment (A A) is never grouped.
        /// </summary>
        private void TrySave(XmlNode intervalsNode)
        {
            List<IntervalSegment> loopIntervals1 = new List<IntervalSegment>();
            List<IntervalSegment> loopIntervals2 = new List<IntervalSegment>();

            int loopCount = 1;

            for (int current = 0; current < mIntervals.Count; )
            {
                // check if the current is a ramp segment
                if (mIntervals[current].IsRampUp || mIntervals[current].IsRampDown)
                {
                    // A ramp starting at the current position is never the first segment of a
                    // loop; it can still appear inside a block that starts with a flat segment.
                    SaveInterval(intervalsNode, mIntervals[current]);
                    current++;
                    continue;
                }

                // Block sizes start at 2; loopCount counts how many times the first block appears
                // in a row.
                int range = 2;
                loopCount = 1;

                // The strict comparison means a block is tried only if at least one segment
                // follows it, so A B A B with four segments can still use size 2 because 0 + 2 <
                // 4.
                for (; (current + range) < mIntervals.Count; range++)
                {
                    // start with a test segment size of two
                    loopIntervals1 = GetIntervals(mIntervals, current, range);

                    // loop counts block lengths past current: the first comparison is with the
                    // block right after the first one.
                    int loop = 1;

                    while (true)
                    {
                        // When there are not enough segments left for a full block, an empty list
                        // is compared, which never matches and so ends the run.
                        if (current + (loop * range) + range <= mIntervals.Count)
                        {
                            loopIntervals2 = GetIntervals(mIntervals, current + (loop * range), range);
                        }
                        else
                        {
                            loopIntervals2.Clear();
                        }

                        // Consecutive matches extend the run: for A B A B A B, size 2 matches
                        // twice and loopCount reaches 3.
                        if (Compare(loopIntervals1, loopIntervals2))
                        {
                            loopCount++;
                        }
                        else
                        {
                            // we found the end of a loop
                            if (loopCount > 1)
                            {
                                // The run ends: the block is written once with the repeat count,
                                // and the position skips every covered segment.
                                SaveInterval(intervalsNode, loopIntervals1, loopCount);
                                current += (loopIntervals1.Count * loopCount);
                                loopCount = 1;
                                // Set to 1 so the range++ in the for header restarts the search at
                                // size 2 from the new position.
                                range = 1;
                            }

                            // we need to clean the intervals and exit the while loop
                            loopIntervals1.Clear();
                            loopIntervals2.Clear();

                            // Leaves the comparison loop; the for loop then tries the next block
                            // size, or the next start position after a loop was written.
                            break;
                        }

                        loop++;
                    }
                }

                // No loop found at this position: write one segment and move on. After a loop was
                // written, loopCount is back to 1, so this also writes the segment at the new
                // position once the size search runs out.
                if (loopCount == 1 && current < mIntervals.Count)
                {
                    SaveInterval(intervalsNode, mIntervals[current]);
                    current++;
                }
            }
        }

        /// <summary>
        /// Writes a Loop element with a count attribute and one Interval child per block segment,
        /// in order.
        /// </summary>
        private void SaveInterval(XmlNode intervalsNode, List<IntervalSegment> intervals, int count)
        {
            XmlNode loopNode = intervalsNode.OwnerDocument.CreateElement("Loop");
            intervalsNode.AppendChild(loopNode);

            XmlAttribute countAttribute = intervalsNode.OwnerDocument.CreateAttribute("count");
            countAttribute.Value = string.Format("{0}", count);
            loopNode.Attributes.Append(countAttribute);

            foreach (IntervalSegment interval in intervals)
            {
                SaveInterval(loopNode, interval);
            }
        }

        /// <summary>
        /// Writes one Interval element; flat segments get a single target value and ramps
        /// "begin,end", matching what ProcessIntervalNode reads.
        /// </summary>
        private void SaveInterval(XmlNode intervalsNode, IntervalSegment interval)
        {
            XmlNode element = intervalsNode.OwnerDocument.CreateElement("Interval");
            intervalsNode.AppendChild(element);

            XmlAttribute attribute = intervalsNode.OwnerDocument.CreateAttribute("target");

            if (interval.PercentBegin == interval.PercentEnd)
            {
                attribute.Value = string.Format("{0}", interval.PercentBegin);
            }
            else
            {
                attribute.Value = string.Format("{0},{1}", interval.PercentBegin, interval.PercentEnd);
            }
            element.Attributes.Append(attribute);

            attribute = intervalsNode.OwnerDocument.CreateAttribute("time");
            attribute.Value = string.Format("{0}", interval.Time);
            element.Attributes.Append(attribute);
        }

        /// <summary>
        /// Writes the plan to a version 1.0 native file and checks it by loading it back; only
        /// allowed in editing mode, otherwise throws. If the reloaded segments differ from the ones
        /// held before saving, the file is rewritten as one Interval element per segment with no
        /// Loop grouping.
        /// </summary>
        internal void SaveToFile(TrainingType trainingType, string fileName)
        {
            if (!Editing)
            {
                throw new Exception("Can only save a training file while editing.");
            }

            // Forces the native extension: "plan" becomes "plan.sytrn", and "plan.xml" becomes
            // "plan.xml.sytrn".
            if (Path.GetExtension(fileName) != ".sytrn")
            {
                fileName += ".sytrn";
            }

            // save it out
            XmlDocument document = new XmlDocument();

            // Root, version attribute and Type element are written in the layout that
            // ProcessSycleFile reads for version 1.0.
            XmlNode root = document.CreateElement("Sycle.Training");

            XmlAttribute version = document.CreateAttribute("version");
            version.Value = mVersion_1_0;
            root.Attributes.Append(version);

            document.AppendChild(root);

            // save the type
            XmlNode trainingTypeNode = document.CreateElement("Type");
            trainingTypeNode.InnerText = trainingType.ToString();
            root.AppendChild(trainingTypeNode);

            XmlNode intervalsNode = document.CreateElement("Intervals");
            root.AppendChild(intervalsNode);

            TrySave(intervalsNode);
            
            document.Save(fileName);

            // now validate that the file we saved is the same as our local list
            List<IntervalSegment> savedIntervals = new List<IntervalSegment>();

            // A shallow copy of the current order, taken because LoadFile below clears mIntervals
            // and fills it with newly parsed segments.
            foreach (IntervalSegment i in mIntervals)
            {
                savedIntervals.Add(i);
            }

            // Replaces the segments in memory with those parsed from the file just written, so
            // after this call the control holds the reloaded plan.
            LoadFile(fileName);
            bool saveSuccessful = true;

            // Compares count, and then begin, end and time position by position; the loop stops at
            // the first mismatch.
            if (mIntervals.Count == savedIntervals.Count)
            {
                for (int i = 0; i < mIntervals.Count && saveSuccessful; i++)
                {
                    if (mIntervals[i].PercentBegin != savedIntervals[i].PercentBegin ||
                        mIntervals[i].PercentEnd != savedIntervals[i].PercentEnd ||
                        mIntervals[i].Time != savedIntervals[i].Time)
                    {
                        saveSuccessful = false;
                    }
                }
            }
            else
            {
                saveSuccessful = false;
            }

            if (!saveSuccessful)
            {
                // something went wrong... revert
                document = new XmlDocument();

                // The fallback document builds every element inline, without TrySave, so no loop
                // compression can be involved.
                root = document.CreateElement("Sycle.Training");
                document.AppendChild(root);

                intervalsNode = document.CreateElement("Intervals");
                root.AppendChild(intervalsNode);

                foreach (IntervalSegment i in mIntervals)
                {
                    XmlNode element = document.CreateElement("Interval");
                    intervalsNode.AppendChild(element);

                    XmlAttribute attribute = document.CreateAttribute("target");

                    if (i.PercentBegin == i.PercentEnd)
                    {
                        attribute.Value = string.Format("{0}", i.PercentBegin);
                    }
                    else
                    {
                        attribute.Value = string.Format("{0},{1}", i.PercentBegin, i.PercentEnd);
                    }
                    element.Attributes.Append(attribute);

                    attribute = document.CreateAttribute("time");
                    attribute.Value = string.Format("{0}", i.Time);
                    element.Attributes.Append(attribute);
                }

                document.Save(fileName);
            }

            // The stored name includes any extension added above.
            mFileName = fileName;
        }

        /// <summary>
        /// Replaces the plan with a generated step test; only allowed in editing mode, otherwise
        /// throws. It adds fifteen 60-second blue segments, then 120-second orange segments whose
        /// wattage rises in steps of 30 while the wattage is at most twice FTP. It leaves editing
        /// mode afterwards, unlike LoadFile.
        /// </summary>
        internal TrainingType CreateHeartRateMaxIntervals()
        {
            if (!Editing)
            {
                throw new Exception("Can only open a training file while editing.");
            }

            // reset everything
            mIntervals.Clear();
            UpdateMaximumPercent();

            mTrainingType = TrainingType.HeartRateMaximumMeasurement;

            ushort startPower = 100;

            // do the warm up at 100 watts for 15 minutes
            for (int interval = 0; mIntervals.Count < 15; interval++)
            {
                // Segment power is converted from watts to percent of FTP and truncated. With mFtp
                // 250: interval 0 is 100 W, or 40 percent; interval 1 is (ushort)103.33 = 103 W,
                // or 41 percent; interval 14 is 146 W, or 58 percent.
                IntervalSegment i = IntervalSegment.Create((ushort)(((ushort)(startPower + interval * 3.3333333333333335) * 100) / UserConfiguration.GetConfiguration().mFtp), 60f);
                i.OverrideColor(Color.Blue);
                AddInterval(i);
            }

            // do the heart rate max intervals at custom watts for 2 minutes
            for (int watts = 150; watts <= UserConfiguration.GetConfiguration().mFtp * 2; watts += 30)
            {
                // Example with mFtp 250: 150, 180 up to 480 watts, twelve segments, the first at
                // 60 percent.
                IntervalSegment i = IntervalSegment.Create((ushort)((watts * 100) / UserConfiguration.GetConfiguration().mFtp), 120f);
                i.OverrideColor(Color.Orange);
                AddInterval(i);
            }

            // Clears samples for the ride that follows; editing stays off so UpdateDisplay can
            // accept data.
            Editing = false;
            ClearDisplay();

            SetPlotScaling();
            this.Refresh();

            return mTrainingType;
        }

        #region Window event handlers
        /// <summary>
        /// Paints back to front: background, segments, threshold lines, the description or file
        /// name, the step-test note, cursor and countdown, then recorded data with the elapsed
        /// shading, lines and labels, and finally the stat and time readouts so they stay on top.
        /// </summary>
        private void OnPaint(object sender, PaintEventArgs e)
        {
            e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;

            // Only the unclipped layering order matters here; everything below draws over this
            // fill.
            e.Graphics.FillRectangle(Ui.mBackgroundBrush, new Rectangle(0, 0, Width, Height));

            // draw the segments
            float width = 0;

            // Each segment is offset by the summed widths of those before it, so the order in
            // mIntervals is the left-to-right order on screen.
            for (int i = 1; i < mIntervals.Count + 1; i++)
            {
                mIntervals[i - 1].PaintInterval(e.Graphics, new SizeF(width, 0.0f));
                width += mIntervals[i - 1].Width;
            }

            // draw the Thresholds
            DrawThresholds(e.Graphics);

            // A hovered segment's description, set by OnMouseMove, takes the top-left spot in
            // place of the file name.
            if (mSegmentDescription.Length > 0)
            {
                e.Graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
                e.Graphics.DrawString(mSegmentDescription, Ui.mSegmentDisplayFont, Ui.mSegmentFontBrush, new Point(0, 0));
            }
            else if (mFileName.Length > 0)
            {
                // The path is shortened to fit the control width before drawing.
                String tempString = PathShortener(mFileName, e.Graphics, Ui.mFileNameDisplayFont, this.Width);

                e.Graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
                e.Graphics.DrawString(tempString, Ui.mFileNameDisplayFont, Ui.mFileNameFontBrush, new Point(0, 0));
            }

            // Shown only for the generated step test, at a fixed position.
            if (mTrainingType == TrainingType.HeartRateMaximumMeasurement)
            {
                string heartrateMax = "15 minute warm up followed by 30 watt increasing\nefforts for 2 minutes until you can no longer peddle.\nAt the end the opportunity to save will be presented.";

                Point location = new Point(50, 150);
                e.Graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
                e.Graphics.DrawString(heartrateMax, Ui.mSegmentDisplayFont, Brushes.White, location);
            }

            if (mShowCursor)
            {
                DrawCursor(e.Graphics);
            }

            if (mCountDownEnabled)
            {
                DrawCountDown(e.Graphics);
            }

            // draw the data
            lock (mSycleData)
            {
                // Data drawing needs at least one stored sample, both for the elapsed shading and
                // for the latest elapsed time.
                if (mSycleData.Count > 0)
                {
                    // Shades from the left edge to the latest sample's x position, using the same
                    // mapping as UpdatePoints.
                    e.Graphics.FillRectangle(Ui.mTimeBrush, new Rectangle(0, 0, (int)((mTotalIntervalWidth / mTotalTime) * mSycleData[mSycleData.Count - 1].mElapsedTime), this.Height));

                    if (mHeartRatePoints.Count > 1)
                    {
                        // Bound lines need two points each, because DrawLines requires at least
                        // two.
                        if ((mTrainingType == TrainingType.HeartRateInterval))
                        {
                            if (mUpperHeartRatePoints.Count > 1)
                            {
                                e.Graphics.DrawLines(Ui.mHeartRateBoundsPen, mUpperHeartRatePoints.ToArray());
                            }

                            if (mLowerHeartRatePoints.Count > 1)
                            {
                                e.Graphics.DrawLines(Ui.mHeartRateBoundsPen, mLowerHeartRatePoints.ToArray());
                            }
                        }

                        // draw the latest stats on the chart
                        e.Graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;

                        // Resets every stored label rectangle so labels from the previous paint do
                        // not push this paint's labels aside.
                        for (int i = 0; i < mLabelLocations.Length; i++)
                        {
                            mLabelLocations[i].X = mLabelLocations[i].Y = mLabelLocations[i].Width = mLabelLocations[i].Height = 0.0f;
                        }

                        // Labels are placed in this order and each one avoids those placed before
                        // it, so heart rate keeps its natural spot and later labels shift right
                        // when needed. Heart rate is the only line drawn with a white outline.
                        DrawLabel(mHeartRatePoints, mCurrentCycleData.mHeartRate, ref mLabelLocations[(int)LabelLocations.Heart], e.Graphics, Ui.mHeartRatePen, Ui.mHeartRatePen.Brush, true);

                        // The RR line and label are drawn only when the configuration enables
                        // them.
                        if (UIConfiguration.GetConfiguration().mShowRRInterval)
                        {
                            DrawLabel(mHeartRRIntervalPoints, mCurrentCycleData.mHeartRRInterval, ref mLabelLocations[(int)LabelLocations.RRInterval], e.Graphics, Ui.mRRIntervalPen, Ui.mHeartRatePen.Brush, false);
                        }

                        DrawLabel(mCadencePoints, mCurrentCycleData.mCadence, ref mLabelLocations[(int)LabelLocations.Cadence], e.Graphics, Ui.mCadencePen, Ui.mCadencePen.Brush, false);
                        DrawLabel(mPowerPoints, (float)mCurrentCycleData.mPowerWatts, ref mLabelLocations[(int)LabelLocations.Power], e.Graphics, Ui.mPowerPen, Ui.mPowerPen.Brush, false);

                        float speed;

                        // Converted to the configured speed unit for the label only; the plotted
                        // line uses the raw value.
                        speed = (float)UserConfiguration.Speed(mCurrentCycleData.mSpeed);

                        DrawLabel(mSpeedPoints, speed, ref mLabelLocations[(int)LabelLocations.Speed], e.Graphics, Ui.mSpeedPen, Ui.mSpeedPen.Brush, false);
                    }
                }
            }

            // draw the status after data so it paints over
            DrawCurrentStats(e.Graphics);
            DrawRemainingTime(e.Graphics);
        }

        /// <summary>
        /// Draws the FTP and LTHR reference lines with centred labels; skipped while editing or
        /// while the training type is still its default value. The FTP line is omitted for
        /// heart-rate interval training.
        /// </summary>
        private void DrawThresholds(Graphics dc)
        {
            if (!mEditing && mTrainingType != default(TrainingType))
            {
                string thresholdText;
                SizeF size;
                PointF position;

                // ftp
                if (mTrainingType != TrainingType.HeartRateInterval)
                {
                    // Each line is split into two pieces, leaving a gap the width of the text in
                    // the middle.
                    thresholdText = string.Format("FTP: {0}", UserConfiguration.GetConfiguration().mFtp);
                    size = dc.MeasureString(thresholdText, Ui.mFileNameDisplayFont);

                    // The text sits 7 pixels above the line and is centred horizontally.
                    position = mFtpPowerPoints[0];
                    position.Y -= 7.0f;
                    position.X = (mFtpPowerPoints[0].X + mFtpPowerPoints[1].X) / 2.0f;
                    position.X -= size.Width / 2.0f;

                    // Recorded so that the LTHR label and the data labels can avoid it.
                    mLabelLocations[(int)LabelLocations.FTP] = new RectangleF(position, dc.MeasureString(thresholdText, Ui.mFileNameDisplayFont));

                    dc.DrawLine(Ui.mPowerPenThin, mFtpPowerPoints[0], new PointF(position.X, mFtpPowerPoints[0].Y));
                    dc.DrawLine(Ui.mPowerPenThin, new PointF(position.X + size.Width, mFtpPowerPoints[1].Y), mFtpPowerPoints[1]);

                    dc.DrawString(thresholdText, Ui.mFileNameDisplayFont, Ui.mPowerPen.Brush, mLabelLocations[(int)LabelLocations.FTP].Location);
                }

                // lthr
                thresholdText = string.Format("LTHR: {0}", UserConfiguration.GetConfiguration().mLTHR);
                size = dc.MeasureString(thresholdText, Ui.mFileNameDisplayFont);

                position = mMaxHeartRatePoints[0];
                position.Y -= 7.0f;
                position.X = (mMaxHeartRatePoints[0].X + mMaxHeartRatePoints[1].X) / 2.0f;
                position.X -= size.Width / 2.0f;

                mLabelLocations[(int)LabelLocations.LTHR] = new RectangleF(position, dc.MeasureString(thresholdText, Ui.mFileNameDisplayFont));

                // When the two threshold texts overlap, the LTHR text drops below the FTP text by
                // one text height; its line gap stays where it was.
                if (mLabelLocations[(int)LabelLocations.LTHR].IntersectsWith(mLabelLocations[(int)LabelLocations.FTP]))
                {
                    mLabelLocations[(int)LabelLocations.LTHR].Y += mLabelLocations[(int)LabelLocations.FTP].Height;
                }

                dc.DrawLine(Ui.mHeartRatePenThin, mMaxHeartRatePoints[0], new PointF(position.X, mMaxHeartRatePoints[0].Y));
                dc.DrawLine(Ui.mHeartRatePenThin, new PointF(position.X + size.Width, mMaxHeartRatePoints[1].Y), mMaxHeartRatePoints[1]);

                dc.DrawString(thresholdText, Ui.mFileNameDisplayFont, Ui.mHeartRatePen.Brush, mLabelLocations[(int)LabelLocations.LTHR].Location);
            }
        }

        /// <summary>
        /// Draws a line through data and labels its last point with value to two decimals, 7 pixels
        /// above that point. rect is the caller's own slot in mLabelLocations, so the label's final
        /// position is recorded there for the labels placed after it. The caller makes sure data
        /// has at least one point.
        /// </summary>
        private void DrawLabel(List<PointF> data, float value, ref RectangleF rect, Graphics dc, Pen pen, Brush brush, bool backgroundPen)
        {
            PointF point = data[data.Count - 1];
            point.Y -= 7.0f;

            string stringValue;

            stringValue = string.Format("{0:0.00}", value);

            rect = new RectangleF(point, dc.MeasureString(stringValue, Ui.mFileNameDisplayFont));

            // Repeated passes over all rectangles catch overlaps created by earlier shifts: a
            // label pushed past one rectangle can land on another earlier in the array.
            for (int j = 0; j < mLabelLocations.Length - 1; j++)
            {
                for (int k = 0; k < mLabelLocations.Length; k++)
                {
                    // Because rect aliases its own array slot, this skips comparing the label with
                    // itself.
                    if (!rect.Equals(mLabelLocations[k]))
                    {
                        if (rect.IntersectsWith(mLabelLocations[k]))
                        {
                            // Moves right past the overlapped label plus a 2 pixel gap; labels
                            // only ever move right.
                            rect.X += mLabelLocations[k].Width + 2;
                        }
                    }
                }
            }

            if (backgroundPen)
            {
                Pen whiteBackGroundPen = new Pen(Color.White, pen.Width + 2);
                dc.DrawLines(whiteBackGroundPen, data.ToArray());
                whiteBackGroundPen.Dispose();
            }

            dc.DrawLines(pen, data.ToArray());

            // The white box keeps the black text readable over lines and segments.
            dc.FillRectangle(Brushes.White, rect);
            dc.DrawString(stringValue, Ui.mFileNameDisplayFont, Brushes.Black, rect.Location);
        }

        /// <summary>
        /// Draws the speed, cadence, heart-rate and power readouts as rows 0 to 3 at the right
        /// edge, each with its icon flush right and its value just left of the icon. Nothing is
        /// drawn before the first sample.
        /// </summary>
        private void DrawCurrentStats(Graphics dc)
        {
            SycleData tempSycleData;
            
            lock (mSycleData)
            {
                if (mSycleData.Count == 0)
                {
                    return;
                }

                // Copies the current readings under the lock so drawing uses one consistent
                // snapshot.
                tempSycleData = new SycleData(mCurrentCycleData);
            }

            dc.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;

            // draw the speed
            int currentStatus = 0;
            Bitmap image = Properties.Resources.Speedometer;

            // The colour of each icon's top-left pixel is made transparent.
            image.MakeTransparent(image.GetPixel(0, 0));
            // Row offsets are multiples of the status font height; DrawRemainingTime continues at
            // rows 4 and 5.
            dc.DrawImage(image, new Point(this.Width - image.Width, Ui.mStatusDisplayFont.Height * currentStatus));

            string buffer = string.Format("{0:0.00}", UserConfiguration.Speed(tempSycleData.mSpeed));
            SizeF size = dc.MeasureString(buffer, Ui.mStatusDisplayFont);
            dc.DrawString(buffer, Ui.mStatusDisplayFont, Ui.mSpeedPen.Brush, new Point((int)(this.Width - size.Width - image.Width), Ui.mStatusDisplayFont.Height * currentStatus));
            currentStatus += 1;

            // draw the cadence
            image = Properties.Resources.Tachometer;
            image.MakeTransparent(image.GetPixel(0, 0));
            dc.DrawImage(image, new Point(this.Width - image.Width, Ui.mStatusDisplayFont.Height * currentStatus));

            buffer = string.Format("{0:0.00}", tempSycleData.mCadence);
            size = dc.MeasureString(buffer, Ui.mStatusDisplayFont);
            dc.DrawString(buffer, Ui.mStatusDisplayFont, Ui.mCadencePen.Brush, new Point((int)(this.Width - size.Width - image.Width), Ui.mStatusDisplayFont.Height * currentStatus));
            currentStatus += 1;

            // draw the heart rate
            image = Properties.Resources.Heart;
            image.MakeTransparent(image.GetPixel(0, 0));
            dc.DrawImage(image, new Point(this.Width - image.Width, Ui.mStatusDisplayFont.Height * currentStatus));

            buffer = string.Format("{0:0.00}", tempSycleData.mHeartRate);
            size = dc.MeasureString(buffer, Ui.mStatusDisplayFont);
            dc.DrawString(buffer, Ui.mStatusDisplayFont, Ui.mHeartRatePen.Brush, new Point((int)(this.Width - size.Width - image.Width), Ui.mStatusDisplayFont.Height * currentStatus));
            currentStatus += 1;

            // draw the power
            image = Properties.Resources.Lightning;
            image.MakeTransparent(image.GetPixel(0, 0));
            dc.DrawImage(image, new Point(this.Width - image.Width, Ui.mStatusDisplayFont.Height * currentStatus));

            buffer = string.Format("{0:0.00}", tempSycleData.mPowerWatts);
            size = dc.MeasureString(buffer, Ui.mStatusDisplayFont);
            dc.DrawString(buffer, Ui.mStatusDisplayFont, Ui.mPowerPen.Brush, new Point((int)(this.Width - size.Width - image.Width), Ui.mStatusDisplayFont.Height * currentStatus));
        }

        /// <summary>
        /// Draws four times around the progress line's x position: whole-session remaining and
        /// elapsed time on row 4, and current-segment remaining and elapsed time on row 5.
        /// Remaining times start at the line, elapsed times end at it. Also records the widest
        /// remaining-time text for UpdateDisplay's repaint area.
        /// </summary>
        private void DrawRemainingTime(Graphics dc)
        {
            SycleData tempSycleData;

            lock (mSycleData)
            {
                if (mSycleData.Count == 0)
                {
                    return;
                }

                tempSycleData = new SycleData(mCurrentCycleData);
            }

            // The progress x position comes from the full width and total time, which match the
            // summed segment widths up to rounding.
            int current = (int)((Width / mTotalTime) * mSycleData[mSycleData.Count - 1].mElapsedTime);

            // draw the remaining time for the entire session
            string buffer = Utils.FormatTime((int)(mTotalTime - tempSycleData.mElapsedTime));
            SizeF size = dc.MeasureString(buffer, Ui.mStatusDisplayFont);
            // A box as wide as the text and starting at the progress line, so the far-aligned text
            // begins right at the line.
            RectangleF rect = new RectangleF(current, Ui.mStatusDisplayFont.Height * 4, size.Width, size.Height);
            mRemainingTimeWidth = (int)size.Width;

            StringFormat format = new StringFormat()
            {
                Alignment = StringAlignment.Far
            };

            dc.DrawString(buffer, Ui.mStatusDisplayFont, Ui.mIntervalTimeBrush, rect, format);

            // draw the session elapsed time
            buffer = Utils.FormatTime((int)tempSycleData.mElapsedTime);
            size = dc.MeasureString(buffer, Ui.mStatusDisplayFont);

            dc.DrawString(buffer, Ui.mStatusDisplayFont, Ui.mIntervalTimeBrush, new Point((int)(current - size.Width), Ui.mStatusDisplayFont.Height * 4));

            // draw the remaining time for the current interval time
            buffer = Utils.FormatTime(mRemainingIntervalTime);
            size = dc.MeasureString(buffer, Ui.mStatusDisplayFont);

            // Keeps the wider of the two remaining-time texts, so the area UpdateDisplay repaints
            // covers both rows.
            mRemainingTimeWidth = mRemainingTimeWidth > (int)size.Width ? mRemainingTimeWidth : (int)size.Width;

            // The same box one row lower holds the segment's remaining time.
            rect.Y = Ui.mStatusDisplayFont.Height * 5;

            dc.DrawString(buffer, Ui.mStatusDisplayFont, Ui.mIntervalTimeBrush, rect, format);

            // draw the elapsed time for the current interval time
            buffer = Utils.FormatTime(mElapsedIntervalTime);
            size = dc.MeasureString(buffer, Ui.mStatusDisplayFont);

            // Elapsed texts are measured and placed so that they end at the progress line.
            dc.DrawString(buffer, Ui.mStatusDisplayFont, Ui.mIntervalTimeBrush, new Point((int)(current - size.Width), Ui.mStatusDisplayFont.Height * 5));
        }

        // track the mouse move
        protected override void OnMouseMove(MouseEventArgs e)
        {
            // GetSegment finds the segment under the pointer, or null between or outside segments.
            base.OnMouseMove(e);

            IntervalSegment segment = (IntervalSegment) GetSegment(e.Location);

            string description = String.Empty;

            if (segment != null)
            {
                TimeSpan time = new TimeSpan(0, 0, (int)segment.Time);

                string timeString = string.Format("{0}:{1:00}", time.Minutes, time.Seconds);
                // Durations above one hour gain an hours field: 4500 seconds shows as 1:15:00.
                if (time.TotalHours > 1)
                {
                    timeString = string.Format("{0}:{1:00}:{2:00}", time.Hours, time.Minutes, time.Seconds);
                }

                if (mTrainingType == TrainingType.HeartRateMaximumMeasurement)
                {
                    // Percent of FTP turned back into watts: 60 percent with mFtp 250 shows 150
                    // watts.
                    description = string.Format("{0:0} watts, Duration: {1}", segment.PercentBegin * UserConfiguration.GetConfiguration().mFtp / 100.0f, timeString);
                }
                else if (mTrainingType == TrainingType.PowerInterval)
                {
                    if (segment.IsRampUp || segment.IsRampDown)
                    {
                        description = string.Format("[{0}, {1}]% FTP, Duration: {2}", segment.PercentBegin, segment.PercentEnd, timeString);
                    }
                    else
                    {
                        description = string.Format("{0}% FTP, Duration: {1}", segment.PercentBegin, timeString);
                    }
                }
                else
                {
                    double maxHeartRate = UserConfiguration.GetConfiguration().mMaxHeartRate;

                    if (segment.IsRampUp || segment.IsRampDown)
                    {
                        // Heart-rate segments store percent of maximum heart rate; 80 percent of
                        // 190 shows as 152.00 BPM.
                        description = string.Format("[{0:0.00}, {1:0.00}] BPM, Duration: {2}", segment.PercentBegin * maxHeartRate / 100.0, segment.PercentEnd * maxHeartRate / 100.0, timeString);
                    }
                    else
                    {
                        description = string.Format("{0:0.00} BPM, Duration: {1}", segment.PercentBegin * maxHeartRate / 100.0, timeString);
                    }
                }

                // Repaints only when the text changes, so moving within one segment does not
                // repaint on every mouse event.
                if (description != mSegmentDescription)
                {
                    mSegmentDescription = description;
                    Refresh();
                }
            }
            else
            {
                // Leaving all segments clears the description once.
                if (description != mSegmentDescription)
                {
                    mSegmentDescription = description;
                    Refresh();
                }
            }
        }

        /// <summary>
        /// Creates segments for the dropped button type and places them in the plan. The drop text
        /// must be an exact SegmentType member name. Leg priming is built from the editor's values
        /// without showing it; every other type opens the editor, and a cancelled dialog adds
        /// nothing.
        /// </summary>
        private void OnDragDrop(object sender, DragEventArgs e)
        {
            mShowCursor = false;

            List<IntervalSegment> segments = new List<IntervalSegment>();

            string segmentTypeValue = e.Data.GetData(DataFormats.Text).ToString();
            SegmentButton.SegmentType segmentType = (SegmentButton.SegmentType)Enum.Parse(typeof(SegmentButton.SegmentType), segmentTypeValue, false);

            // Six segments: each of the three efforts is followed by a rest at the rest percentage
            // lasting as long as that effort.
            if (segmentType == SegmentButton.SegmentType.LegPrimer)
            {
                SegmentEditor editor = new SegmentEditor(segmentType, null, mTrainingType);

                segments.Add(IntervalSegment.Create(editor.mLegPriming.mFirstPercent, editor.mLegPriming.mFirstTime));
                segments.Add(IntervalSegment.Create(editor.mLegPriming.mRestPercent, editor.mLegPriming.mFirstTime));
                segments.Add(IntervalSegment.Create(editor.mLegPriming.mSecondPercent, editor.mLegPriming.mSecondTime));
                segments.Add(IntervalSegment.Create(editor.mLegPriming.mRestPercent, editor.mLegPriming.mSecondTime));
                segments.Add(IntervalSegment.Create(editor.mLegPriming.mThirdPercent, editor.mLegPriming.mThirdTime));
                segments.Add(IntervalSegment.Create(editor.mLegPriming.mRestPercent, editor.mLegPriming.mThirdTime));
            }
            else
            {
                // launch the editor to populate this
                SegmentEditor editor = new SegmentEditor(segmentType, null, mTrainingType);

                // Only OK creates segments; Pair adds its first and second segment once for each
                // iteration.
                if (editor.ShowDialog() == DialogResult.OK)
                {
                    if (segmentType == SegmentButton.SegmentType.RampUp || segmentType == SegmentButton.SegmentType.RampDown)
                    {
                        segments.Add(IntervalSegment.Create(editor.mRampParameters.mPercentBegin, editor.mRampParameters.mPercentEnd, editor.mRampParameters.mTime));
                    }
                    if (segmentType == SegmentButton.SegmentType.Plateau)
                    {
                        segments.Add(IntervalSegment.Create(editor.mPlateauParameters.mPercentFtp, editor.mPlateauParameters.mTime));
                    }
                    if (segmentType == SegmentButton.SegmentType.Pair)
                    {
                        for (int iterations = 0; iterations < editor.mPairParameters.mIterations; iterations++)
                        {
                            segments.Add(IntervalSegment.Create(editor.mPairParameters.mFirstPercent, editor.mPairParameters.mFirstTime));
                            segments.Add(IntervalSegment.Create(editor.mPairParameters.mSecondPercent, editor.mPairParameters.mSecondTime));
                        }
                    }
                }
            }

            // mLeftSegment and mRightSegment are the neighbours at the drop point. With neither
            // set, the new segments are appended.
            if (mLeftSegment == null && mRightSegment == null)
            {
                foreach (IntervalSegment segment in segments)
                {
                    AddInterval(segment);
                }
            }
            else if (mRightSegment != null)
            {
                // Inserting each new segment before the same right neighbour keeps their order: X
                // then Y before R gives X Y R.
                foreach (IntervalSegment segment in segments)
                {
                    InsertInterval((IntervalSegment)mRightSegment, segment, InsertionType.Before);
                }
            }
            else
            {
                // Each new segment becomes the anchor for the next, so inserting after the left
                // neighbour keeps the order as well.
                IntervalSegment insertInterval = (IntervalSegment)mLeftSegment;

                foreach (IntervalSegment segment in segments)
                {
                    InsertInterval(insertInterval, segment, InsertionType.After);
                    insertInterval = segment;
                }
            }

            // Insertions may have raised the shared maximum, so the scales are rebuilt before
            // repainting.
            SetPlotScaling();
            Refresh();
        }

        /// <summary>
        /// Before the menu opens in editing mode, this selects what the menu acts on and enables
        /// its items. Outside editing mode the items keep their previous state.
        /// </summary>
        private void OnContextMenuPopup(object sender, EventArgs e)
        {
            if (Editing)
            {
                // if we right clicked on the selected segment then only edit it
                if (IsAnySegmentSelected() && ModifierKeys == Keys.Control)
                {
                    // With Ctrl held and an existing selection, the segment under the pointer is
                    // added without clearing the others; otherwise the selection becomes that
                    // segment alone.
                    HighlightSelectedSegment(PointToClient(Control.MousePosition), false);
                }
                else
                {
                    // otherwise change the selected segment to this one since we want to edit or delete that one
                    HighlightSelectedSegment(PointToClient(Control.MousePosition), true);
                }

                IntervalSegment segment = null;

                // Only the first selected segment is needed to know whether anything is selected.
                for (int i=0; i<mIntervals.Count && segment == null; i++)
                {
                    if (mIntervals[i].Selected)
                    {
                        segment = mIntervals[i];
                    }
                }

                // Both items are disabled when nothing is selected.
                foreach (var child in mMenu.MenuItems)
                {
                    ((MenuItem)child).Enabled = (segment != null);
                }

                // Edit, item 0, works on one segment only, so it is disabled for multiple
                // selections while Delete stays available.
                if (IsMultipleSegmentSelected())
                {
                    mMenu.MenuItems[0].Enabled = false;
                }
            }
        }

        /// <summary>
        /// Opens the editor for the first selected segment, as a ramp or plateau according to its
        /// current shape, and applies the result. The shared maximum is then recounted in full,
        /// since an edit can lower it, and OnSizeChanged is called directly so that the resize
        /// handling runs again with the edited values.
        /// </summary>
        private void OnEdit(object sender, EventArgs args)
        {
            if (mEditing)
            {
                IntervalSegment segment = null;

                // find the segment selected
                for (int i = 0; i < mIntervals.Count && segment == null; i++)
                {
                    if (mIntervals[i].Selected)
                    {
                        segment = mIntervals[i];
                    }
                }

                // open the editor with the segment
                if (segment != null)
                {
                    SegmentEditor editor = null;
                    if (segment.IsRampUp)
                    {
                        editor = new SegmentEditor(SegmentButton.SegmentType.RampUp, segment, mTrainingType);
                    }
                    else if (segment.IsRampDown)
                    {
                        editor = new SegmentEditor(SegmentButton.SegmentType.RampDown, segment, mTrainingType);
                    }
                    else
                    {
                        editor = new SegmentEditor(SegmentButton.SegmentType.Plateau, segment, mTrainingType);
                    }

                    if (editor.ShowDialog() == DialogResult.OK)
                    {
                        // The shape is checked again before the update, and the ramp or plateau
                        // values are chosen by that check.
                        if (segment.IsRampUp || segment.IsRampDown)
                        {
                            segment.Update(editor.mRampParameters.mPercentBegin, editor.mRampParameters.mPercentEnd, editor.mRampParameters.mTime);
                        }
                        else
                        {
                            segment.Update(editor.mPlateauParameters.mPercentFtp, editor.mPlateauParameters.mTime);
                        }

                        // recalculate the max percent
                        UpdateMaximumPercent();

                        // force a resize
                        OnSizeChanged(args);
                    }
                }
            }
        }

        /// <summary>
        /// Removes every selected segment in editing mode.
        /// </summary>
        private void OnDelete(object sender, EventArgs args)
        {
            if (mEditing)
            {
                // Selected segments are collected first and removed afterwards, so removing does
                // not shift indexes during the scan.
                List<IntervalSegment> deleteList = new List<IntervalSegment>();

                // find all of the selected intervals
                for (int i = 0; i < mIntervals.Count; i++)
                {
                    if (mIntervals[i].Selected)
                    {
                        deleteList.Add(mIntervals[i]);
                    }
                }

                // remove the segments
                foreach (IntervalSegment segment in deleteList)
                {
                    mIntervals.Remove(segment);
                }

                // Rescaling and the resize handling run only when something was removed.
                if (deleteList.Count > 0)
                {
                    // recalculate the max percent
                    UpdateMaximumPercent();

                    // force a resize
                    OnSizeChanged(args);
                }
            }
        }
        #endregion

        #region Accessors
        /// <summary>
        /// A read-only wrapper over the live list, so callers see later changes but cannot modify
        /// it.
        /// </summary>
        public ReadOnlyCollection<IntervalSegment> Intervals
        {
            get
            {
                return mIntervals.AsReadOnly();
            }
        }

        /// <summary>
        /// Seconds, as last summed by UpdateSegments.
        /// </summary>
        public float TotalTime
        {
            get
            {
                return mTotalTime;
            }
        }
        #endregion


        /// <summary>
        /// Indexes without an empty check, so callers need at least one segment.
        /// </summary>
        internal IntervalSegment GetFirst()
        {
            return mIntervals[0];
        }

        /// <summary>
        /// Also needs at least one segment, since Count - 1 is -1 on an empty list.
        /// </summary>
        internal IntervalSegment GetLast()
        {
            return mIntervals[mIntervals.Count - 1];
        }

        /// <summary>
        /// Disposes the designer container only on explicit disposal, then lets the base release
        /// its resources.
        /// </summary>
        protected override void
          Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        // required method for Designer support
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // IntervalDisplay
            // 
            this.AllowDrop = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Name = "IntervalDisplay";
            this.DragDrop += new System.Windows.Forms.DragEventHandler(this.OnDragDrop);
            this.DragEnter += new System.Windows.Forms.DragEventHandler(this.OnDragEnter);
            this.DragOver += new System.Windows.Forms.DragEventHandler(this.OnDragOver);
            this.DragLeave += new System.EventHandler(this.OnDragLeave);
            this.GiveFeedback += new System.Windows.Forms.GiveFeedbackEventHandler(this.OnGiveFeedback);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.OnPaint);
            this.ResumeLayout(false);

        }
    }
}
