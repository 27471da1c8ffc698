using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Ixtezo.Sycle {

    /// <summary>
    /// Base for every shaded piece on the plan. A subclass fills mPoints in UpdatePoints, and
    /// OverrideColor must run before Paint or Dispose, because both use the pens and brushes
    /// without a null check.
    /// </summary>
    public abstract class Segment : IDisposable {

        /// <summary>
        /// Corners in plan coordinates, without scroll offset. Paint needs at least four entries
        /// and treats them in order 0→1→2→3 around the shape.
        /// </summary>
        protected PointF[] mPoints;

        private Int32 mHeight;
        private Single mWidth;

        protected Pen mLightLightPen;
        protected Pen mLightPen;
        protected Pen mDarkDarkPen;
        protected Pen mDarkPen;
        protected SolidBrush mFillBrush;
        protected SolidBrush mLightFillBrush;

        private Boolean mSelected = false;

        /// <summary>
        /// The link lives on the segment itself, so a segment can sit in only one SegmentList at a
        /// time. Adding it to a second list cuts the first one after it.
        /// </summary>
        internal Segment mNext;

        public abstract void UpdatePoints();

        protected Segment() { }

        /// <summary>
        /// Disposes of resources.
        /// </summary>
        public virtual void Dispose() {
            // Releases the GDI objects made by OverrideColor. It throws if OverrideColor never
            // ran.
            mLightLightPen.Dispose();
            mLightPen.Dispose();
            mDarkDarkPen.Dispose();
            mDarkPen.Dispose();
            mFillBrush.Dispose();
            mLightFillBrush.Dispose();
        }

        /// <summary>
        /// Overrides the color scheme with the given color.
        /// </summary>
        /// <param name="color">The new color.</param>
        public void OverrideColor(Color color) {
            // Each call makes six new GDI objects and replaces the references to the earlier ones.
            mLightLightPen = new Pen(ControlPaint.LightLight(color));
            mLightPen = new Pen(ControlPaint.Light(color));
            // Two passes darken by 64 per channel in total, which gives the darkest edge.
            mDarkDarkPen = new Pen(Subdue(Subdue(color)));
            mDarkPen = new Pen(Subdue(color));
            mFillBrush = new SolidBrush(color);
            // The selected fill is lighter than the LightLight shade, so a selected piece stands
            // out against its normal fill.
            mLightFillBrush = new SolidBrush(ControlPaint.Light(ControlPaint.LightLight(color)));
        }

        /// <summary>
        /// Darkens each channel by 32 and clamps at 0, for example (100, 20, 200) becomes (68, 0,
        /// 168). Alpha is dropped, because the three-argument FromArgb always gives an opaque
        /// colour.
        /// </summary>
        protected static Color Subdue(Color color) {
            Int32 r = color.R - 32;
            Int32 b = color.B - 32;
            Int32 g = color.G - 32;
            if (r < 0) { r = 0; }
            if (b < 0) { b = 0; }
            if (g < 0) { g = 0; }
            return Color.FromArgb(r, g, b);
        }

        public Int32 Height {
            get { return mHeight; }
            // The stored value is one less than the value assigned, so after Height = 50 the
            // getter returns 49.
            set { mHeight = (value - 1); }
        }
        public Single Width {
            get { return mWidth; }
            set { mWidth = value; }
        }

        internal Boolean Selected {
            get { return mSelected; }
            set { mSelected = value; }
        }

        /// <summary>
        /// Paints the segment using the passed in graphics object.
        /// </summary>
        /// <param name="dc">The graphics object to use to paint the segment.</param>
        /// <param name="offset">Aspect offset, should be control's horizontal scroll and vertical scroll offset.</param>
        internal void Paint(Graphics dc, SizeF offset) {
            // A segment whose points are not computed yet is skipped silently instead of throwing.
            if (mPoints != null) {
                // Works on a shifted copy so that the scroll offset never changes mPoints, which
                // HitTest still uses in plan coordinates.
                PointF[] pts = new PointF[mPoints.Length];
                for (Int32 i = 0; i < mPoints.Length; i++) {
                    pts[i] = PointF.Add(mPoints[i], offset);
                }
                // If the segment is selected, its fill color should be different.
                if (Selected) {
                    dc.FillPolygon(mLightFillBrush, pts);
                } else {
                    dc.FillPolygon(mFillBrush, pts);
                }
                // Bevel: edges 0→1 and 1→2 get light lines, and edges 2→3 and 3→0 get dark lines,
                // so the piece looks raised. Each second line is moved by a pixel or two so it
                // runs just inside the first one.
                dc.DrawLine(mLightLightPen, pts[0], pts[1]);
                dc.DrawLine(mLightLightPen, pts[1], pts[2]);
                dc.DrawLine(mLightPen, PointF.Add(pts[0], new SizeF(1, 0)), PointF.Add(pts[1], new SizeF(1, 1)));
                dc.DrawLine(mLightPen, PointF.Add(pts[1], new SizeF(1, 0)), PointF.Add(pts[2], new SizeF(0, 1)));
                dc.DrawLine(mDarkDarkPen, PointF.Add(pts[2], new SizeF(0, 1)), PointF.Add(pts[3], new SizeF(0, 0)));
                dc.DrawLine(mDarkDarkPen, PointF.Add(pts[3], new SizeF(0, 0)), PointF.Add(pts[0], new SizeF(0, 0)));
                dc.DrawLine(mDarkPen, PointF.Add(pts[2], new SizeF(-1, 2)), PointF.Add(pts[3], new SizeF(-1, -1)));
                dc.DrawLine(mDarkPen, PointF.Add(pts[3], new SizeF(-2, -1)), PointF.Add(pts[0], new SizeF(1, -1)));
            }
        }

        /// <summary>
        /// Hit testing method to determine if the given point is in the region of the bars.
        /// </summary>
        /// <param name="point">The point to test.</param>
        /// <returns>true if the point was within the region.</returns>
        internal Boolean HitTest(PointF point) {
            // mPoints must be set here, because unlike Paint there is no null guard. The point
            // must be in plan coordinates, without the scroll offset that Paint adds.
            GraphicsPath path = new GraphicsPath();
            path.AddPolygon(mPoints);
            // The path and the region are GDI objects, so both are disposed before the result is
            // returned.
            Region region = new Region(path);
            Boolean result = region.IsVisible(point);
            path.Dispose();
            region.Dispose();
            return result;
        }

    }

    /// <summary>
    /// A list of Segment objects.
    /// Its a true linked list.
    /// </summary>
    public class SegmentList: IEnumerable {

        protected Segment mHead;
        protected Segment mTail;

        protected Int32 mCount;

        public SegmentList() {
            mHead = null;
            mTail = null;
            mCount = 0;
        }

        /// <summary>
        /// Appends the given segment to the end of the linked list.
        /// </summary>
        /// <param name="segment">The segment to append.</param>
        public void Add(Segment segment) {
            // A segment removed earlier, or left from Clear, still links to its old successor.
            segment.mNext = null;
            // When the list is empty, the new segment becomes both head and tail.
            if (mHead == null) {
                mHead = segment;
                mTail = mHead;
            } else {
                mTail.mNext = segment;
                mTail = mTail.mNext;
            }
            mCount++;
        }

        /// <summary>
        /// Inserts the given segment after the given location in the linked list.
        /// </summary>
        /// <param name="location">The location at which to insert the given segment.</param>
        /// <param name="segment">The segment to insert.</param>
        public void Insert(Int32 location, Segment segment) {
            // Putting it at the beginning is a special case.
            if (location == 0) {
                // On an empty list this sets mHead, and the tail check below then sets mTail, so
                // the list stays consistent.
                segment.mNext = mHead;
                mHead = segment;
            } else {
                Segment current = mHead;
                for (Int32 i = 0; i < location; i++) {
                    if (current == null) {
                        throw new Exception("Location does not exist.");
                    }
                    if (i == location - 1) {
                        segment.mNext = current.mNext;
                        current.mNext = segment;
                        break;
                    }
                    current = current.mNext;
                }
            }
            // The tail moves only when the new segment has no successor, meaning it went in at the
            // end.
            if (segment.mNext == null) {
                mTail = segment;
            }
            mCount++;
        }

        /// <summary>
        /// Removes the given segment from the linked list.
        /// </summary>
        /// <param name="segment">The segment to remove.</param>
        public void Remove(Segment segment) {
            if (segment == mHead) {
                mHead = mHead.mNext;
                if (mHead == null) {
                    mTail = null;
                }
                mCount--;
            } else {
                Segment previous = mHead;
                Segment current = mHead.mNext;
                while (current != null) {
                    if (current == segment) {
                        previous.mNext = current.mNext;
                        // Removing the last node moves the tail back to its predecessor so that
                        // Add keeps appending in the right place.
                        if (current == mTail) {
                            mTail = previous;
                        }
                        mCount--;
                        break;
                    }
                    previous = current;
                    current = current.mNext;
                }
            }
        }

        /// <summary>
        /// Only drops the references. The segments keep their mNext links, which Add resets, and are
        /// not disposed.
        /// </summary>
        public void Clear() {
            mHead = null;
            mTail = null;
            mCount = 0;
        }

        IEnumerator IEnumerable.GetEnumerator() {
            return GetEnumerator();
        }

        public SegmentEnum GetEnumerator() {
            return new SegmentEnum(mHead);
        }

        public Int32 Length {
            get { return mCount; }
        }
        public Int32 Count {
            get { return mCount; }
        }
        /// <summary>
        /// Walks from the head on every access, so a loop over indices costs O(n²). Use foreach for
        /// a linear pass.
        /// </summary>
        public Segment this[Int32 index] {
            get {
                if (index < 0 || index > mCount) {
                    throw new ArgumentOutOfRangeException("Index out of range.");
                }
                Segment segment = mHead;
                for (Int32 i = 0; i < index; i++) {
                    if (segment == null) {
                        return null;
                    }
                    if (i == index) {
                        break;
                    }
                    segment = segment.mNext;
                }
                return segment;
            }
        }

    }

    /// <summary>
    /// Enumerator class to be used with SegmentList, which must implement
    /// IEnumerator.
    /// </summary>
    public class SegmentEnum: IEnumerator {

        private Segment mHead;

        private Segment mCurrent;

        internal SegmentEnum(Segment head) {
            mHead = head;
            mCurrent = null;
        }

        /// <summary>
        /// Moves the current segment pointer to the next segment in the list.
        /// The first call to this method will return the head segment in the 
        /// linked list.
        /// <para>
        /// NOTE: If the current segment pointer is set to null because it has went outside
        /// of the bounds of the segment list, you can call this method again which will
        /// reset the current segment pointer back to the head segment of the linked list.
        /// </para>
        /// </summary>
        /// <returns>true if the current segment pointer is not null.</returns>
        public Boolean MoveNext() {
            // A null current means "before the head", both at the start and after running off the
            // end. So after false, the next call starts again at the head.
            if (mCurrent == null) {
                mCurrent = mHead;
            } else {
                mCurrent = mCurrent.mNext;
            }
            return (mCurrent != null);
        }

        /// <summary>
        /// Resets the current segment pointer back to null before the linked list of segments
        /// begin.
        /// </summary>
        public void Reset() {
            mCurrent = null;
        }

        Object IEnumerator.Current {
            get { return Current; }
        }

        /// <summary>
        /// Gets the current segment in the segment list.
        /// </summary>
        public Segment Current {
            get {
                try {
                    return mCurrent;
                } catch (IndexOutOfRangeException) {
                    throw new InvalidOperationException();
                }
            }
        }

    }

    /// <summary>
    /// This class is a list of grade segments outside of the normal list of segments.
    /// This class will prevent you from adding any type of segment in this class that
    /// is not a grade segment.
    /// </summary>
    public class GradeSegmentList: SegmentList {

        /// <summary>
        /// Hides the base indexer with a typed cast. It throws InvalidCastException if a non-grade
        /// segment was added through the inherited Add.
        /// </summary>
        new public GradeSegment this[Int32 index] {
            get { return (GradeSegment)base[index]; }
        }

        /// <summary>
        /// Returns a read-only collection of grade segments in this list.
        /// </summary>
        /// <returns>A read-only collection of grade segments.</returns>
        public ReadOnlyCollection<GradeSegment> AsReadOnly() {
            List<GradeSegment> gsList = new List<GradeSegment>();
            // Copies the current chain into a new list, so later Add or Remove calls do not change
            // the returned collection.
            GradeSegment gs = ((GradeSegment)mHead);
            while (gs != null) {
                gsList.Add(gs);
                gs = (GradeSegment)gs.mNext;
            }
            return gsList.AsReadOnly();
        }

    }

    /// <summary>
    /// This class is a list of IntervalSegments. Does not implement
    /// the IList interface precisely, but has a lot of the same
    /// methods as a list.
    /// </summary>
    public class IntervalSegmentList : SegmentList {

        /// <summary>
        /// Same typed-cast pattern as GradeSegmentList. Every node must be an IntervalSegment.
        /// </summary>
        new public IntervalSegment this[Int32 index] {
            get { return (IntervalSegment)base[index]; }
        }

        public ReadOnlyCollection<IntervalSegment> AsReadOnly() {
            List<IntervalSegment> isList = new List<IntervalSegment>();
            IntervalSegment entry = (IntervalSegment)mHead;
            while (entry != null) {
                isList.Add(entry);
                entry = (IntervalSegment)entry.mNext;
            }
            return isList.AsReadOnly();
        }

    }

    internal class SegmentEditor: Form {

        internal class GradeParameters {

            internal Single mGrade;
            internal Single mDistance;

        }

        internal class GradualGradeParameters {

            internal Single mStartGrade;
            internal Single mEndGrade;
            internal Single mSegmentLength;
            internal Byte mNumberOfSegments;

        }

        internal class RampParameters {

            public UInt16 mPercentBegin;
            public UInt16 mPercentEnd;
            public UInt16 mTime;

        }

        internal class PlateauParameters {

            public UInt16 mPercentFtp;
            public UInt16 mTime;

        }

        internal class PairParameters {

            public UInt16 mFirstPercent;
            public UInt16 mFirstTime;
            public UInt16 mSecondPercent;
            public UInt16 mSecondTime;
            public UInt16 mIterations;

        }

        /// <summary>
        /// Fixed warm-up primer: 30 s at 95 %, then 30 s at 105 %, then 30 s at 115 %, then rest at
        /// 50 %. The dialog offers no input for it.
        /// </summary>
        internal class LegPriming {

            public UInt16 mFirstPercent = 95;
            public UInt16 mFirstTime = 30;
            public UInt16 mSecondPercent = 105;
            public UInt16 mSecondTime = 30;
            public UInt16 mThirdPercent = 115;
            public UInt16 mThirdTime = 30;
            public UInt16 mRestPercent = 50;

        }

        private SegmentButton.SegmentType mSegmentType;

        internal GradeEditor mGradeEditor;
        internal GradualGradeEditor mGradualGradeEditor;
        internal IntervalPairEditor mIntervalPairEditor;
        internal IntervalPlateauEditor mIntervalPlateauEditor;
        internal IntervalRampUpDownEditor mIntervalRampUpDownEditor;

        internal GradeParameters mGradeParameters;
        internal GradualGradeParameters mGradualGradeParameters;
        internal RampParameters mRampParameters;
        internal PlateauParameters mPlateauParameters;
        internal PairParameters mPairParameters;
        internal LegPriming mLegPriming;

        [SuppressMessage("Microsoft.MSInternal", "CA903:InternalNamespaceShouldNotContainPublicTypes")]
        internal SegmentEditor(SegmentButton.SegmentType segmentType, 
                               Segment segment, 
                               TrainingType type) {
            IntervalSegment intervalSegment = null;
            GradeSegment gradeSegment = null;
            if (segment is IntervalSegment) {
                intervalSegment = (segment as IntervalSegment);
            } else {
                gradeSegment = (segment as GradeSegment);
            }
            this.mSegmentType = segmentType;
            this.InitializeComponent();

            // All editors share the same location, and the switch adds only the one that matches
            // segmentType, so they never overlap on screen.
            this.mGradeEditor = new GradeEditor();
            this.mGradeEditor.Location = new Point(12, 12);
            this.mGradualGradeEditor = new GradualGradeEditor();
            this.mGradualGradeEditor.Location = new Point(12, 12);
            this.mIntervalPairEditor = new IntervalPairEditor(type);
            this.mIntervalPairEditor.Location = new Point(12, 12);
            this.mIntervalPlateauEditor = new IntervalPlateauEditor(type);
            this.mIntervalPlateauEditor.Location = new Point(12, 12);
            this.mIntervalRampUpDownEditor = new IntervalRampUpDownEditor(type);
            this.mIntervalRampUpDownEditor.Location = new Point(12, 12);
            
            switch (segmentType) {
                case SegmentButton.SegmentType.RampUp:
                    this.mRampParameters = new RampParameters();
                    if (intervalSegment == null) {
                        // A new ramp up goes from 40 % to 80 %. Heart-rate plans get 300 s,
                        // because heart rate reacts more slowly, while power plans get 30 s.
                        this.mIntervalRampUpDownEditor.mPercentFtpBegin.Value = 40;
                        this.mIntervalRampUpDownEditor.mPercentFtpEnd.Value = 80;
                        if (type == TrainingType.HeartRateInterval) {
                            this.mIntervalRampUpDownEditor.mRampTime.Value = 5 * 60;   // Default is 5 minutes.
                        } else {
                            this.mIntervalRampUpDownEditor.mRampTime.Value = 30;        // Default is 30 seconds.
                        }
                    } else {
                        this.mIntervalRampUpDownEditor.mPercentFtpBegin.Value = intervalSegment.PercentBegin;
                        this.mIntervalRampUpDownEditor.mPercentFtpEnd.Value = intervalSegment.PercentEnd;
                        this.mIntervalRampUpDownEditor.mRampTime.Value = intervalSegment.Time;
                    }
                    this.Controls.Add(mIntervalRampUpDownEditor);
                    break;

                case SegmentButton.SegmentType.RampDown:
                    this.mRampParameters = new RampParameters();
                    if (intervalSegment == null) {
                        this.mIntervalRampUpDownEditor.mPercentFtpBegin.Value = 80;
                        this.mIntervalRampUpDownEditor.mPercentFtpEnd.Value = 40;
                        if (type == TrainingType.HeartRateInterval) {
                            this.mIntervalRampUpDownEditor.mRampTime.Value = 5 * 60;   // Default is 5 minutes.
                        } else {
                            this.mIntervalRampUpDownEditor.mRampTime.Value = 30;        // Default is 30 seconds.
                        }
                    } else {
                        this.mIntervalRampUpDownEditor.mPercentFtpBegin.Value = intervalSegment.PercentBegin;
                        this.mIntervalRampUpDownEditor.mPercentFtpEnd.Value = intervalSegment.PercentEnd;
                        this.mIntervalRampUpDownEditor.mRampTime.Value = intervalSegment.Time;
                    }
                    this.Controls.Add(mIntervalRampUpDownEditor);
                    break;

                case SegmentButton.SegmentType.Plateau:
                    this.mPlateauParameters = new PlateauParameters();
                    if (intervalSegment == null) {
                        this.mIntervalPlateauEditor.mPlateauPercentFtp.Value = 80;
                        if (type == TrainingType.HeartRateInterval) {
                            this.mIntervalPlateauEditor.mPlateauTime.Value = 5 * 60;   // Default is five minutes.
                        } else {
                            this.mIntervalPlateauEditor.mPlateauTime.Value = 30;        // Default is 30 seconds.
                        }
                    } else {
                        // A plateau keeps a single level, so it is read from PercentBegin.
                        this.mIntervalPlateauEditor.mPlateauPercentFtp.Value = intervalSegment.PercentBegin;
                        this.mIntervalPlateauEditor.mPlateauTime.Value = intervalSegment.Time;
                    }
                    this.Controls.Add(mIntervalPlateauEditor);
                    break;

                case SegmentButton.SegmentType.Pair:
                    // The pair editor is not pre-filled here, even when an existing segment is
                    // edited.
                    this.mPairParameters = new PairParameters();
                    this.Controls.Add(mIntervalPairEditor);
                    break;

                case SegmentButton.SegmentType.LegPrimer:
                    this.mLegPriming = new LegPriming();
                    // No user input for this one.
                    break;

                case SegmentButton.SegmentType.Ascend:
                case SegmentButton.SegmentType.Decend:
                case SegmentButton.SegmentType.Level:
                    this.mGradeParameters = new GradeParameters();
                    if (gradeSegment == null) {
                        // A new grade piece defaults to a flat grade of 0 and a distance of 1.
                        this.mGradeEditor.mGrade.Value = 0.0M;
                        this.mGradeEditor.mDistance.Value = 1.0M;
                    } else {
                        this.mGradeEditor.mGrade.Value = (Decimal)gradeSegment.Grade;
                        this.mGradeEditor.mDistance.Value = (Decimal)UserConfiguration.Distance(gradeSegment.Distance);
                    }
                    this.Controls.Add(mGradeEditor);
                    break;

                case SegmentButton.SegmentType.GradualGradeUp:
                    this.mGradualGradeParameters = new GradualGradeParameters();
                    if (gradeSegment == null) {
                        this.mGradualGradeEditor.mStartGrade.Value = 0.0M;
                        this.mGradualGradeEditor.mEndGrade.Value = 1.0M;
                        this.mGradualGradeEditor.mNumberOfSegments.Value = 10.0M;
                        this.mGradualGradeEditor.mSegmentLength.Value = 1.0M;
                    } else {
                        // Gradual grades can only be created, not edited.
                        throw new Exception("Not supported.");
                    }
                    this.Controls.Add(mGradualGradeEditor);
                    break;

                case SegmentButton.SegmentType.GradualGradeDn:
                    this.mGradualGradeParameters = new GradualGradeParameters();
                    if (gradeSegment == null) {
                        this.mGradualGradeEditor.mStartGrade.Value = 1.0M;
                        this.mGradualGradeEditor.mEndGrade.Value = 0.0M;
                        this.mGradualGradeEditor.mNumberOfSegments.Value = 10.0M;
                        this.mGradualGradeEditor.mSegmentLength.Value = 1.0M;
                    } else {
                        throw new Exception("Not supported.");
                    }
                    this.Controls.Add(mGradualGradeEditor);
                    break;

            }
        }

        /// <summary>
        /// Fires when the user hits OK to exit the dialog.
        /// We need to note all the values that the user entered into the
        /// segment building, so we can build the graph and save the segment
        /// information if we need to.
        /// </summary>
        /// <param name="sender">Not used.</param>
        /// <param name="e">Not used.</param>
        private void OnOk(System.Object sender, System.EventArgs e) {
            switch (this.mSegmentType) {
                case SegmentButton.SegmentType.RampUp:
                case SegmentButton.SegmentType.RampDown:
                    this.mRampParameters.mPercentBegin = (UInt16)this.mIntervalRampUpDownEditor.mPercentFtpBegin.Value;
                    this.mRampParameters.mPercentEnd = (UInt16)this.mIntervalRampUpDownEditor.mPercentFtpEnd.Value;
                    // When the seconds box is not checked, the value is in minutes and is
                    // multiplied by 60, so 5 becomes 300 s. Converting a decimal to UInt16 throws
                    // OverflowException above 65535, which is about 1092 minutes.
                    if (this.mIntervalRampUpDownEditor.mRampSeconds.Checked) {
                        this.mRampParameters.mTime = (UInt16)this.mIntervalRampUpDownEditor.mRampTime.Value;
                    } else {
                        this.mRampParameters.mTime = (UInt16)(this.mIntervalRampUpDownEditor.mRampTime.Value * 60);
                    }
                    break;

                case SegmentButton.SegmentType.Plateau:
                    this.mPlateauParameters.mPercentFtp = (UInt16)this.mIntervalPlateauEditor.mPlateauPercentFtp.Value;
                    if (this.mIntervalPlateauEditor.mPlateauSeconds.Checked) {
                        this.mPlateauParameters.mTime = (UInt16)this.mIntervalPlateauEditor.mPlateauTime.Value;
                    } else {
                        this.mPlateauParameters.mTime = (UInt16)(this.mIntervalPlateauEditor.mPlateauTime.Value * 60);
                    }
                    break;

                case SegmentButton.SegmentType.Pair:
                    this.mPairParameters.mFirstPercent = (UInt16)this.mIntervalPairEditor.mPercentFtpFirst.Value;
                    if (this.mIntervalPairEditor.mFirstIntervalSeconds.Checked) {
                        this.mPairParameters.mFirstTime = (UInt16)this.mIntervalPairEditor.mFirstIntervalTime.Value;
                    } else {
                        this.mPairParameters.mFirstTime = (UInt16)(this.mIntervalPairEditor.mFirstIntervalTime.Value * 60);
                    }
                    this.mPairParameters.mSecondPercent = (UInt16)this.mIntervalPairEditor.mPercentFtpSecond.Value;
                    if (this.mIntervalPairEditor.mSecondIntervalSeconds.Checked) {
                        this.mPairParameters.mSecondTime = (UInt16)this.mIntervalPairEditor.mSecondIntervalTime.Value;
                    } else {
                        this.mPairParameters.mSecondTime = (UInt16)(this.mIntervalPairEditor.mSecondIntervalTime.Value * 60);
                    }
                    this.mPairParameters.mIterations = (UInt16)this.mIntervalPairEditor.mIterations.Value;
                    break;

                case SegmentButton.SegmentType.Ascend:
                case SegmentButton.SegmentType.Decend:
                case SegmentButton.SegmentType.Level:
                    this.mGradeParameters.mGrade = (Single)this.mGradeEditor.mGrade.Value;
                    this.mGradeParameters.mDistance = (Single)this.mGradeEditor.mDistance.Value;
                    break;

                case SegmentButton.SegmentType.GradualGradeUp:
                case SegmentButton.SegmentType.GradualGradeDn:
                    this.mGradualGradeParameters.mStartGrade = (Single)this.mGradualGradeEditor.mStartGrade.Value;
                    this.mGradualGradeParameters.mEndGrade = (Single)this.mGradualGradeEditor.mEndGrade.Value;
                    // The Byte conversion throws OverflowException above 255 segments.
                    this.mGradualGradeParameters.mNumberOfSegments = (Byte)this.mGradualGradeEditor.mNumberOfSegments.Value;
                    this.mGradualGradeParameters.mSegmentLength = (Single)this.mGradualGradeEditor.mSegmentLength.Value;
                    break;
            }
        }

        private IContainer components = null;
        private Button button1;
        private Button button2;

        protected override void Dispose(Boolean disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            this.button1 = new System.Windows.Forms.Button();
            this.button2 = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // button1
            // 
            this.button1.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.button1.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.button1.Location = new System.Drawing.Point(285, 167);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(75, 23);
            this.button1.TabIndex = 3;
            this.button1.Text = "Cancel";
            this.button1.UseVisualStyleBackColor = true;
            // 
            // button2
            // 
            this.button2.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.button2.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.button2.Location = new System.Drawing.Point(204, 167);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(75, 23);
            this.button2.TabIndex = 3;
            this.button2.Text = "OK";
            this.button2.UseVisualStyleBackColor = true;
            this.button2.Click += new System.EventHandler(this.OnOk);
            // 
            // SegmentEditor
            // 
            this.AcceptButton = this.button2;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(372, 202);
            this.Controls.Add(this.button2);
            this.Controls.Add(this.button1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "SegmentEditor";
            this.Text = "Interval Editor";
            this.ResumeLayout(false);
        }
    }

}
