using System;

namespace Ixtezo.Components.SycleLib
{
	/// <summary>
	/// A new start or end of the ride, or a reset; a handler sets mCancel to refuse it.
	/// </summary>
	public class RouteChangeEventArgs : EventArgs
	{
		public RouteChangeType mEventType;
		public RoutePosition mStartPosition;
		public RoutePosition mEndPosition;
		public bool mCancel;
	}
}
