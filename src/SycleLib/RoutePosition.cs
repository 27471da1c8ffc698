namespace Ixtezo.Components.SycleLib
{
	/// <summary>
	/// A place on the drawn route: its data point, the nearest route vertex and how far in metres
	/// the pointer was from it.
	/// </summary>
	public class RoutePosition
	{
		public double mDistanceFromRoute;
		public ProgressDataPoint mDataPoint;
		public GMap.NET.PointLatLng mRoutePosition;
	}
}
