// Stand-in for GMap.NET.Core (namespaces GMap.NET, GMap.NET.MapProviders, GMap.NET.ObjectModel): the
// coordinates, routes, the Web-Mercator projection and the map providers. There is no map server here, so a
// provider only gives the projection; no tiles are loaded.
namespace GMap.NET
{
	using System;
	using System.Collections.Generic;

	public struct PointLatLng
	{
		public PointLatLng(double lat, double lng)
		{
			Lat = lat;
			Lng = lng;
		}

		public double Lat { get; set; }
		public double Lng { get; set; }
	}

	public delegate void MapZoomChanged();

	public enum MouseWheelZoomType
	{
		/// <summary>The point under the mouse becomes the centre, then the zoom steps.</summary>
		MousePositionAndCenter,
	}

	public class MapRoute
	{
		public readonly List<PointLatLng> Points;
		public string Name;

		internal MapRoute(IEnumerable<PointLatLng> points, string name)
		{
			Points = new List<PointLatLng>(points);
			Name = name;
		}

		public void Clear()
		{
			Points.Clear();
		}
	}

	/// <summary>Map pixels at a zoom level: the world is TileSize * 2^zoom pixels wide and high.</summary>
	public abstract class PureProjection
	{
		/// <summary>Metres on the ground per map pixel.</summary>
		public abstract double GetGroundResolution(int zoom, double latitude);

		internal abstract void FromLatLngToPixel(PointLatLng p, double zoom, out double x, out double y);

		internal abstract PointLatLng FromPixelToLatLng(double x, double y, double zoom);
	}

	/// <summary>Spherical (Web) Mercator with 256-pixel tiles, as the web maps use.</summary>
	internal sealed class MercatorProjection : PureProjection
	{
		internal const double TileSize = 256;
		private const double EarthRadius = 6378137;
		private const double MaxLatitude = 85.05112878;

		internal static readonly MercatorProjection Instance = new MercatorProjection();

		private static double MapSize(double zoom)
		{
			return TileSize * Math.Pow(2, zoom);
		}

		public override double GetGroundResolution(int zoom, double latitude)
		{
			return Math.Cos(latitude * Math.PI / 180) * 2 * Math.PI * EarthRadius / MapSize(zoom);
		}

		internal override void FromLatLngToPixel(PointLatLng p, double zoom, out double x, out double y)
		{
			double size = MapSize(zoom);
			double sinLat = Math.Sin(Math.Max(-MaxLatitude, Math.Min(MaxLatitude, p.Lat)) * Math.PI / 180);
			x = (p.Lng + 180) / 360 * size;
			y = (0.5 - Math.Log((1 + sinLat) / (1 - sinLat)) / (4 * Math.PI)) * size;
		}

		internal override PointLatLng FromPixelToLatLng(double x, double y, double zoom)
		{
			double size = MapSize(zoom);
			double lat = 90 - 360 * Math.Atan(Math.Exp((y / size - 0.5) * 2 * Math.PI)) / Math.PI;
			return new PointLatLng(lat, x / size * 360 - 180);
		}
	}
}

namespace GMap.NET.MapProviders
{
	public abstract class GMapProvider
	{
		public abstract PureProjection Projection { get; }
	}

	/// <summary>Without tiles every provider is the same plain Web-Mercator map.</summary>
	internal sealed class PlainMapProvider : GMapProvider
	{
		public override PureProjection Projection
		{
			get { return MercatorProjection.Instance; }
		}
	}

	public static class GMapProviders
	{
		public static readonly GMapProvider GoogleTerrainMap = new PlainMapProvider();

		internal static readonly GMapProvider EmptyProvider = new PlainMapProvider();
	}
}

namespace GMap.NET.ObjectModel
{
	using System.Collections.ObjectModel;

	/// <summary>
	/// An ObservableCollection whose changes take the collection's lock, so that the map can paint it (under the
	/// same lock) while another thread changes it. Callers may lock it themselves around several changes.
	/// </summary>
	public class ObservableCollectionThreadSafe<T> : ObservableCollection<T>
	{
		protected override void InsertItem(int index, T item)
		{
			lock (this) { base.InsertItem(index, item); }
		}

		protected override void RemoveItem(int index)
		{
			lock (this) { base.RemoveItem(index); }
		}

		protected override void SetItem(int index, T item)
		{
			lock (this) { base.SetItem(index, item); }
		}

		protected override void MoveItem(int oldIndex, int newIndex)
		{
			lock (this) { base.MoveItem(oldIndex, newIndex); }
		}

		protected override void ClearItems()
		{
			lock (this) { base.ClearItems(); }
		}
	}
}
