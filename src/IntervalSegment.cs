/*
 * Represents one interval whose percent value runs linearly from a begin value to an end value
 * over a time, drawn as a four-point polygon coloured by the power or heart-rate zone of its begin
 * percent. Create builds the segment and, for a ramp, splits it into one sub-interval per zone
 * range it crosses, each with its own share of the time; a static flag stops those sub-intervals
 * from being split again. Setting begin, end or time through the properties rebuilds the
 * sub-intervals, and Update also notifies the parent display and recreates the pens and brushes.
 * UpdatePoints scales every segment against the shared static mMaximumPercent and lays the
 * sub-intervals along the parent's sloped top edge. PaintInterval draws the sub-intervals in place
 * of the whole segment when any exist.
 */
using System.Drawing;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Ixtezo.Sycle
{
    public sealed class IntervalSegment : Segment
    {
        internal const int PowerHeightRestriction = 125;
        internal const int HeartRateHeightRestriction = 125;

        ushort mPercentBegin;
        ushort mPercentEnd;
        float mTime;
        /// <summary>
        /// Zone pieces of a ramp; empty for a level segment and for any segment built while
        /// generation is switched off.
        /// </summary>
        List<IntervalSegment> mSubIntervals;

        /// <summary>
        /// Static, so it applies to every segment: power zones are used while it equals
        /// PowerHeightRestriction and heart-rate zones otherwise, and UpdatePoints subtracts it
        /// from the height.
        /// </summary>
        protected internal static int HeightRestriction { get; set; } = PowerHeightRestriction;

        /// <summary>
        /// Cleared while GenerateSubIntervals runs, so the Create calls it makes for the pieces do
        /// not split those pieces again; being static, it holds for every segment during that time.
        /// </summary>
        private static bool mGenerateSubIntervals = true;

        /// <summary>
        /// Shared by all segments and starting at 0, so it must be given a positive value before
        /// UpdatePoints is called.
        /// </summary>
        internal static ushort mMaximumPercent = 0;
        /// <summary>
        /// Create does not assign this, so it must be set before Update is called or the call to
        /// UpdateSegments fails.
        /// </summary>
        internal IntervalDisplay mParent;

        /// <summary>
        /// Private, so instances come only from Create.
        /// </summary>
        IntervalSegment()
        {
            mSubIntervals = new List<IntervalSegment>();
        }

        public override void Dispose()
        {
            // Pieces are disposed of before the segment's own resources.
            this.mSubIntervals.ForEach(segment => segment.Dispose());
            base.Dispose();
        }

        public static IntervalSegment Create(ushort percentBegin, float time)
        {
            return IntervalSegment.Create(percentBegin, percentBegin, time);
        }

        public static IntervalSegment Create(ushort percentBegin, ushort percentEnd, float time)
        {
            // In every branch the colour comes from the begin percent, because the last branch
            // runs only when both values are equal.
            Color color;
            if (HeightRestriction == PowerHeightRestriction)
            {
                if (percentBegin < percentEnd)
                {
                    color = PowerZoneConfiguration.GetConfiguration().GetColor(percentBegin);
                }
                else if (percentBegin > percentEnd)
                {
                    color = PowerZoneConfiguration.GetConfiguration().GetColor(percentBegin);
                }
                else
                {
                    color = PowerZoneConfiguration.GetConfiguration().GetColor(percentEnd);
                }
            }
            else
            {
                if (percentBegin < percentEnd)
                {
                    color = HeartRateZoneConfiguration.GetConfiguration().GetColor(percentBegin);
                }
                else if (percentBegin > percentEnd)
                {
                    color = HeartRateZoneConfiguration.GetConfiguration().GetColor(percentBegin);
                }
                else
                {
                    color = HeartRateZoneConfiguration.GetConfiguration().GetColor(percentEnd);
                }
            }

            IntervalSegment rtn = new IntervalSegment
            {
                mPercentBegin = percentBegin,
                mPercentEnd = percentEnd,
                mTime = time,
                mLightLightPen = new Pen(ControlPaint.LightLight(color)),
                mLightPen = new Pen(ControlPaint.Light(color)),
                mDarkDarkPen = new Pen(IntervalSegment.Subdue(IntervalSegment.Subdue(color))),
                mDarkPen = new Pen(IntervalSegment.Subdue(color)),
                mFillBrush = new SolidBrush(color),
                mLightFillBrush = new SolidBrush(ControlPaint.Light(ControlPaint.LightLight(color)))
            };

            // Runs before returning so the caller gets a ramp already split; when called from
            // inside an outer generation the flag is off and this does nothing.
            rtn.GenerateSubIntervals();

            return rtn;
        }

        void GenerateSubIntervals()
        {
            if (mGenerateSubIntervals)
            {
                PowerZoneConfiguration powerConfig = PowerZoneConfiguration.GetConfiguration();
                HeartRateZoneConfiguration heartConfig = HeartRateZoneConfiguration.GetConfiguration();

                mGenerateSubIntervals = false;

                float curTime = 0;
                // The ushort operands promote to int, so the difference is negative for a ramp
                // down and the slope, in percent per unit of time, keeps that sign.
                float slope = ((this.mPercentEnd - this.mPercentBegin) / this.mTime);

                float curPercent = this.mPercentBegin;
                ushort start = this.mPercentBegin;
                ushort begin, end;

                if (this.mPercentBegin < this.mPercentEnd)
                {
                    while (start < this.mPercentEnd)
                    {
                        if (IntervalSegment.HeightRestriction == IntervalSegment.PowerHeightRestriction)
                        {
                            // Gives the bounds of the zone that holds start.
                            powerConfig.GetZoneRange(start, out begin, out end);
                        }
                        else
                        {
                            heartConfig.GetZoneRange(start, out begin, out end);
                        }

                        // The open top zone has no upper bound (0), so it runs to the ramp's end.
                        if (end > this.mPercentEnd || end < start)
                        {
                            end = this.mPercentEnd;
                        }

                        // curPercent stays at the begin percent, so the division gives the time
                        // from the segment start to end, and subtracting curTime leaves this
                        // piece's own duration. For begin 50, end 110 and time 60 the slope is 1;
                        // if the zone holding 50 ends at 55, the first piece gets 5 and curTime
                        // becomes 5; if the next zone ends at 75, that piece gets 25 - 5 = 20.
                        float subTime = (((end - curPercent) / slope) - curTime);
                        curTime += subTime;
                        this.mSubIntervals.Add(IntervalSegment.Create(start, end, subTime));

                        // The next piece begins one percent above this one's end; after the
                        // clamped last piece, start passes mPercentEnd and the loop stops.
                        start = (ushort)(end + 1);
                    }
                }
                else if (this.mPercentBegin > this.mPercentEnd)
                {
                    while (start > this.mPercentEnd)
                    {
                        if (IntervalSegment.HeightRestriction == IntervalSegment.PowerHeightRestriction)
                        {
                            powerConfig.GetZoneRange(start, out begin, out end);
                        }
                        else
                        {
                            heartConfig.GetZoneRange(start, out begin, out end);
                        }

                        // The lowest piece is cut off at the ramp's end.
                        if (begin < this.mPercentEnd)
                        {
                            begin = this.mPercentEnd;
                        }

                        // Both the difference and the slope are negative, so the duration is
                        // positive: begin 110, end 50 and time 60 give a slope of -1, and a zone
                        // starting at 90 yields (90 - 110) / -1 - 0 = 20.
                        float subTime = (((begin - curPercent) / slope) - curTime);
                        curTime += subTime;
                        // The piece is created lower bound first, so its colour is that of its
                        // zone's lower bound.
                        this.mSubIntervals.Add(IntervalSegment.Create(begin, start, subTime));

                        // The next zone down starts one percent below this zone's lower bound; a
                        // ramp down to 0 ends here.
                        start = begin > 0 ? (ushort)(begin - 1) : begin;
                    }
                }

                // Switched back on so that later property changes and Create calls split again.
                mGenerateSubIntervals = true;
            }
        }

        public void Update(ushort percentFtp, float time)
        {
            Update(percentFtp, percentFtp, time);
        }

        /// <summary>
        /// Each property setter rebuilds the pieces, so they are rebuilt three times here and only
        /// the last build reflects all three values.
        /// </summary>
        public void Update(ushort percentBegin, ushort percentEnd, float time)
        {
            PercentBegin = percentBegin;
            PercentEnd = percentEnd;
            Time = time;

            mParent.UpdateSegments();

            // The old pens and brushes are disposed of before being replaced, since the new colour
            // needs new GDI+ objects.
            mLightLightPen.Dispose();
            mLightPen.Dispose();
            mDarkDarkPen.Dispose();
            mDarkPen.Dispose();
            mFillBrush.Dispose();
            mLightFillBrush.Dispose();

            Color color;
            if (HeightRestriction == PowerHeightRestriction)
            {
                if (percentBegin < percentEnd)
                {
                    color = PowerZoneConfiguration.GetConfiguration().GetColor(percentBegin);
                }
                else if (percentBegin > percentEnd)
                {
                    color = PowerZoneConfiguration.GetConfiguration().GetColor(percentBegin);
                }
                else
                {
                    color = PowerZoneConfiguration.GetConfiguration().GetColor(percentEnd);
                }
            }
            else
            {
                if (percentBegin < percentEnd)
                {
                    color = HeartRateZoneConfiguration.GetConfiguration().GetColor(percentBegin);
                }
                else if (percentBegin > percentEnd)
                {
                    color = HeartRateZoneConfiguration.GetConfiguration().GetColor(percentBegin);
                }
                else
                {
                    color = HeartRateZoneConfiguration.GetConfiguration().GetColor(percentEnd);
                }
            }

            mLightLightPen = new Pen(ControlPaint.LightLight(color));
            mLightPen = new Pen(ControlPaint.Light(color));
            mDarkDarkPen = new Pen(IntervalSegment.Subdue(IntervalSegment.Subdue(color)));
            mDarkPen = new Pen(IntervalSegment.Subdue(color));
            mFillBrush = new SolidBrush(color);
            mLightFillBrush = new SolidBrush(ControlPaint.Light(ControlPaint.LightLight(color)));
        }

        public override void UpdatePoints()
        {
            // Scales percent so that mMaximumPercent reaches y = HeightRestriction, which keeps
            // that many pixels free at the top. For example, with Height 325 and a maximum of 200,
            // scale is 100, so 100 percent is drawn at y = 225. A zero maximum makes this division
            // produce a non-finite scale.
            float scale = ((this.Height - IntervalSegment.HeightRestriction) / (mMaximumPercent / 100.0f));
            // Corners run bottom-left, begin height on the left, end height on the right,
            // bottom-right; screen y grows downward, so a higher percent sits higher.
            this.mPoints = new PointF[4]
            {
                new PointF(0, this.Height),
                new PointF(0, (this.Height - ((scale * this.mPercentBegin) / 100))),
                new PointF(this.Width, (this.Height - ((scale * this.mPercentEnd) / 100))),
                new PointF(this.Width, this.Height)
            };

            if (this.mSubIntervals.Count > 0)
            {
                PointF[] points;

                // This is the line through the top-left and top-right corners, so the top edge of
                // each piece lies on the parent's slope.
                float slope = (this.mPoints[2].Y - this.mPoints[1].Y) / (this.mPoints[2].X - this.mPoints[1].X);
                float intercept = this.mPoints[2].Y - (slope * this.mPoints[2].X);

                float x1 = this.mPoints[0].X;
                float y1 = 0;

                float x2 = 0;
                float y2 = 0;

                foreach (IntervalSegment segment in this.mSubIntervals)
                {
                    points = new PointF[4];
                    y1 = ((slope * x1) + intercept);
                    // Each piece's width is its share of the time: with Width 300, time 60 and
                    // pieces of 5, 20 and 35, x2 runs 25, 125 and 300.
                    x2 += ((this.Width / this.mTime) * segment.mTime);
                    y2 = ((slope * x2) + intercept);

                    points[0] = new PointF(x1, this.Height);
                    points[1] = new PointF(x1, y1);
                    points[2] = new PointF(x2, y2);
                    points[3] = new PointF(x2, this.Height);
                    segment.mPoints = points;

                    // The next piece starts one pixel after this one ends, so in that example x1
                    // runs 0, 26 and 126.
                    x1 = x2 + 1;
                }
            }
        }

        public ushort PercentBegin
        {
            get
            {
                return mPercentBegin;
            }
            set
            {
                mPercentBegin = value;
                // The sub-intervals depend on the begin value, the end value and the time. Any
                // change to one of them disposes of the old ones and rebuilds them.
                this.mSubIntervals.ForEach(segment => segment.Dispose());
                this.mSubIntervals.Clear();
                GenerateSubIntervals();
            }
        }

        public ushort PercentEnd
        {
            get
            {
                return mPercentEnd;
            }
            set
            {
                mPercentEnd = value;
                this.mSubIntervals.ForEach(segment => segment.Dispose());
                this.mSubIntervals.Clear();
                GenerateSubIntervals();
            }
        }

        public float Time
        {
            get
            {
                return mTime;
            }
            set
            {
                mTime = value;
                this.mSubIntervals.ForEach(segment => segment.Dispose());
                this.mSubIntervals.Clear();
                GenerateSubIntervals();
            }
        }

        /// <summary>
        /// For any pair of values exactly one of IsRampUp, IsRampDown and IsNotRamp is true.
        /// </summary>
        public bool IsRampUp
        {
            get
            {
                return mPercentBegin < mPercentEnd;
            }
        }

        public bool IsRampDown
        {
            get
            {
                return mPercentBegin > mPercentEnd;
            }
        }

        public bool IsNotRamp
        {
            get
            {
                return mPercentBegin == mPercentEnd;
            }
        }

        /// <summary>
        /// Pieces built by GenerateSubIntervals have none of their own, so each paints itself
        /// through Paint; a level segment paints as a whole.
        /// </summary>
        internal void PaintInterval(Graphics dc, SizeF offset)
        {
            if (this.mSubIntervals.Count > 0)
            {
                foreach (IntervalSegment interval in this.mSubIntervals)
                {
                    interval.PaintInterval(dc, offset);
                }
            }
            else
            {
                this.Paint(dc, offset);
            }
        }
    }
}
