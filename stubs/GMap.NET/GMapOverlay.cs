// Stand-in for GMap.NET.WindowsForms' overlays, routes and markers: an overlay holds routes and markers that
// the GMapControl draws at their place on the map and repaints when they are added or removed.
namespace GMap.NET.WindowsForms
{
	using GMap.NET.ObjectModel;
	using System.Collections.Generic;
	using System.Collections.Specialized;
	using System.Drawing;

	public class GMapOverlay
	{
		public readonly ObservableCollectionThreadSafe<GMapMarker> Markers = new ObservableCollectionThreadSafe<GMapMarker>();
		public readonly ObservableCollectionThreadSafe<GMapRoute> Routes = new ObservableCollectionThreadSafe<GMapRoute>();

		/// <summary>The map that shows this overlay, set while it is in the map's Overlays.</summary>
		internal GMapControl mControl;

		public GMapOverlay(string id)
		{
			Markers.CollectionChanged += OnChanged;
			Routes.CollectionChanged += OnChanged;
		}

		private void OnChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			mControl?.Invalidate();
		}
	}

	public class GMapRoute : MapRoute
	{
		public Pen Stroke = new Pen(Color.FromArgb(160, Color.White), 3.0f);
		public bool IsHitTestVisible;

		public GMapRoute(string name) : base(new PointLatLng[0], name)
		{
		}

		public GMapRoute(IEnumerable<PointLatLng> points, string name) : base(points, name)
		{
		}
	}

	public abstract class GMapMarker
	{
		internal readonly PointLatLng mPosition;

		internal GMapMarker(PointLatLng position)
		{
			mPosition = position;
		}

		/// <summary>Draws the marker with its point at (x, y) of the map.</summary>
		internal abstract void Draw(Graphics g, float x, float y);
	}
}
