// Stand-in for GMap.NET.WindowsForms.GMapControl, the map control (a renderer). There is no map server here,
// so no tiles: the map is a plain background in EmptyTileColor. The rest is real: a Web-Mercator projection
// (256-pixel tiles, zoom levels) places the routes and markers of the overlays, FromLocalToLatLng is its
// inverse for the current centre (Position) and Zoom, ZoomAndCenterRoute fits a route, the map is dragged with
// DragButton and zoomed with the mouse wheel, and route clicks and zoom changes raise their events.
namespace GMap.NET.WindowsForms
{
	using GMap.NET.MapProviders;
	using GMap.NET.ObjectModel;
	using System;
	using System.Collections.Specialized;
	using System.Drawing;
	using System.Drawing.Drawing2D;
	using System.Windows.Forms;

	public delegate void RouteClick(GMapRoute item, MouseEventArgs e);

	public enum HelperLineOptions
	{
		DontShow,
	}

	public enum ScaleModes
	{
		Integer,
	}

	public class GMapControl : UserControl
	{
		/// <summary>Pixels around a route's line within which a click hits it.</summary>
		private const float HitTolerance = 3;

		public readonly ObservableCollectionThreadSafe<GMapOverlay> Overlays = new ObservableCollectionThreadSafe<GMapOverlay>();
		public MouseButtons DragButton;
		public bool IgnoreMarkerOnMouseWheel;

		private PointLatLng mPosition;
		private double mZoom;
		private bool mDragging;
		private bool mDragged;
		private Point mDragStart;
		private double mDragCenterX;
		private double mDragCenterY;

		public event RouteClick OnRouteClick;
		public event MapZoomChanged OnMapZoomChanged;

		public GMapControl()
		{
			SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint |
				ControlStyles.UserPaint | ControlStyles.ResizeRedraw, true);
			Overlays.CollectionChanged += OnOverlaysChanged;
		}

		public GMapProvider MapProvider { get; set; } = GMapProviders.EmptyProvider;
		public int MinZoom { get; set; }
		public int MaxZoom { get; set; } = 17;
		public bool CanDragMap { get; set; }
		public bool MouseWheelZoomEnabled { get; set; }
		public MouseWheelZoomType MouseWheelZoomType { get; set; }
		public bool MarkersEnabled { get; set; } = true;
		public bool RoutesEnabled { get; set; } = true;
		public Color EmptyTileColor { get; set; } = Color.Navy;
		// Settings of the tile rendering, which the stand-in has not.
		public float Bearing { get; set; }
		public bool GrayScaleMode { get; set; }
		public HelperLineOptions HelperLineOption { get; set; }
		public int LevelsKeepInMemmory { get; set; }
		public bool NegativeMode { get; set; }
		public bool PolygonsEnabled { get; set; }
		public int RetryLoadTile { get; set; }
		public ScaleModes ScaleMode { get; set; }
		public Color SelectedAreaFillColor { get; set; }
		public bool ShowTileGridLines { get; set; }

		/// <summary>The map's centre.</summary>
		public PointLatLng Position
		{
			get { return mPosition; }
			set
			{
				mPosition = value;
				Invalidate();
			}
		}

		/// <summary>Kept within MinZoom..MaxZoom; a change raises OnMapZoomChanged.</summary>
		public double Zoom
		{
			get { return mZoom; }
			set
			{
				double zoom = Math.Max(MinZoom, Math.Min(MaxZoom, value));
				if (zoom != mZoom)
				{
					mZoom = zoom;
					Invalidate();
					OnMapZoomChanged?.Invoke();
				}
			}
		}

		private PureProjection Projection
		{
			get { return MapProvider.Projection; }
		}

		public PointLatLng FromLocalToLatLng(int x, int y)
		{
			double cx, cy;
			Projection.FromLatLngToPixel(mPosition, mZoom, out cx, out cy);
			return Projection.FromPixelToLatLng(cx + x - Width / 2.0, cy + y - Height / 2.0, mZoom);
		}

		internal PointF FromLatLngToLocal(PointLatLng p)
		{
			double cx, cy, x, y;
			Projection.FromLatLngToPixel(mPosition, mZoom, out cx, out cy);
			Projection.FromLatLngToPixel(p, mZoom, out x, out y);
			return new PointF((float)(x - cx + Width / 2.0), (float)(y - cy + Height / 2.0));
		}

		/// <summary>
		/// Centres the route's bounding box and takes the largest zoom (within MinZoom..MaxZoom) at which it fits
		/// into the control. False for a route without points.
		/// </summary>
		public bool ZoomAndCenterRoute(MapRoute route)
		{
			if (route.Points.Count == 0)
			{
				return false;
			}
			double left = double.MaxValue, top = double.MaxValue, right = double.MinValue, bottom = double.MinValue;
			foreach (PointLatLng p in route.Points)
			{
				double x, y;
				Projection.FromLatLngToPixel(p, 0, out x, out y);
				left = Math.Min(left, x);
				right = Math.Max(right, x);
				top = Math.Min(top, y);
				bottom = Math.Max(bottom, y);
			}
			int zoom = MaxZoom;
			while (zoom > MinZoom &&
				((right - left) * Math.Pow(2, zoom) > Width || (bottom - top) * Math.Pow(2, zoom) > Height))
			{
				zoom--;
			}
			Position = Projection.FromPixelToLatLng((left + right) / 2, (top + bottom) / 2, 0);
			Zoom = zoom;
			return true;
		}

		private void OnOverlaysChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			if (e.OldItems != null)
			{
				foreach (GMapOverlay overlay in e.OldItems)
				{
					overlay.mControl = null;
				}
			}
			if (e.NewItems != null)
			{
				foreach (GMapOverlay overlay in e.NewItems)
				{
					overlay.mControl = this;
				}
			}
			Invalidate();
		}

		/// <summary>
		/// Draws the routes of all overlays, then their markers, both in the order of the overlays, and then
		/// raises Paint so that the owner can draw on top.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			Graphics g = e.Graphics;
			g.Clear(EmptyTileColor);
			g.SmoothingMode = SmoothingMode.AntiAlias;
			lock (Overlays)
			{
				if (RoutesEnabled)
				{
					foreach (GMapOverlay overlay in Overlays)
					{
						lock (overlay.Routes)
						{
							foreach (GMapRoute route in overlay.Routes)
							{
								if (route.Points.Count > 1)
								{
									g.DrawLines(route.Stroke, LocalPoints(route));
								}
							}
						}
					}
				}
				if (MarkersEnabled)
				{
					foreach (GMapOverlay overlay in Overlays)
					{
						lock (overlay.Markers)
						{
							foreach (GMapMarker marker in overlay.Markers)
							{
								PointF p = FromLatLngToLocal(marker.mPosition);
								marker.Draw(g, p.X, p.Y);
							}
						}
					}
				}
			}
			base.OnPaint(e);
		}

		private PointF[] LocalPoints(MapRoute route)
		{
			PointF[] points = new PointF[route.Points.Count];
			for (int i = 0; i < points.Length; i++)
			{
				points[i] = FromLatLngToLocal(route.Points[i]);
			}
			return points;
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			mDragged = false;
			if (CanDragMap && e.Button == DragButton)
			{
				mDragging = true;
				mDragStart = e.Location;
				Projection.FromLatLngToPixel(mPosition, mZoom, out mDragCenterX, out mDragCenterY);
			}
			Focus();
			base.OnMouseDown(e);
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			if (mDragging)
			{
				int dx = e.X - mDragStart.X;
				int dy = e.Y - mDragStart.Y;
				mDragged |= Math.Abs(dx) + Math.Abs(dy) > 2;
				if (mDragged)
				{
					Position = Projection.FromPixelToLatLng(mDragCenterX - dx, mDragCenterY - dy, mZoom);
				}
			}
			base.OnMouseMove(e);
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			mDragging = false;
			base.OnMouseUp(e);
		}

		/// <summary>A left click (not the end of a drag) near routes that are hit-test visible, topmost first.</summary>
		protected override void OnMouseClick(MouseEventArgs e)
		{
			base.OnMouseClick(e);
			if (mDragged || e.Button != MouseButtons.Left || OnRouteClick == null)
			{
				return;
			}
			lock (Overlays)
			{
				for (int o = Overlays.Count - 1; o >= 0; o--)
				{
					lock (Overlays[o].Routes)
					{
						for (int r = Overlays[o].Routes.Count - 1; r >= 0; r--)
						{
							GMapRoute route = Overlays[o].Routes[r];
							if (route.IsHitTestVisible && IsNear(LocalPoints(route), e.Location, route.Stroke.Width / 2 + HitTolerance))
							{
								OnRouteClick(route, e);
							}
						}
					}
				}
			}
		}

		private static bool IsNear(PointF[] line, Point p, float distance)
		{
			for (int i = 0; i < line.Length; i++)
			{
				PointF a = line[i];
				PointF b = i + 1 < line.Length ? line[i + 1] : a;
				double dx = b.X - a.X, dy = b.Y - a.Y;
				double length2 = dx * dx + dy * dy;
				double t = length2 == 0 ? 0 : Math.Max(0, Math.Min(1, ((p.X - a.X) * dx + (p.Y - a.Y) * dy) / length2));
				double nx = a.X + t * dx - p.X, ny = a.Y + t * dy - p.Y;
				if (nx * nx + ny * ny <= distance * distance)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>One zoom step per wheel notch; the point under the mouse becomes the centre.</summary>
		protected override void OnMouseWheel(MouseEventArgs e)
		{
			base.OnMouseWheel(e);
			if (MouseWheelZoomEnabled && e.Delta != 0)
			{
				double zoom = Math.Max(MinZoom, Math.Min(MaxZoom, Math.Round(mZoom) + Math.Sign(e.Delta)));
				if (zoom != mZoom)
				{
					Position = FromLocalToLatLng(e.X, e.Y);
					Zoom = zoom;
				}
			}
		}
	}
}
