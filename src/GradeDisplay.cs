/*
 * A Windows Forms control that lays a course of grade segments across its width, draws a grade
 * step chart in a band along the bottom, and overlays live ride traces and statistics on the area
 * above. Segments change only while Editing is on: adding, inserting, dropping, editing, deleting
 * or loading them updates the shared maximum elevation on GradeSegment, recomputes pixel widths in
 * UpdateSegments and sums the positive elevation gain, and the edits made after placement re-chain
 * elevations from 100. Ride samples arrive through UpdateDisplay only while Editing is off; each
 * is stored in mSycleData, turned into smoothed trace points, and the ridden part of the control
 * is invalidated. mSycleData and mCurrentCycleData are locked whenever they are read or written,
 * and painting copies the current values before drawing the stats and distance labels. Courses are
 * saved and loaded as XML carrying a version attribute.
 */
using System;
using System.IO;
using System.Xml;
using System.Drawing;
using System.Drawing.Text;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;

using Ixtezo.Sycle.Properties;

namespace Ixtezo.Sycle
{
    internal class GradeDisplay : BaseDisplay
    {
        /// <summary>
        /// Height of the grade chart band at the bottom; it starts at 200 and is reset to a fifth
        /// of the control height on every size change. ControlHeight is whatever remains above it.
        /// </summary>
        int mGradeProfileHeight = 200;

        /// <summary>
        /// Widest of the right-hand distance labels measured in the last DrawRemainingDistance;
        /// UpdateDisplay adds it to the invalidated width so those labels are repainted as the
        /// rider moves.
        /// </summary>
        int mRemainingDistanceWidth;
        /// <summary>
        /// True while the pointer's column should be marked in the grade chart; set by OnMouseMove
        /// and cleared when the pointer leaves.
        /// </summary>
        bool mShowCursorLocation;

        /// <summary>
        /// Sum of the segments' pixel widths from the last UpdateSegments; x positions are this
        /// width times the fraction of the total distance.
        /// </summary>
        float mTotalSegmentWidth;
        /// <summary>
        /// Sum of only the positive ElevationGain values, so descents do not cancel climbs.
        /// </summary>
        float mTotalElevationGain;

        /// <summary>
        /// Distances into and left of the segment the rider is on, truncated to whole units by
        /// UpdateSegmentDistance.
        /// </summary>
        int mElapsedSegmentDistance;
        int mRemainingSegmentDistance;

        /// <summary>
        /// Course length, the sum of every segment's Distance, recomputed in UpdateSegments.
        /// </summary>
        double mTotalDistance;

        GradeSegmentList mGradeSegments;

        GradeSegment mCurrentGradeSegment;
        GradeSegment mNextGradeSegment;

        /// <summary>
        /// Points of the grade step chart, two per segment, rebuilt by CreateGradeChartData.
        /// </summary>
        protected List<PointF> mGrade;

        System.ComponentModel.IContainer components;

        public GradeDisplay()
        {
            // Edit must stay at index 0: OnContextMenuPopup disables MenuItems[0] when more than
            // one segment is selected.
            this.mMenu = new ContextMenu();
            this.mMenu.MenuItems.Add("Edit", new System.EventHandler(this.OnEdit));
            this.mMenu.MenuItems.Add("Delete", new System.EventHandler(this.OnDelete));
            this.mMenu.Popup += new EventHandler(OnContextMenuPopup);

            mSegments = new GradeSegmentList();

            // mSegments and mGradeSegments refer to the same list, so code working on mSegments
            // sees every change made here.
            this.mGradeSegments = (GradeSegmentList)mSegments;

            this.mTotalDistance = 0;

            this.mGrade = new List<PointF>();

            // This call is required by the Windows Form Designer. It comes last, because its
            // ResumeLayout may autoscale the control, and the size handler reads the lists above.
            this.InitializeComponent();
        }

		protected override void OnSizeChanged(System.EventArgs e)
		{
            // Recomputed before the base handler runs so that ControlHeight is already current
            // when it does; e.g. a height of 500 gives a 100-pixel band and ControlHeight 400.
            this.mGradeProfileHeight = (int)(this.Height * 0.2F);

            base.OnSizeChanged(e);

            // Skipped when either height is zero, which would make a gradient start and end at the
            // same point.
            if (this.ControlHeight > 0 && this.Height > 0)
            {
                // The shared brushes are disposed before being replaced, since each resize builds
                // new ones spanning the current heights.
                Ui.mBackgroundBrush.Dispose();
                Ui.mBackgroundBrush = new LinearGradientBrush(new Point(0, 0), new Point(0, this.ControlHeight), Ui.mBackGroundTopColor, Ui.mBackGroundBottomColor);

                // The grade chart brush spans from the top of the band at ControlHeight to the
                // bottom of the control.
                Ui.mGradeChartBackground.Dispose();
                Ui.mGradeChartBackground = new LinearGradientBrush(new Point(0, this.ControlHeight), new Point(0, this.Height), Ui.mBackGroundTopColor, Ui.mBackGroundBottomColor);

                ColorBlend colorBlend = new ColorBlend(3);
                colorBlend.Colors = new Color[] { Ui.mBackGroundTopColor, Ui.mBackGroundTopColor, Color.Gray, Ui.mBackGroundTopColor, Ui.mBackGroundTopColor };
                colorBlend.Positions = new float[] { 0, 0.2F, 0.5F, 0.8F, 1F };
                // The three-stop blend that takes effect runs from the top colour at the band's
                // edges to gray at its middle.
                colorBlend.Colors = new Color[] { Ui.mBackGroundTopColor, Color.Gray, Ui.mBackGroundTopColor };
                colorBlend.Positions = new float[] { 0, 0.5F, 1 };
                Ui.mGradeChartBackground.InterpolationColors = colorBlend;
            }
        }

        /// <summary>
        /// Raises the shared elevation scale for the new segment before appending it, then redoes
        /// the layout and the total gain; throws unless Editing is on.
        /// </summary>
        public void AddGradeSegment(GradeSegment gradeSegment)
        {
            if (this.Editing == false)
            {
                throw new Exception("Can only add grade segments while editing.");
            }
            
            // This overload only raises the maximum; it never lowers it.
            UpdateMaximumElevation(gradeSegment);

            this.mGradeSegments.Add(gradeSegment);

            this.UpdateSegments();

            CalculateTotalElevationGain();
        }

        /// <summary>
        /// Places gradeSegment just before or just after the first list entry that is the same
        /// object as reference. If reference is not in the list, nothing is inserted, though the
        /// scale, layout and gain are still refreshed.
        /// </summary>
        public void InsertGradeSegment(GradeSegment reference, GradeSegment gradeSegment, InsertionType insertionType)
        {
            if (this.Editing == false)
            {
                throw new Exception("Can only add grade segments while editing.");
            }

            // Find the reference
            for (int i = 0; i < this.mGradeSegments.Count; i++)
            {
                if (this.mGradeSegments[i] == reference)
                {
                    if (insertionType == InsertionType.Before)
                    {
                        this.mGradeSegments.Insert(i, gradeSegment);
                        break;
                    }
                    else
                    {
                        this.mGradeSegments.Insert(i + 1, gradeSegment);
                        break;
                    }
                }
            }
            UpdateMaximumElevation(gradeSegment);

            this.UpdateSegments();

            CalculateTotalElevationGain();
        }

        /// <summary>
        /// Raises GradeSegment.mMaximumElevation, which is shared by all segments, to cover this
        /// segment, rounded up to a multiple of 50.
        /// </summary>
        void UpdateMaximumElevation(GradeSegment gradeSegment)
        {
            float maximumElevation = GradeSegment.mMaximumElevation;

            // Elevations are padded by 50 before comparing, so the top of the scale always sits at
            // least 50 above the highest point. The int casts drop any fraction.
            maximumElevation = maximumElevation > (int)(gradeSegment.ElevationBegin + 50) ? maximumElevation : (int)(gradeSegment.ElevationBegin + 50);
            // For example, an end elevation of 123.4 gives (int)173.4 = 173; 173 % 50 is 23, so 27
            // is added and the maximum becomes 200.
            maximumElevation = maximumElevation > (int)(gradeSegment.ElevationEnd + 50) ? maximumElevation : (int)(gradeSegment.ElevationEnd + 50);

            // A maximum already on a multiple of 50 is left as it is.
            if (maximumElevation % 50 > 0)
            {
                maximumElevation += (ushort)(50 - maximumElevation % 50);
            }

            // The segment's height follows the drawing area above the grade band.
            gradeSegment.Height = this.ControlHeight;

            GradeSegment.mMaximumElevation = maximumElevation;
        }

        /// <summary>
        /// Recomputes the maximum from zero over every segment, so unlike the other overload it can
        /// also fall, e.g. after a deletion or before a load. An empty list gives 0.
        /// </summary>
        void UpdateMaximumElevation()
        {
            float maximumElevation = 0;

            foreach (GradeSegment gradeSegment in this.mGradeSegments)
            {
                maximumElevation = maximumElevation > (int)(gradeSegment.ElevationBegin + 50) ? maximumElevation : (int)(gradeSegment.ElevationBegin + 50);
                maximumElevation = maximumElevation > (int)(gradeSegment.ElevationEnd + 50) ? maximumElevation : (int)(gradeSegment.ElevationEnd + 50);

                // Rounding inside the loop keeps the running value on a multiple of 50 after each
                // segment.
                if (maximumElevation % 50 > 0)
                {
                    maximumElevation += (ushort)(50 - maximumElevation % 50);
                }
            }

            GradeSegment.mMaximumElevation = maximumElevation;
        }

        /// <summary>
        /// Lays the course out across the control's width and rebuilds every trace from the
        /// recorded ride samples.
        /// </summary>
        public override void UpdateSegments()
        {
            this.mTotalDistance = 0;
            foreach (GradeSegment gradeSegment in this.mGradeSegments)
            {
                this.mTotalDistance += gradeSegment.Distance;
            }

            this.mTotalSegmentWidth = 0;
            // Pixels per unit of distance; e.g. a width of 800 and a total of 4000 give 0.2, so a
            // segment 1000 long is 200 pixels wide.
            double distanceToPixels = this.Width / this.mTotalDistance;

            foreach (GradeSegment gradeSegment in this.mGradeSegments)
            {
                gradeSegment.Height = this.ControlHeight;
                gradeSegment.Width = (float)(gradeSegment.Distance * distanceToPixels);
                this.mTotalSegmentWidth += gradeSegment.Width;
                // Each segment rebuilds its own drawing points once its width and height are set.
                gradeSegment.UpdatePoints();
            }

            // Fresh lists replace the old ones and are refilled from mSycleData, so the traces
            // match the new widths. The smoothing buffers used by UpdatePoints are not reset here
            // and keep their state across this rebuild.
            this.mHeartRatePoints = new List<PointF>();
            this.mCadencePoints = new List<PointF>();
            this.mSpeedPoints = new List<PointF>();
            this.mPowerPoints = new List<PointF>();

            // The samples list is locked while it is replayed, the same lock UpdateDisplay takes
            // when appending.
            lock (this.mSycleData)
            {
                foreach (SycleData sycleData in this.mSycleData)
                {
                    UpdatePoints(sycleData);
                }
            }

            // The grade chart uses mTotalSegmentWidth and mTotalDistance, so it has to come after
            // the layout above.
            this.CreateGradeChartData();
        }

        /// <summary>
        /// Descents contribute nothing; e.g. gains of 40, -30 and 10 give a total of 50.
        /// </summary>
        void CalculateTotalElevationGain()
        {
            this.mTotalElevationGain = 0;
            
            foreach (GradeSegment gradeSegment in this.mGradeSegments)
            {
                if (gradeSegment.ElevationGain > 0)
                {
                    this.mTotalElevationGain += gradeSegment.ElevationGain;
                }
            }
        }

        /// <summary>
        /// Feeds one live sample into the display; only allowed while Editing is off.
        /// </summary>
        public void UpdateDisplay(SycleData sycleData)
        {
            if (this.Editing == true)
            {
                throw new Exception("Display can only be updated with data while not editing.");
            }

            // The current values and the segment distances are updated together under the lock
            // that the stats painters take when copying them.
            lock (this.mCurrentCycleData)
            {
                this.mCurrentCycleData.Update(sycleData);
                UpdateSegmentDistance();
            }

            lock (this.mSycleData)
            {
                // Each sample is kept in mSycleData so UpdateSegments can replay it after a
                // relayout and OnPaint can find the latest distance.
                this.mSycleData.Add(new SycleData(sycleData));
            }
 
            this.UpdatePoints(sycleData);
            // Only the ridden part plus the width of the distance labels to its right is
            // repainted; e.g. width 800, total 4000, distance 1000 and a 60-pixel label give a
            // region 260 pixels wide.
            this.Invalidate(new Rectangle(0, 0, (int)((this.Width / this.mTotalDistance) * sycleData.mDistance) + this.mRemainingDistanceWidth, this.Height));
            this.Invalidate(this.mStatusRectangle);
        }

        /// <summary>
        /// Finds the segment containing the ridden distance by running sums of segment lengths.
        /// With lengths 1000 and 2000 and 1500 ridden, the second sum 3000 is the first above 1500,
        /// so 1500 remain and 500 are elapsed.
        /// </summary>
        void UpdateSegmentDistance()
        {
            double riddenDistance;
            lock (this.mCurrentCycleData)
            {
                riddenDistance = this.mCurrentCycleData.mDistance;
            }

            lock (this.mGradeSegments)
            {
                double totalDistance = 0;
                foreach (GradeSegment gradeSegment in this.mGradeSegments)
                {
                    totalDistance += gradeSegment.Distance;
                    // Strictly greater: exactly at a segment boundary the next segment is chosen.
                    // Past the end of the course no segment matches and both fields keep their
                    // last values.
                    if (totalDistance > riddenDistance)
                    {
                        this.mRemainingSegmentDistance = (int)(totalDistance - riddenDistance);
                        this.mElapsedSegmentDistance = (int)(gradeSegment.Distance - this.mRemainingSegmentDistance);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Adds one point to each trace. Heart rate, cadence and power are averaged over the last
        /// SampleSize samples; speed is plotted as received.
        /// </summary>
        protected override void UpdatePoints(SycleData sycleData)
        {
            // Each trace is scaled so that a value of 100 reaches half the drawing height.
            int bpmPixels = ControlHeight / 2;
            int rpmPixels = ControlHeight / 2;
            int powerPixels = ControlHeight / 2;

            // mSamples is incremented before indexing, so the buffers are used as rings indexed by
            // mSamples % SampleSize.
            mSamples++;
            mHeartRateSamples[mSamples % SampleSize] = sycleData.mHeartRate;
            mCadenceSamples[mSamples % SampleSize] = sycleData.mCadence;
            mPowerSamples[mSamples % SampleSize] = (float)sycleData.mPowerPercentOfFtp;
            float heartRate = 0;
            float cadence = 0;
            double power = 0;

            for (int i = 0; i < SampleSize; i++)
            {
                heartRate += mHeartRateSamples[i];
                cadence += mCadenceSamples[i];
                power += mPowerSamples[i];
            }

            // Until SampleSize samples have arrived the sum is divided by the count so far; e.g.
            // after 2 samples, by 2.
            heartRate /= mSamples < SampleSize ? mSamples : SampleSize;
            cadence /= mSamples < SampleSize ? mSamples : SampleSize;
            power /= mSamples < SampleSize ? mSamples : SampleSize;

            lock (this.mSycleData)
            {
                // x is the sample's share of the course width; y grows upward from ControlHeight.
                // With ControlHeight 400, an average heart rate of 150 gives y = 400 - 200 * 150 /
                // 100 = 100.
                float xValue = (float)(this.mTotalSegmentWidth / this.mTotalDistance * sycleData.mDistance);
                this.mHeartRatePoints.Add(new PointF(xValue, this.ControlHeight - bpmPixels * heartRate / 100f));
                this.mCadencePoints.Add(new PointF(xValue, this.ControlHeight - rpmPixels * cadence / 100f));
                // Speed uses the whole drawing height per 100 units, so a speed of 30 at
                // ControlHeight 400 gives y = 280.
                this.mSpeedPoints.Add(new PointF(xValue, this.ControlHeight - (float)(sycleData.mSpeed * (ControlHeight / 100f))));
                this.mPowerPoints.Add(new PointF(xValue, (float)(this.ControlHeight - powerPixels * power / 100d)));
            }
        }

        /// <summary>
        /// Replaces the course with one read from an XML file; Editing must be on, since each
        /// segment goes through AddGradeSegment.
        /// </summary>
        public void LoadFile(string fileName)
        {
            if (this.Editing == false)
            {
                throw new Exception("Can only open a training file while editing.");
            }
            
            // The list is emptied and the maximum recomputed, which gives 0 for no segments, so
            // the scale is set only by the new course.
            this.mGradeSegments.Clear();
            UpdateMaximumElevation();

            XmlDocument document = new XmlDocument();
            // The first segment begins at elevation 100, and each later one begins where the
            // previous one ended.
            float elevation = 100;
            try
            {
                document.Load(fileName);
                XmlNode root = document.SelectSingleNode("Sycle.Training");
                Version fileVersion = new Version();
                // A missing root or an absent or unparsable version attribute leaves the default
                // Version, whose Major is 0.
                try
                {
                    fileVersion = Version.Parse(root.Attributes["version"].Value);
                }
                catch (Exception)
                {
                }

                root = root.SelectSingleNode("GradeSegments");
                foreach (XmlNode gradeSegment in root.SelectNodes("GradeSegment"))
                {
                    // float.Parse uses the current culture, as does the String.Format in
                    // SaveToFile. A missing attribute throws and lands in the outer catch.
                    float grade = float.Parse(gradeSegment.Attributes["grade"].Value);
                    float distance = float.Parse(gradeSegment.Attributes["distance"].Value);
                    // Files with major version 0 have their distances multiplied by 1000 on load;
                    // SaveToFile writes version 1.0, so its files load unchanged.
                    if (fileVersion.Major == 0)
                    {
                        distance *= 1000;
                    }
                    GradeSegment segment = GradeSegment.Create(elevation, grade, distance);
                    this.AddGradeSegment(segment);

                    elevation = segment.ElevationEnd;
                }
                this.mFileName = fileName;

                // ClearDisplay runs with Editing switched off, and Editing is turned back on so
                // the control stays in editing mode after a load.
                Editing = false;
                this.UpdateSegments();
                this.CalculateTotalElevationGain();
                ClearDisplay();
                Editing = true;
            }
            catch (Exception exception)
            {
                // A damaged file loads no course: the segments read before the fault go, and the
                // rider is told.
                this.mGradeSegments.Clear();
                this.mFileName = String.Empty;
                this.UpdateSegments();
                this.CalculateTotalElevationGain();
                MessageBox.Show("Error loading " + fileName + ":\n\n" + exception.Message, "Sycle", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            // Repaints at once whether the load succeeded or not.
            this.Refresh();
        }

        /// <summary>
        /// Builds the grade step line in the bottom band, centred on a zero line and scaled by the
        /// steepest grade in either direction.
        /// </summary>
        void CreateGradeChartData()
        {
            float minGrade = float.MaxValue;
            float maxGrade = float.MinValue;

            foreach (GradeSegment gradeSegment in this.mGradeSegments)
            {
                minGrade = minGrade < gradeSegment.Grade ? minGrade : gradeSegment.Grade;
                maxGrade = maxGrade > gradeSegment.Grade ? maxGrade : gradeSegment.Grade;
            }

            minGrade = Math.Abs(minGrade);
            maxGrade = Math.Abs(maxGrade);
            // Only the magnitude matters, so grades of -8 and 5 give 8.
            maxGrade = maxGrade > minGrade ? maxGrade : minGrade;

            // Middle of the grade band, computed with integer division; with ControlHeight 400 and
            // Height 500 it is 450.
            float zeroLine = (ControlHeight + this.Height) / 2;
            // The steepest grade reaches 40% of the band height above or below the zero line; e.g.
            // a band of 100 and a maximum grade of 5 give 8 pixels per percent, so 5% plots at
            // 410.
            float pixelsPerGrade = (Height - ControlHeight) * 0.8F / (maxGrade * 2);
            // All-zero grades make the divisor 0 and the result infinite, so 1 is used instead.
            if (float.IsInfinity(pixelsPerGrade))
            {
                pixelsPerGrade = 1;
            }
                
            float distance = 0;
            mGrade.Clear();

            // Each segment contributes its start and end point at the same y, so DrawLines draws
            // flat steps joined by vertical risers.
            foreach (GradeSegment gradeSegment in this.mGradeSegments)
            {
                float xValue = (float)(this.mTotalSegmentWidth / this.mTotalDistance * distance);
                distance += gradeSegment.Distance;

                this.mGrade.Add(new PointF(xValue, zeroLine - (pixelsPerGrade * gradeSegment.Grade)));
                xValue = (float)(this.mTotalSegmentWidth / this.mTotalDistance * distance);
                this.mGrade.Add(new PointF(xValue, zeroLine - (pixelsPerGrade * gradeSegment.Grade)));
            }
        }

        /// <summary>
        /// Writes the course as XML; allowed only while Editing is on.
        /// </summary>
        public void SaveToFile(string fileName)
        {
            if(this.Editing == false)
            {
                throw new Exception("Can only save a training file while editing.");
            }

            // The comparison is exact and case-sensitive; e.g. ride.xml is saved as
            // ride.xml.gssytrn.
            if (Path.GetExtension(fileName) != ".gssytrn")
            {
                fileName += ".gssytrn";
            }

            XmlDocument document = new XmlDocument();

            XmlNode parentNode = document.CreateElement("Sycle.Training");
            XmlAttribute xmlAttribute = document.CreateAttribute("version");
            // Version 1.0 marks distances as stored; LoadFile multiplies distances from
            // major-version-0 files by 1000.
            xmlAttribute.Value = "1.0";
            parentNode.Attributes.Append(xmlAttribute);
            document.AppendChild(parentNode);
            XmlNode gradeSegmentsNode = document.CreateElement("GradeSegments");
            parentNode.AppendChild(gradeSegmentsNode);

            foreach (GradeSegment gradeSegment in this.mGradeSegments)
            {
                XmlNode gradeSegmentNode = document.CreateElement("GradeSegment");
                gradeSegmentsNode.AppendChild(gradeSegmentNode);
                xmlAttribute = document.CreateAttribute("distance");
                xmlAttribute.Value = String.Format("{0:0.000}", gradeSegment.Distance);
                gradeSegmentNode.Attributes.Append(xmlAttribute);
                xmlAttribute = document.CreateAttribute("grade");
                // Grades are kept to one decimal and distances to three, so saving and reloading
                // rounds them; e.g. a grade of 2.46 is saved as 2.5.
                xmlAttribute.Value = String.Format("{0:0.0}", gradeSegment.Grade);
                gradeSegmentNode.Attributes.Append(xmlAttribute);
            }

            document.Save(fileName);

            // The file name is recorded only after Save returns without throwing.
            this.mFileName = fileName;
        }

        /// <summary>
        /// Paints in layers, later ones over earlier: backgrounds, segments, the header text,
        /// cursor and count-down, the grade chart, the shaded ridden part with its traces, then the
        /// stats and distance labels.
        /// </summary>
        void OnPaint(object sender, PaintEventArgs e)
        {
            e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;

            e.Graphics.FillRectangle(Ui.mBackgroundBrush, new Rectangle(0, 0, this.Width, this.ControlHeight));
            e.Graphics.FillRectangle(Ui.mGradeChartBackground, new Rectangle(0, this.ControlHeight, this.Width, this.Height));

            float width = 0;
            // Segments are placed side by side, each offset by the summed widths of those before
            // it.
            for (int segmentIndex = 1; segmentIndex < this.mGradeSegments.Count + 1; segmentIndex++)
            {
                this.mGradeSegments[segmentIndex - 1].Paint(e.Graphics, new SizeF(width, 0));
                width += this.mGradeSegments[segmentIndex - 1].Width;
            }

            // A hover description takes the header's place; otherwise the shortened file name is
            // shown with the course length and total climb in the user's units.
            if (this.mSegmentDescription.Length > 0)
            {
                e.Graphics.TextRenderingHint = TextRenderingHint.AntiAlias;
                e.Graphics.DrawString(this.mSegmentDescription, Ui.mSegmentDisplayFont, Ui.mSegmentFontBrush, new Point());
            }
            else if(this.mFileName.Length > 0)
            {
                string displayFileName = PathShortener(this.mFileName, e.Graphics, Ui.mFileNameDisplayFont, this.Width);
                displayFileName += String.Format(" ({0:0.0} {1}, {2:0} {3})", UserConfiguration.Distance(this.mTotalDistance), UserConfiguration.DistanceUnits, UserConfiguration.Elevation(this.mTotalElevationGain), UserConfiguration.AltitudeUnits);
                e.Graphics.TextRenderingHint = TextRenderingHint.AntiAlias;
                e.Graphics.DrawString(displayFileName, Ui.mFileNameDisplayFont, Ui.mFileNameFontBrush, new Point());
            }

            if (this.mShowCursor)
            {
                DrawCursor(e.Graphics);
            }

            if (this.mCountDownEnabled)
            {
                DrawCountDown(e.Graphics);
            }

            // mGrade holds two points per segment, so any non-empty list has the two points
            // DrawLines needs.
            if (this.mGrade.Count > 0)
            {
                e.Graphics.DrawLine(Ui.mGradePen, new Point(0, (ControlHeight + this.Height) / 2), new Point(this.Width, (ControlHeight + this.Height) / 2));
                e.Graphics.DrawLines(Ui.mGradePen, this.mGrade.ToArray());

                if (this.mShowCursorLocation)
                {
                    // The 1-pixel column above the band is filled with the background brush, and
                    // the band below gets a vertical line at the pointer's x.
                    e.Graphics.FillRectangle(Ui.mBackgroundBrush, new Rectangle(this.mCursorLocation, 0, 1, ControlHeight));
                    e.Graphics.DrawLine(Ui.mGradePen, new Point(this.mCursorLocation, ControlHeight), new Point(this.mCursorLocation, Height));
                }
            }

            lock (this.mSycleData)
            {
                if (this.mSycleData.Count > 0)
                {
                    // The ridden part, from x 0 to the latest sample's position, is shaded over
                    // the full height, on top of the grade chart.
                    e.Graphics.FillRectangle(Ui.mTimeBrush, new Rectangle(0, 0, (int)(this.mTotalSegmentWidth / this.mTotalDistance * this.mSycleData[this.mSycleData.Count - 1].mDistance), this.Height));

                    // The four trace lists grow together, so checking one is enough to give
                    // DrawLines at least two points in each.
                    if (this.mHeartRatePoints.Count > 1)
                    {
                        e.Graphics.DrawLines(Ui.mHeartRatePen, this.mHeartRatePoints.ToArray());
                        e.Graphics.DrawLines(Ui.mCadencePen, this.mCadencePoints.ToArray());
                        e.Graphics.DrawLines(Ui.mPowerPen, this.mPowerPoints.ToArray());
                        e.Graphics.DrawLines(Ui.mSpeedPen, this.mSpeedPoints.ToArray());
                    }
                }
            }

            // Drawn last so the labels sit above the traces and shading.
            this.DrawCurrentStats(e.Graphics);
            DrawRemainingDistance(e.Graphics);
        }

        /// <summary>
        /// Draws the current values: speed, cadence, heart rate, power and, when a segment is
        /// current, its grade in a right-aligned column from row 0; elevation gain and elapsed time
        /// on the left from row 1. Nothing is drawn before the first sample.
        /// </summary>
        void DrawCurrentStats(Graphics dc)
        {
            SycleData cycleDataCopy;
            lock (this.mSycleData)
            {
                if (this.mSycleData.Count == 0)
                {
                    return;
                }

                // A copy of the current values is taken under the lock UpdateDisplay holds while it
                // changes them, so drawing uses a consistent set of numbers.
                lock (this.mCurrentCycleData)
                {
                    cycleDataCopy = new SycleData(this.mCurrentCycleData);
                }
            }

            dc.TextRenderingHint = TextRenderingHint.AntiAlias;

            int statusIndex = 0;
            int leftStatusIndex = 0;
            Bitmap im = null;


            im = Properties.Resources.Speedometer;
            // Each resource access gives a new bitmap: the colour of its top-left pixel is made
            // transparent, and it is disposed once drawn.
            im.MakeTransparent(im.GetPixel(0, 0));
            dc.DrawImage(im, new Point(Width - im.Width, Ui.mStatusDisplayFont.Height * statusIndex));
            string text = String.Format("{0:0.00}", UserConfiguration.Speed(cycleDataCopy.mSpeed));
            SizeF sizef = dc.MeasureString(text, Ui.mStatusDisplayFont);

            // The text is right-aligned against its icon: its x is the control width minus the
            // text and icon widths.
            dc.DrawString(text, Ui.mStatusDisplayFont, Ui.mSpeedPen.Brush, new Point((int)(Width - sizef.Width - im.Width), Ui.mStatusDisplayFont.Height * statusIndex));
            statusIndex++;

            im.Dispose();
            im = Properties.Resources.Tachometer;
            im.MakeTransparent(im.GetPixel(0, 0));
            dc.DrawImage(im, new Point(Width - im.Width, Ui.mStatusDisplayFont.Height * statusIndex));
            text = String.Format("{0:0.00}", cycleDataCopy.mCadence);
            sizef = dc.MeasureString(text, Ui.mStatusDisplayFont);
            dc.DrawString(text, Ui.mStatusDisplayFont, Ui.mCadencePen.Brush, new Point((int)(Width - sizef.Width - im.Width), Ui.mStatusDisplayFont.Height * statusIndex));
            statusIndex++;

            im.Dispose();
            im = Properties.Resources.Heart;
            im.MakeTransparent(im.GetPixel(0, 0));
            dc.DrawImage(im, new Point(Width - im.Width, Ui.mStatusDisplayFont.Height * statusIndex));
            text = String.Format("{0:0.00}", cycleDataCopy.mHeartRate);
            sizef = dc.MeasureString(text, Ui.mStatusDisplayFont);
            dc.DrawString(text, Ui.mStatusDisplayFont, Ui.mHeartRatePen.Brush, new Point((int)(Width - sizef.Width - im.Width), Ui.mStatusDisplayFont.Height * statusIndex));
            statusIndex++;

            im.Dispose();
            im = Properties.Resources.Lightning;
            im.MakeTransparent(im.GetPixel(0, 0));
            dc.DrawImage(im, new Point(Width - im.Width, Ui.mStatusDisplayFont.Height * statusIndex));
            text = String.Format("{0:0.00}", cycleDataCopy.mPowerWatts);
            sizef = dc.MeasureString(text, Ui.mStatusDisplayFont);
            dc.DrawString(text, Ui.mStatusDisplayFont, Ui.mPowerPen.Brush, new Point((int)(Width - sizef.Width - im.Width), Ui.mStatusDisplayFont.Height * statusIndex));

            if (mCurrentGradeSegment != null)
            {
                statusIndex++;
                im.Dispose();
                im = Properties.Resources.Grade;
                im.MakeTransparent(im.GetPixel(0, 0));
                dc.DrawImage(im, new Point(Width - im.Width, Ui.mStatusDisplayFont.Height * statusIndex));
                // With a following segment the next grade is shown in brackets, e.g. 3.5(4.0)%;
                // for the last segment just 3.5%.
                text = String.Format("{0:0.0}", mCurrentGradeSegment.Grade);
                if (this.mNextGradeSegment != null)
                {
                    text += String.Format("({0:0.0})%", mNextGradeSegment.Grade);
                }
                else
                {
                    text += "%";
                }
                sizef = dc.MeasureString(text, Ui.mStatusDisplayFont);
                dc.DrawString(text, Ui.mStatusDisplayFont, Ui.mGradePen.Brush, new Point((int)(Width - sizef.Width - im.Width), Ui.mStatusDisplayFont.Height * statusIndex));
            }

            // The left column starts at row 1, leaving row 0 for the header text drawn in OnPaint.
            leftStatusIndex++;
            text = String.Format("{0:0.00}", UserConfiguration.Elevation(cycleDataCopy.mElevationGain));
            sizef = dc.MeasureString(text, Ui.mStatusDisplayFont);
            dc.DrawString(text, Ui.mStatusDisplayFont, Ui.mElevationBrush, new Point(0, Ui.mStatusDisplayFont.Height * leftStatusIndex));

            im.Dispose();
            im = Properties.Resources.Grade;
            im.MakeTransparent(im.GetPixel(0, 0));
            // The icon is placed right after the text, at the measured text width.
            dc.DrawImage(im, new Point((int)sizef.Width, Ui.mStatusDisplayFont.Height * leftStatusIndex));

            leftStatusIndex++;
            text = Utils.FormatTime((int)cycleDataCopy.mElapsedTime);
            sizef = dc.MeasureString(text, Ui.mStatusDisplayFont);
            dc.DrawString(text, Ui.mStatusDisplayFont, Ui.mElapsedTimeBrush, new Point(0, Ui.mStatusDisplayFont.Height * leftStatusIndex));

            im.Dispose();
            im = Properties.Resources.Clock;
            im.MakeTransparent(im.GetPixel(0, 0));
            dc.DrawImage(im, new Point((int)sizef.Width, Ui.mStatusDisplayFont.Height * leftStatusIndex));
            // The last bitmap is disposed here; each earlier one was disposed before the next was
            // loaded.
            im.Dispose();
        }

        /// <summary>
        /// Draws two label rows at the rider's x: row 5 shows the distance ridden on the left and
        /// remaining on the right, row 6 the same for the current segment.
        /// </summary>
        void DrawRemainingDistance(Graphics dc)
        {
            SycleData cycleDataCopy;
            lock (this.mSycleData)
            {
                if (mSycleData.Count == 0)
                {
                    return;
                }

                lock (this.mCurrentCycleData)
                {
                    cycleDataCopy = new SycleData(this.mCurrentCycleData);
                }
            }

            // Uses Width rather than mTotalSegmentWidth, matching the region UpdateDisplay
            // invalidates.
            int xValue = (int)(this.Width / this.mTotalDistance * this.mSycleData[this.mSycleData.Count - 1].mDistance);

            string text = FormatDistance(UserConfiguration.Distance(this.mTotalDistance - cycleDataCopy.mDistance));

            SizeF sizef = dc.MeasureString(text, Ui.mStatusDisplayFont);
            // The remaining-distance rectangle starts at the rider's x and is exactly as wide as
            // the text, so far alignment still places the text starting there.
            RectangleF rectf = new RectangleF(xValue, Ui.mStatusDisplayFont.Height * 5, sizef.Width, sizef.Height);
            // Recorded for UpdateDisplay's invalidated region; raised below if the segment label
            // is wider.
            this.mRemainingDistanceWidth = (int)sizef.Width;

			StringFormat format = new StringFormat();
			format.Alignment = StringAlignment.Far;
            dc.DrawString(text, Ui.mStatusDisplayFont, Ui.mTrainingDistanceBrush, rectf, format);

            text = FormatDistance(UserConfiguration.Distance(cycleDataCopy.mDistance));
            sizef = dc.MeasureString(text, Ui.mStatusDisplayFont);
            // The ridden distance ends at the rider's x.
            dc.DrawString(text, Ui.mStatusDisplayFont, Ui.mTrainingDistanceBrush, new Point((int)(xValue - sizef.Width), Ui.mStatusDisplayFont.Height * 5));

            text = FormatDistance(UserConfiguration.Distance(this.mRemainingSegmentDistance));
            sizef = dc.MeasureString(text, Ui.mStatusDisplayFont);
            this.mRemainingDistanceWidth = this.mRemainingDistanceWidth > (int)sizef.Width ? this.mRemainingDistanceWidth : (int)sizef.Width;

            // The segment's remaining distance reuses the rectangle one row lower, so its box
            // keeps the width of the row-5 text.
            rectf.Y = Ui.mStatusDisplayFont.Height * 6;
            dc.DrawString(text, Ui.mStatusDisplayFont, Ui.mIntervalTimeBrush, rectf, format);

            text = FormatDistance(UserConfiguration.Distance(this.mElapsedSegmentDistance));
            sizef = dc.MeasureString(text, Ui.mStatusDisplayFont);
            dc.DrawString(text, Ui.mStatusDisplayFont, Ui.mIntervalTimeBrush, new Point((int)(xValue - sizef.Width), Ui.mStatusDisplayFont.Height * 6));
            format.Dispose();
        }

        /// <summary>
        /// Three decimals; e.g. 1.5 becomes 1.500.
        /// </summary>
        string FormatDistance(double distance)
        {
            return String.Format("{0:0.000}", distance);
        }


        /// <summary>
        /// Height of the area above the grade band, where segments, traces and stats are drawn;
        /// e.g. 400 for a 500-pixel control after a resize.
        /// </summary>
        protected int ControlHeight
        {
            get
            {
                return this.Height - mGradeProfileHeight;
            }
        }

        /// <summary>
        /// Finds the segment by reference and records it with its successor for the grade status;
        /// the last segment has no successor, and a segment not in the list leaves both null.
        /// </summary>
        internal void SetCurrentGradeSegment(GradeSegment segment)
        {
            this.mCurrentGradeSegment = null;
            this.mNextGradeSegment = null;
            for (int gradeSegmentIndex = 0; gradeSegmentIndex < this.mGradeSegments.Count; gradeSegmentIndex++)
            {
                if (this.mGradeSegments[gradeSegmentIndex] == segment)
                {
                    this.mCurrentGradeSegment = this.mGradeSegments[gradeSegmentIndex];
                    if (gradeSegmentIndex + 1 < this.mGradeSegments.Count)
                    {
                        this.mNextGradeSegment = this.mGradeSegments[gradeSegmentIndex + 1];
                    }
                }
            }

            return;
        }

        /// <summary>
        /// Over a segment, shows its grade and distance as the header text; in the grade band,
        /// looks up the segment in the same column just above the band so hovering the chart works
        /// too. Either branch repaints at once.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            this.mShowCursorLocation = false;
            base.OnMouseMove(e);

            GradeSegment tempsegment = (GradeSegment) GetSegment(e.Location);

            string segmentDescription = String.Empty;
            if (tempsegment != null)
            {
                this.mShowCursorLocation = true;
                this.mCursorLocation = e.Location.X;
                segmentDescription = String.Format("Grade: {0:0.000}%, Distance: {1:0.000} {2}", tempsegment.Grade, UserConfiguration.Distance(tempsegment.Distance), UserConfiguration.DistanceUnits);
                if (segmentDescription != this.mSegmentDescription)
                {
                    this.mSegmentDescription = segmentDescription;
                }
                this.Refresh();
            }

            if (tempsegment == null)
            {
                // When no segment is hit directly, only the band below ControlHeight shows the
                // column marker.
                this.mShowCursorLocation = e.Location.Y > this.ControlHeight;
                this.mCursorLocation = e.Location.X;
                if (this.mShowCursorLocation)
                {
                    Point mouseLocation = e.Location;
                    // Probes 10 pixels above the band to find the segment over this column.
                    mouseLocation.Y = ControlHeight - 10;
                    tempsegment = (GradeSegment)GetSegment(mouseLocation);
                }

                if (tempsegment != null)
                {
                    segmentDescription = String.Format("Grade: {0:0.000}%, Distance: {1:0.000} {2}", tempsegment.Grade, UserConfiguration.Distance(tempsegment.Distance), UserConfiguration.DistanceUnits);
                    if (segmentDescription != this.mSegmentDescription)
                    {
                        this.mSegmentDescription = segmentDescription;
                    }
                }
                else
                {
                    // Clears the description when nothing is under the pointer.
                    if (segmentDescription != this.mSegmentDescription)
                    {
                        this.mSegmentDescription = segmentDescription;
                    }
                }

                this.Refresh();
            }
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            this.mShowCursorLocation = false;
            this.Refresh();
        }

        /// <summary>
        /// Handles a segment-type button dropped on the control: the dropped text names a
        /// SegmentType value, an editor dialog asks for its parameters, and the new segments are
        /// placed relative to mLeftSegment and mRightSegment before everything is recomputed.
        /// </summary>
        void OnDragDrop(object sender, DragEventArgs e)
        {
            this.mShowCursor = false;
            GradeSegment mouseClickSegment = null;

            string segmentTitle = e.Data.GetData(DataFormats.Text).ToString();
            // Parsing is case-sensitive; text that names no SegmentType throws.
            SegmentButton.SegmentType segmentType = (SegmentButton.SegmentType)Enum.Parse(typeof(SegmentButton.SegmentType), segmentTitle, false);
            SegmentEditor segmentEditor = new SegmentEditor(segmentType, null, mTrainingType);

            if (segmentEditor.ShowDialog() == DialogResult.OK)
            {
                switch (segmentType)
                {
                    case SegmentButton.SegmentType.Ascend:
                    case SegmentButton.SegmentType.Level:
                    case SegmentButton.SegmentType.Decend:
                        // The distance is converted from the user's units to kilometres, then
                        // multiplied by 1000.
                        mouseClickSegment = GradeSegment.Create(segmentEditor.mGradeParameters.mGrade, (float)(UserConfiguration.FromSelectedUnitsToKilometers(segmentEditor.mGradeParameters.mDistance) * 1000));
                        // With no neighbour recorded the segment is appended; with a right
                        // neighbour it goes before it; otherwise after the left one.
                        if (this.mLeftSegment == null && this.mRightSegment == null)
                        {
                            this.AddGradeSegment(mouseClickSegment);
                        }
                        else if (this.mRightSegment != null)
                        {
                            this.InsertGradeSegment((GradeSegment)this.mRightSegment, mouseClickSegment, InsertionType.Before);
                        }
                        else
                        {
                            this.InsertGradeSegment((GradeSegment)this.mLeftSegment, mouseClickSegment, InsertionType.After);
                        }
                        break;
                    case SegmentButton.SegmentType.GradualGradeUp:
                    case SegmentButton.SegmentType.GradualGradeDn:
                        float startgrade = segmentEditor.mGradualGradeParameters.mStartGrade;
                        float endgrade = segmentEditor.mGradualGradeParameters.mEndGrade;
                        int segments = segmentEditor.mGradualGradeParameters.mNumberOfSegments;
                        // The total length is split evenly; e.g. 1 km over 5 segments gives 200
                        // each.
                        float segmentlength = (float)UserConfiguration.FromSelectedUnitsToKilometers(segmentEditor.mGradualGradeParameters.mSegmentLength) / segments * 1000;
                        // Grades step evenly from start to end inclusive; e.g. 2 to 6 over 5
                        // segments gives 2, 3, 4, 5 and 6.
                        float gradestep = (endgrade - startgrade) / (segments - 1);

                        for (int loop = 0; loop < segments; loop++)
                        {
                            mouseClickSegment = GradeSegment.Create(startgrade + (gradestep * loop), segmentlength);
                            if (this.mLeftSegment == null && this.mRightSegment == null)
                            {
                                this.AddGradeSegment(mouseClickSegment);
                            }
                            else if (this.mRightSegment != null)
                            {
                                // Inserting each one before the same right segment keeps them in
                                // order.
                                this.InsertGradeSegment((GradeSegment)this.mRightSegment, mouseClickSegment, InsertionType.Before);
                            }
                            else
                            {
                                this.InsertGradeSegment((GradeSegment)this.mLeftSegment, mouseClickSegment, InsertionType.After);
                                // Moving mLeftSegment to the newest segment makes the next one go
                                // after it, keeping the sequence in order.
                                this.mLeftSegment = mouseClickSegment;
                            }
                        }
                        break;
                    default:
                        break;
                }

                // Elevations are re-chained first because the maximum elevation and the total gain
                // depend on them; layout follows, then the repaint.
                this.UpdateElevations();
                this.UpdateMaximumElevation();
                this.UpdateSegments();
                this.CalculateTotalElevationGain();
                this.Refresh();
            }
        }

        /// <summary>
        /// Chains elevations from 100: each segment begins at the ElevationEnd the previous one
        /// reports once its own begin has been set.
        /// </summary>
        void UpdateElevations()
        {
            float elevation = 100;
            foreach (GradeSegment gradeSegment in this.mGradeSegments)
            {
                gradeSegment.ElevationBegin = elevation;
                elevation = gradeSegment.ElevationEnd;
            }
        }

        /// <summary>
        /// Before the menu opens while editing, updates the selection at the pointer and enables
        /// the items only if a segment is selected; Edit is disabled for a multiple selection.
        /// </summary>
        void OnContextMenuPopup(object sender, System.EventArgs e)
        {
            if (this.Editing == true)
            {
                // With Ctrl held and a selection already present the highlight call gets false as
                // its second argument, otherwise true.
                if (IsAnySegmentSelected() && ModifierKeys == Keys.Control)
                {
                    HighlightSelectedSegment(this.PointToClient(MousePosition),false);
                }
                else
                {
                    HighlightSelectedSegment(this.PointToClient(MousePosition), true);
                }

                GradeSegment gradeSegment = null;
                for (int gradeSegmentIndex = 0; gradeSegmentIndex < this.mGradeSegments.Count && gradeSegment == null; gradeSegmentIndex++)
                {
                    if (this.mGradeSegments[gradeSegmentIndex].Selected == true)
                    {
                        gradeSegment = this.mGradeSegments[gradeSegmentIndex];
                    }
                }

                foreach (System.Windows.Forms.MenuItem item in this.mMenu.MenuItems)
                {
                    item.Enabled = gradeSegment != null;
                }

                if (IsMultipleSegmentSelected())
                {
                    this.mMenu.MenuItems[0].Enabled = false;
                }
            }
        }

        /// <summary>
        /// Edits the first selected segment; the editor opens as a Level segment with that
        /// segment's values.
        /// </summary>
        void OnEdit(object sender, System.EventArgs args)
        {
            if (this.mEditing == true)
            {
                GradeSegment gradeSegment = null;
                for (int gradeSegmentIndex = 0; gradeSegmentIndex < this.mGradeSegments.Count && gradeSegment == null; gradeSegmentIndex++)
                {
                    if (this.mGradeSegments[gradeSegmentIndex].Selected == true)
                    {
                        gradeSegment = this.mGradeSegments[gradeSegmentIndex];
                    }
                }

                if (gradeSegment != null)
                {
                    SegmentEditor editor = new SegmentEditor(SegmentButton.SegmentType.Level, gradeSegment, mTrainingType);
                    if (editor.ShowDialog() == DialogResult.OK)
                    {
                        gradeSegment.Grade = editor.mGradeParameters.mGrade;
                        // The dialog distance is converted to kilometres and then multiplied by
                        // 1000, as when the segment was created.
                        gradeSegment.Distance = (float)(UserConfiguration.FromSelectedUnitsToKilometers(editor.mGradeParameters.mDistance) * 1000);
                        this.UpdateElevations();
                        this.UpdateMaximumElevation();
                        this.CalculateTotalElevationGain();
                    }
                    // Runs even when the dialog is cancelled; it rebuilds the brushes and calls
                    // the base size handler.
                    this.OnSizeChanged(args);
                }
            }
        }

        void OnDelete(object sender, System.EventArgs args)
        {
            if (this.mEditing == true)
            {
                // Selected segments are gathered first and removed afterwards, so the index loop
                // never runs over a list that is shrinking.
                List<GradeSegment> deleteLater = new List<GradeSegment>();
                for (int gradeSegmentIndex = 0; gradeSegmentIndex < this.mGradeSegments.Count; gradeSegmentIndex++)
                {
                    if (this.mGradeSegments[gradeSegmentIndex].Selected == true)
                    {
                        deleteLater.Add(this.mGradeSegments[gradeSegmentIndex]);
                    }
                }

                foreach (GradeSegment gradeSegment in deleteLater)
                {
                    this.mGradeSegments.Remove(gradeSegment);
                }

                if (deleteLater.Count > 0)
                {
                    // The later segments close the gap, so elevations, the maximum and the total
                    // gain are computed again before the layout is redone through OnSizeChanged,
                    // which runs base.OnSizeChanged after rebuilding the brushes.
                    this.UpdateElevations();
                    this.UpdateMaximumElevation();
                    this.CalculateTotalElevationGain();
                    this.OnSizeChanged(args);
                }
            }
        }

        // For retrieving data
        public ReadOnlyCollection<GradeSegment> GradeSegments
        {
            get
            {
                // Callers get a read-only view, so changes go through the editing methods.
                return this.mGradeSegments.AsReadOnly();
            }
        }

        /// <summary>
        /// The course length as of the last UpdateSegments.
        /// </summary>
        public double TotalDistance
        {
            get
            {
                return this.mTotalDistance;
            }
        }

        /// <summary>
        /// Disposes the designer components, then lets the base class release its own resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        /// <summary>
        /// Designer setup: allows drops and wires the drag events and the paint handler; the
        /// constructor calls it last.
        /// </summary>
        void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // GradeDisplay
            // 
            this.AllowDrop = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Name = "GradeDisplay";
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
