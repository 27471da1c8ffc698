using System;

namespace Ixtezo.Components.SycleLib
{
	/// <summary>
	/// A segment's start (end still null) or both its ends; a handler sets mCancel to refuse it.
	/// </summary>
	public class SegmentEventArgs : EventArgs
	{
		public RoutePosition mStartPosition;
		public RoutePosition mEndPosition;
		public bool mCancel;
	}
}
