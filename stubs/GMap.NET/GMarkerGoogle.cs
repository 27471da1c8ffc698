// Stand-in for GMap.NET.WindowsForms.Markers.GMarkerGoogle: instead of the pin images, each marker is a filled
// dot in its type's colour, centred on the marker's point.
namespace GMap.NET.WindowsForms.Markers
{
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
				g.FillEllipse(fill, x - 5, y - 5, 10, 10);
			}
		}
	}
}
