/*
 * A mutable zone record holding the zone's identity, upper percent limit and color, which the
 * configuration classes read and change in place.
 */
using System.Drawing;

namespace Ixtezo.Sycle
{
	/// <summary>
	/// Summary description for ZoneDefinition.
	/// </summary>
	internal class ZoneDefinition
	{
		public Zone mZone;
		public int mMaximumPercent;
		public Color mColor;

		public ZoneDefinition(Zone zone, int percent, Color color)
		{
			mZone = zone;
			mMaximumPercent = percent;
			mColor = color;
		}
	}
}
