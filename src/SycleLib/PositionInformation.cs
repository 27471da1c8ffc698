namespace Ixtezo.Components.SycleLib
{
	/// <summary>
	/// A position along a ride: the data point there (null until found) and the index of the ride
	/// point it was found from.
	/// </summary>
	public class PositionInformation
	{
		public int mIndex;
		public ProgressDataPoint mDataPoint;
	}
}
