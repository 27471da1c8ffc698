// Stand-in for GMap.NET.WindowsForms.Markers.GMarkerGoogle: instead of the pin images, each marker type is a
// simple shape in its colour, drawn at the marker's point.
namespace GMap.NET.WindowsForms.Markers
{
	using System;
	using System.Drawing;

	public enum GMarkerGoogleType
	{
		blue_small,
		green_small,
		green_dot,
		red_pushpin,
		red_big_stop,
	}

	public class GMarkerGoogle : GMapMarker
	{
		private readonly GMarkerGoogleType mType;

		public GMarkerGoogle(PointLatLng p, GMarkerGoogleType type) : base(p)
		{
			mType = type;
		}

		internal override void Draw(Graphics g, float x, float y)
		{
			Color color = mType == GMarkerGoogleType.blue_small ? Color.DodgerBlue
				: mType == GMarkerGoogleType.green_small || mType == GMarkerGoogleType.green_dot ? Color.LimeGreen
				: Color.Red;
			using (Brush fill = new SolidBrush(color))
			{
				switch (mType)
				{
					case GMarkerGoogleType.green_dot:
						// A dot centred on the point.
						g.FillEllipse(fill, x - 5, y - 5, 10, 10);
						g.DrawEllipse(Pens.White, x - 5, y - 5, 10, 10);
						break;
					case GMarkerGoogleType.red_big_stop:
						// A stop sign: an octagon centred on the point.
						PointF[] octagon = new PointF[8];
						for (int i = 0; i < 8; i++)
						{
							double a = (i + 0.5) * Math.PI / 4;
							octagon[i] = new PointF(x + 10 * (float)Math.Cos(a), y + 10 * (float)Math.Sin(a));
						}
						g.FillPolygon(fill, octagon);
						g.DrawPolygon(Pens.White, octagon);
						break;
					case GMarkerGoogleType.red_pushpin:
						// A pin whose needle stands on the point.
						g.DrawLine(Pens.White, x, y, x, y - 12);
						g.FillEllipse(fill, x - 5, y - 20, 10, 10);
						g.DrawEllipse(Pens.White, x - 5, y - 20, 10, 10);
						break;
					default:
						// The small markers: a drop whose tip is the point.
						PointF[] drop = { new PointF(x, y), new PointF(x - 5, y - 9), new PointF(x + 5, y - 9) };
						g.FillPolygon(fill, drop);
						g.FillEllipse(fill, x - 6, y - 18, 12, 12);
						g.DrawEllipse(Pens.White, x - 6, y - 18, 12, 12);
						break;
				}
			}
		}
	}
}
