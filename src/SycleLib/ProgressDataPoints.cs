using System.Collections.Generic;

namespace Ixtezo.Components.SycleLib
{
	/// <summary>
	/// The records of a ride in order. Null gives an empty list.
	/// </summary>
	public class ProgressDataPoints : List<ProgressDataPoint>
	{
		public ProgressDataPoints(ProgressDataPoint[] points)
			: base(points ?? new ProgressDataPoint[0])
		{
		}
	}
}
