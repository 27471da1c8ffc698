namespace Ixtezo.Components.SycleLib
{
	/// <summary>
	/// What a route change does: a new ride start, a new ride end, or back to the whole recording.
	/// </summary>
	public enum RouteChangeType
	{
		RouteStart,
		RouteEnd,
		RouteReset
	}
}
