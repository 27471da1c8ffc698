using System.Collections.Generic;
using System.Drawing;
using GMap.NET;
using GMap.NET.WindowsForms;
using Xunit;

namespace Ixtezo.Sycle.Tests
{
	// The map stand-in (stubs/GMap.NET) as MapControl uses it: hover positions come from FromLocalToLatLng, and
	// ShowRoute fits the route with ZoomAndCenterRoute.
	public class MapStandInTests
	{
		[Fact]
		public void LocalPixelsMapBackToTheirPointOnTheMercatorMap()
		{
			GMapControl map = new GMapControl { Size = new Size(400, 300), MinZoom = 0, MaxZoom = 17 };
			map.Position = new PointLatLng(59.327943, 18.067869);
			map.Zoom = 13;
			PointLatLng point = new PointLatLng(59.341, 18.02);
			PointF local = map.FromLatLngToLocal(point);
			PointLatLng back = map.FromLocalToLatLng((int)System.Math.Round(local.X), (int)System.Math.Round(local.Y));
			// Within half a pixel: at zoom 13 a pixel is 360 / 2^21 degrees of longitude.
			Assert.Equal(point.Lng, back.Lng, 3);
			Assert.Equal(point.Lat, back.Lat, 3);
			Assert.Equal(map.Position.Lat, map.FromLocalToLatLng(200, 150).Lat, 9);
			// Web Mercator: at zoom 1 the world is 512 px high, a quarter of it up from the equator is 66.513°.
			map.Position = new PointLatLng(0, 0);
			map.Zoom = 1;
			Assert.Equal(66.51326, map.FromLocalToLatLng(200, 150 - 128).Lat, 4);
			Assert.Equal(90, map.FromLocalToLatLng(200 + 128, 150).Lng, 9);
		}

		[Fact]
		public void ZoomAndCenterRouteTakesTheLargestZoomThatFitsAndRaisesZoomChanged()
		{
			GMapControl map = new GMapControl { Size = new Size(400, 300), MinZoom = 2, MaxZoom = 17 };
			int zoomChanges = 0;
			map.OnMapZoomChanged += () => zoomChanges++;
			GMapRoute route = new GMapRoute(new List<PointLatLng> { new PointLatLng(59.30, 18.00), new PointLatLng(59.35, 18.10) }, "r");
			Assert.True(map.ZoomAndCenterRoute(route));
			// 0.1° of longitude is 291 px at zoom 12 and 583 px at zoom 13 (400 wide); 0.05° of latitude at
			// 59.3° is 285 px at zoom 12 and 571 px at zoom 13 (300 high).
			Assert.Equal(12, map.Zoom);
			Assert.Equal(1, zoomChanges);
			Assert.Equal(18.05, map.Position.Lng, 9);
			foreach (PointLatLng p in route.Points)
			{
				PointF local = map.FromLatLngToLocal(p);
				Assert.InRange(local.X, 0, 400);
				Assert.InRange(local.Y, 0, 300);
			}
			// A single point fits at any zoom: MaxZoom.
			map.ZoomAndCenterRoute(new GMapRoute(new List<PointLatLng> { new PointLatLng(59.3, 18.0) }, "p"));
			Assert.Equal(17, map.Zoom);
			Assert.False(map.ZoomAndCenterRoute(new GMapRoute("empty")));
		}
	}
}
