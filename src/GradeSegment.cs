/*
 * Models a stretch of constant grade over a distance and draws it as a filled elevation profile.
 * Create derives the end elevation from the start elevation, the grade percent and the distance,
 * and gives the segment gray pens and brushes. UpdatePoints scales both elevations against the
 * shared static maximum elevation, so that value must be set to a non-zero figure before points
 * are built.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Ixtezo.Sycle
{
	/// <summary>
	/// Summary description for GradeSegment.
	/// </summary>
	public sealed class GradeSegment : Segment
	{
		float mGrade;
		float mDistance;
		float mElevationBegin;
		float mElevationEnd;

		private GradeSegment()
		{}

		public override void Dispose()
		{
			base.Dispose();
		}

		public static GradeSegment Create(float grade, float distance)
		{
			return Create(0, grade, distance);
		}

		public static GradeSegment Create(float elevationBegin, float grade, float distance)
		{
			Color color = Color.Gray;

			GradeSegment segment = new GradeSegment();
			segment.mGrade = grade;
			segment.mDistance = distance;
			segment.mElevationBegin = elevationBegin;
			// Grade is a percent, so begin 100, grade 5 and distance 200 give 100 + 0.05 × 200 =
			// 110.
			segment.mElevationEnd = elevationBegin+((grade/100)*distance);
			segment.mLightLightPen = new Pen(ControlPaint.LightLight(color));
			segment.mLightPen = new Pen(ControlPaint.Light(color));
			segment.mDarkDarkPen = new Pen(Subdue(Subdue(color)));
			segment.mDarkPen = new Pen(Subdue(color));
			segment.mFillBrush = new SolidBrush(color);
			segment.mLightFillBrush = new SolidBrush(ControlPaint.Light(ControlPaint.LightLight(color)));
			return segment;
		}

		public override void UpdatePoints()
		{
			float h = Height-HeightRestriction;
			// This is pixels per percent of the maximum: Height 400, restriction 150 and maximum
			// 500 give h 250 and heightg 50, so elevation 250 sits 125 px up.
			float heightg = h/(mMaximumElevation/100);
			mPoints = new PointF[4];
			mPoints[0] = new PointF(0,Height);
			mPoints[1] = new PointF(0,Height-(heightg*mElevationBegin/100));
			mPoints[2] = new PointF(Width,Height-(heightg*mElevationEnd/100));
			mPoints[3] = new PointF(Width,Height);
		}

		/// <summary>
		/// Changing Grade or Distance leaves ElevationEnd as it was; only setting ElevationBegin
		/// recomputes it.
		/// </summary>
		public float Grade
		{
			get
			{
				return mGrade;
			}
			set
			{
				mGrade = value;
			}
		}

		public float Distance
		{
			get
			{
				return mDistance;
			}
			set
			{
				mDistance = value;
			}
		}

		public float ElevationBegin
		{
			get
			{
				return mElevationBegin;
			}
			internal set
			{
				mElevationBegin = value;
				mElevationEnd = mElevationBegin+((mGrade/100)*mDistance);
			}
		}

		public float ElevationEnd
		{
			get
			{
				return mElevationEnd;
			}
		}

		public float ElevationGain
		{
			get
			{
				return mElevationEnd-mElevationBegin;
			}
		}


		protected internal static int HeightRestriction
		{
			get;
			set;
		} = 150;

		internal static float mMaximumElevation = 0;

	}
}
