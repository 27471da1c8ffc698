/*
 * Draws one bitmap for a segment kind inside a rectangle and tells whether a point falls in that
 * rectangle. SetDimensions must run before Draw or HitTest, because both read the region it
 * creates. Calling SetDimensions again disposes the old region and replaces it, and Dispose frees
 * whichever region is current.
 */
using System;
using System.Drawing;
using Ixtezo.Components.SycleLib;
using Ixtezo.Sycle.ExtensionMethods;
using Ixtezo.Sycle.Properties;

namespace Ixtezo.Sycle
{
	class SegmentButton : IDisposable
	{
        internal enum SegmentType
        {
            RampUp,
            RampDown,
            Plateau,
            LegPrimer,
            Pair,
            Ascend,
            Decend,
            Level,
            GradualGradeUp,
            GradualGradeDn
        }

		Region		mRegion;
        internal SegmentType mStyle;

		internal SegmentButton(SegmentType style)
		{
			mStyle = style;
		}

		public void Dispose()
		{
			if (mRegion != null)
			{
				mRegion.Dispose();
			}
		}
		internal void SetDimensions(Rectangle rect)
		{
			if (mRegion != null)
			{
				mRegion.Dispose();
			}
			mRegion = new Region(rect);
		}
		internal void	Draw(Graphics dc)
		{
			// Only the top-left corner of the region's bounds is used, so the bitmap is drawn at
			// its own size and is not scaled to the rectangle.
			var bounds	= mRegion.GetBounds(dc);
			// Ascend shares RampUp's picture and Decend shares RampDown's; Level draws the grey
			// plateau picture.
			switch (mStyle)
			{
				case SegmentType.RampUp:
				case SegmentType.Ascend:
                    dc.DrawImage(Resources.RampUp,			bounds.TopLeft());
					break;
				
				case SegmentType.RampDown:
				case SegmentType.Decend:
                    dc.DrawImage(Resources.RampDown,		bounds.TopLeft());
					break;

				case SegmentType.LegPrimer:
                    dc.DrawImage(Resources.Priming,			bounds.TopLeft());
					break;

				case SegmentType.Level:
					dc.DrawImage(Resources.PlateauGrey,		bounds.TopLeft());
					break;

				case SegmentType.Plateau:
                    dc.DrawImage(Resources.Plateau,			bounds.TopLeft());
					break;

				case SegmentType.Pair:
                    dc.DrawImage(Resources.Pair,			bounds.TopLeft());
					break;

				case SegmentType.GradualGradeUp:
					dc.DrawImage(Resources.GradualGradeUp,	bounds.TopLeft());
					break;

				case SegmentType.GradualGradeDn:
					dc.DrawImage(Resources.GradualGradeDn,	bounds.TopLeft());
					break;
			}
		}

		internal bool HitTest(Point point)
		{
			return mRegion.IsVisible(point);
		}

	}
}
