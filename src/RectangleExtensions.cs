/*
 * Extension giving a RectangleF's top-left corner, its Left and Top, as a PointF.
 */
using System.Drawing;

namespace Ixtezo.Sycle.ExtensionMethods
{
	public static class RectangleExtensions
	{
		public static PointF TopLeft(this RectangleF rectangle)
		{
			return new PointF(rectangle.Left, rectangle.Top);
		}
	}
}
