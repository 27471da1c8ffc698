/*
 * Holds the drawing resources that the displays share as static fields: base colours, and the pens
 * and brushes built from them. Static initializers run in textual order, so each field is built
 * from the fields declared above it.
 */
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Ixtezo.Sycle
{
	/// <summary>
	/// The colours, pens, brushes and fonts that the displays share. The three gradient brushes
	/// are replaced by the displays when they resize.
	/// </summary>
	public static class Ui
	{
		public static Color mBackGroundTopColor = Color.FromArgb(64, 64, 64);
		public static Color mBackGroundBottomColor = Color.Black;

		/// <summary>
		/// These initializers call NewGradient, which reads both background colours. They must stay
		/// below those colour fields; above them, the colours would still be Color.Empty when the
		/// brushes are built.
		/// </summary>
		public static LinearGradientBrush mBackgroundBrush = NewGradient();
		public static LinearGradientBrush mGradeChartBackground = NewGradient();
		public static LinearGradientBrush mElevationBackground = NewGradient();

		public static Color mSpeedColor = Color.DeepSkyBlue;
		public static Color mCadenceColor = Color.Gold;
		public static Color mHeartRateColor = Color.Red;
		public static Color mPowerColor = Color.LimeGreen;
		public static Color mGradeColor = Color.Orange;
		public static Color mElevationColor = Color.SandyBrown;
		public static Color mElapsedTimeColor = Color.White;

		/// <summary>
		/// A pen copies the Color value when it is built. Assigning a new mSpeedColor later leaves
		/// this pen, and the other pens and brushes built from a colour field, unchanged.
		/// </summary>
		public static Pen mSpeedPen = new Pen(mSpeedColor, 2);
		public static Pen mCadencePen = new Pen(mCadenceColor, 2);
		public static Pen mHeartRatePen = new Pen(mHeartRateColor, 2);
		public static Pen mHeartRatePenThin = new Pen(mHeartRateColor, 1);
		/// <summary>
		/// Alpha 128 of 255 draws the heart-rate bounds at about half the opacity of the heart-rate
		/// line, and the dash pattern sets them apart from it.
		/// </summary>
		public static Pen mHeartRateBoundsPen = new Pen(Color.FromArgb(128, mHeartRateColor), 1) { DashStyle = DashStyle.Dash };
		public static Pen mRRIntervalPen = new Pen(Color.Violet, 1);
		public static Pen mPowerPen = new Pen(mPowerColor, 2);
		public static Pen mPowerPenThin = new Pen(mPowerColor, 1);
		public static Pen mGradePen = new Pen(mGradeColor, 2);
		public static Pen mCursorPen = new Pen(Color.White, 2);

		/// <summary>
		/// Alpha 96 of 255, about 38 percent, lets the chart behind the cursor show through.
		/// </summary>
		public static Brush mCursorBrush = new SolidBrush(Color.FromArgb(96, Color.White));
		public static Brush mCountDownBrush = new SolidBrush(Color.FromArgb(160, Color.Black));
		public static Brush mCountDownNumberBrush = new SolidBrush(Color.White);
		public static Brush mTimeBrush = new SolidBrush(Color.FromArgb(96, Color.White));
		public static Brush mHighlightBrush = new SolidBrush(Color.FromArgb(96, Color.Yellow));
		public static Brush mSegmentFontBrush = new SolidBrush(Color.White);
		public static Brush mFileNameFontBrush = new SolidBrush(Color.LightGray);
		public static Brush mElevationBrush = new SolidBrush(mElevationColor);
		public static Brush mElapsedTimeBrush = new SolidBrush(mElapsedTimeColor);
		public static Brush mIntervalTimeBrush = new SolidBrush(Color.White);
		public static Brush mTrainingDistanceBrush = new SolidBrush(Color.White);
		public static Brush mReRideDistanceBrush = new SolidBrush(Color.Black);
		public static Brush mDistanceBackgroundBrush = new SolidBrush(Color.FromArgb(192, Color.White));

		public static Font mStatusDisplayFont = new Font(FontFamily.GenericSansSerif, 14, FontStyle.Bold);
		public static Font mCountDownFont = new Font(FontFamily.GenericSansSerif, 72, FontStyle.Bold);
		public static Font mSegmentDisplayFont = new Font(FontFamily.GenericSansSerif, 10);
		public static Font mFileNameDisplayFont = new Font(FontFamily.GenericSansSerif, 10);
		public static Font mGradePointsFont = new Font(FontFamily.GenericSansSerif, 8);

		/// <summary>
		/// The gradient runs from (0,0) to (0,1), so it spans only one pixel from the top colour to
		/// the bottom colour. A display needs a brush sized to its own height before the gradient
		/// covers it.
		/// </summary>
		static LinearGradientBrush NewGradient()
		{
			return new LinearGradientBrush(new Point(0, 0), new Point(0, 1), mBackGroundTopColor, mBackGroundBottomColor);
		}
	}
}
