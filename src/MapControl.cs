/*
 * A WinForms user control wraps a GMap.NET map to show a recorded ride against its reference
 * route, with markers, a live distance readout and a scale bar painted over the map. ConfigureMap
 * must run first, because it creates the overlays and mRoute that every later call uses. ShowRoute
 * then fills the route from the reference points and sets the default ride range. Outside live
 * mode, mouse moves snap the cursor to the nearest route vertex, drive the ReRideGrade cursor and
 * feed a position that the context menu caches before it raises RouteChanged or SegmentChanged.
 * Distances pushed in through Set and SetDistances are read by the paint handler, and zoom changes
 * rebuild the scale table that painting uses.
 */
namespace Ixtezo.Sycle
{
  using GMap.NET;
  using GMap.NET.MapProviders;
  using GMap.NET.WindowsForms;
  using GMap.NET.WindowsForms.Markers;
  using Ixtezo.Components.SycleLib;
  using System;
  using System.Collections.Generic;
  using System.Drawing;
  using System.Drawing.Drawing2D;
  using System.Resources;
  using System.Threading;
  using System.Windows.Forms;

  public class MapControl : UserControl
  {
    /// <summary>
    /// Holds the red segment routes added by AddSegment; it is created in ConfigureMap.
    /// </summary>
    private GMapOverlay mSegmentOverlay;

    /// <summary>
    /// Overlay for the translucent yellow ride fragment; AddRouteFragment moves it to the end of
    /// mMainMap.Overlays each time.
    /// </summary>
    private GMapOverlay mRouteFragmentOverlay;
    /// <summary>
    /// Degree coordinates of the first and last reference points, set by ShowRoute.
    /// </summary>
    private PointLatLng mRouteBegin;
    private PointLatLng mRouteEnd;

    /// <summary>
    /// Blue marker for the indicated position; UpdateCurrentPosition and IndicatePosition replace
    /// it with a new marker rather than moving it.
    /// </summary>
    private GMapMarker mCurrentMarker;

    /// <summary>
    /// Every route made by AddSegment or AddRouteFragment; ClearSegments walks this list to remove
    /// routes from the segment overlay.
    /// </summary>
    private List<GMapRoute> mSegmentRoutes = new List<GMapRoute>();

    /// <summary>
    /// Yellow at alpha 128 (half opaque), 8 px wide, used as the fragment stroke; it is disposed in
    /// Dispose.
    /// </summary>
    private Pen mTranslucentYellow = new Pen(Color.FromArgb(128, Color.Yellow), 8.0f);

    /// <summary>
    /// Combined pixel width of the ridden and remaining distance labels, and the width the scale
    /// bar must fit under. It stays 0 until Set or a live paint measures it, which keeps
    /// OnMapZoomChanged from building the scale table.
    /// </summary>
    private int mDistanceAndScaleWidth;

    /// <summary>
    /// While true, the paint handler draws the countdown; ExecuteCountDown switches it on and off.
    /// </summary>
    protected bool mCountDownEnabled;
    protected string mCountDownString = "";

    /// <summary>
    /// Route position under the mouse, or null when the cursor is too far from the route or has
    /// left the control.
    /// </summary>
    private RoutePosition mCurrentPosition;

    /// <summary>
    /// Snapshot of mCurrentPosition taken as the context menu opens, so menu actions use the
    /// position from that moment rather than whatever mCurrentPosition holds after the mouse moves
    /// on.
    /// </summary>
    private RoutePosition mCurrentPositionCached;

    /// <summary>
    /// Start of the chosen ride range; IsPositionOnRouteFragment and the grade cursor offset both
    /// compare against its data point distance.
    /// </summary>
    private RoutePosition mRideStartPosition;

    private GMapMarker mRideStartMarker;

    private RoutePosition mRideEndPosition;

    private GMapMarker mRideEndMarker;

    /// <summary>
    /// Set by the Set Segment Start item; Set Segment End stays disabled while this is null.
    /// </summary>
    private RoutePosition mSegmentStartPosition;

    private RoutePosition mSegmentEndPosition;

    private Font mScaleFont = new Font(FontFamily.GenericMonospace, 10.0f, FontStyle.Bold);

    /// <summary>
    /// Seven scale steps, from index 0 (5000 km, the largest) to index 6 (10 m, the smallest);
    /// entries stay null until OnMapZoomChanged runs with a measured width.
    /// </summary>
    private ScaleParameter[] mScaleParameters =
    new ScaleParameter[7];

    /// <summary>
    /// Unit the scale bar search starts from; OnMapZoomChanged sets it and the paint handler may
    /// advance it.
    /// </summary>
    private int mScaleParameterIndex;

    private int mRemainingSegmentDistance;

    private int mElapsedSegmentDistance;

    /// <summary>
    /// Remaining ride distance, drawn to the right of the progress point after
    /// UserConfiguration.Distance converts it.
    /// </summary>
    private double mRemainingRideDistance;

    /// <summary>
    /// Distance that spans the full map width when the progress point is placed; read through
    /// TotalDistance.
    /// </summary>
    private double mTotalDistance;

    private ReRide mReRide;

    /// <summary>
    /// Data shared with the caller through Set; the paint handler locks on this object while it
    /// reads mDistance.
    /// </summary>
    private SycleData mCurrentData;

    /// <summary>
    /// Overlay holding the route line and every marker the control adds.
    /// </summary>
    public GMapOverlay mBikeRouteOverLay;

    /// <summary>
    /// Line built by ShowRoute from the reference points and extended by UpdateCurrentPosition. Its
    /// point i is paired with reference point i when the nearest vertex is searched.
    /// </summary>
    private GMapRoute mRoute;

    /// <summary>
    /// Live mode turns on the painted distance overlay, disables mouse-wheel zoom and stops hover
    /// tracking.
    /// </summary>
    private bool mLive;

    /// <summary>
    /// Grade view whose cursor follows the hovered route position; assigned by Set.
    /// </summary>
    private ReRideGrade mReRideGrade;

    private System.ComponentModel.IContainer components;
    private GMapControl mMainMap;
    private ContextMenuStrip contextMenuStrip1;
    private ToolStripMenuItem mSegmentSetStart;
    private ToolStripMenuItem mSetSegmentEnd;
    private ToolStripMenuItem startRideFromHereToolStripMenuItem;
    private ToolStripSeparator toolStripSeparator1;
    private ToolStripMenuItem endRideHereToolStripMenuItem;
    private ToolStripMenuItem resetToolStripMenuItem;

    /// <summary>
    /// These delegates let the marker methods re-enter themselves on the UI thread through Invoke.
    /// </summary>
    private delegate void IndicatePositionDelegate(PointLatLng position);
    private delegate void RemovePositionIndicatorDelegate();
    private delegate void UpdateCurrentPositionDelegate(PointLatLng position);

    /// <summary>
    /// One scale table row: a unit label, the count of that unit, and the pixels that distance
    /// spans at the current zoom.
    /// </summary>
    private class ScaleParameter
    {
      internal string mUnitName;
      internal int mUnitValue;
      internal int mPixelWidth;

      internal ScaleParameter(string name, int value, int width)
      {
        mUnitName = name;
        mUnitValue = value;
        mPixelWidth = width;
      }
    }

    /// <summary>
    /// Keeps the ride, builds the child controls and fills the parent. mCurrentData starts as an
    /// empty SycleData, so paint has an object to lock before Set runs.
    /// </summary>
    internal MapControl(ReRide reRide)
    {
      mReRide = reRide;
      InitializeComponent();
      Dock = DockStyle.Fill;
      System.Drawing.Bitmap greenPin = (System.Drawing.Bitmap)(startRideFromHereToolStripMenuItem.Image);
      // The top-left pixel is used as the colour key, so that colour becomes transparent
      // throughout the menu item's own bitmap, which is changed in place.
      greenPin.MakeTransparent(greenPin.GetPixel(0, 0));
      System.Drawing.Bitmap redPin = (System.Drawing.Bitmap)(endRideHereToolStripMenuItem.Image);
      redPin.MakeTransparent(redPin.GetPixel(0, 0));
      mCurrentData = new SycleData();
    }

    /// <summary>
    /// Rebuilds the shared background gradient so that it spans the new height.
    /// </summary>
    protected override void OnSizeChanged(EventArgs e)
    {
      base.OnSizeChanged(e);
      // The old brush is disposed before it is replaced so that each resize does not leave one
      // undisposed.
      Ui.mBackgroundBrush.Dispose();
      Ui.mBackgroundBrush =
        new LinearGradientBrush(new Point(0, 0),
        new Point(0, Height),
        Ui.mBackGroundTopColor,
        Ui.mBackGroundBottomColor);
      Blend blend = new Blend();
      // The colour stays close to the top colour until 70% of the height (factor 0.1 there), then
      // ramps fully to the bottom colour at the bottom edge.
      blend.Factors = new float[] { 0.0f, 0.1f, 1.0f };
      blend.Positions = new float[] { 0.0f, 0.7f, 1.0f };

      Ui.mBackgroundBrush.Blend = blend;
    }

    /// <summary>
    /// Stores the data and grade references, then measures both distance labels in the status font
    /// to set mDistanceAndScaleWidth. For example, labels 60 px and 55 px wide plus the 3 px pad
    /// give 118.
    /// </summary>
    public void Set(ref SycleData currentData, ReRideGrade reRideGrade)
    {
      mCurrentData = currentData;
      mReRideGrade = reRideGrade;
      string rideDistanceString = $"{UserConfiguration.Distance(mCurrentData.mDistance):0.000}";
      // The Graphics is created from this control and disposed once both strings are measured.
      Graphics graphics = CreateGraphics();
      SizeF s = graphics.MeasureString(
        rideDistanceString,
        Ui.mStatusDisplayFont);
      s.Width += 3.0f;
      rideDistanceString =
        $"{UserConfiguration.Distance(mRemainingRideDistance):0.000}";
      SizeF s2 = graphics.MeasureString(rideDistanceString,
        Ui.mStatusDisplayFont);
      graphics.Dispose();
      mDistanceAndScaleWidth = (int)(s.Width + s2.Width);
    }

    /// <summary>
    /// Creates the three overlays and the empty route line, so it must run before ShowRoute, Reset,
    /// AddSegment or any marker method.
    /// </summary>
    public void ConfigureMap(int minZoom, int maxZoom, int zoomLevel)
    {
      // Initial centre before any route is loaded; ShowRoute later recentres the map on the route.
      mMainMap.Position = new PointLatLng(59.327943, 18.067869);
      mMainMap.MinZoom = minZoom;
      mMainMap.MaxZoom = maxZoom;
      mMainMap.Zoom = zoomLevel;
      mMainMap.DragButton = MouseButtons.Left;
      mMainMap.IgnoreMarkerOnMouseWheel = true;

      // Overlays are added in the order route, segments, fragment.
      mBikeRouteOverLay = new GMapOverlay("BikeRoute");
      mMainMap.Overlays.Add(mBikeRouteOverLay);
      mSegmentOverlay = new GMapOverlay("Segments");
      mMainMap.Overlays.Add(mSegmentOverlay);

      mRouteFragmentOverlay = new GMapOverlay("RouteFragment");
      mMainMap.Overlays.Add(mRouteFragmentOverlay);

      mRoute = new GMapRoute(new List<PointLatLng>(), "BikeRoute");
      mBikeRouteOverLay.Routes.Add(mRoute);
    }

    public void SetMapStyle(GMapProvider provider)
    {
      // Switches the tile source and redraws the map.
      mMainMap.MapProvider = provider;
      mMainMap.Refresh();
    }

    /// <summary>
    /// Map zoom level; setting it also redraws the map.
    /// </summary>
    public double Zoom
    {
      get
      {
        return mMainMap.Zoom;
      }
      set
      {
        mMainMap.Zoom = value;
        mMainMap.Refresh();
      }
    }

    public void ShowRoute()
    {
      // Clears existing markers and route points first, so calling ShowRoute again does not
      // duplicate the route. The route is the whole recording, as the positions on it are paired
      // with its reference points; it requires at least one point.
      Reset();
      PointLatLng point;
      lock (mBikeRouteOverLay.Markers)
      {
        mBikeRouteOverLay.Markers.Clear();

        // Reference coordinates are stored in semicircles and are converted to degrees for GMap.
        mRouteBegin = new PointLatLng(
        PositionHelper.FromSemiCircleToDegrees(mReRide.mReferenceDataPoints[0].Latitude),
        PositionHelper.FromSemiCircleToDegrees(mReRide.mReferenceDataPoints[0].Longitude));

        mRouteEnd = new PointLatLng(
        PositionHelper.FromSemiCircleToDegrees(mReRide.mReferenceDataPoints[
         mReRide.mReferenceDataPoints.Count - 1].Latitude),
        PositionHelper.FromSemiCircleToDegrees(mReRide.mReferenceDataPoints[
         mReRide.mReferenceDataPoints.Count - 1].Longitude));

        mBikeRouteOverLay.Markers.Add(new GMarkerGoogle(mRouteBegin,
                                     GMarkerGoogleType.green_dot));

        mBikeRouteOverLay.Markers.Add(new GMarkerGoogle(mRouteEnd,
        GMarkerGoogleType.red_big_stop));
      }
      foreach (ProgressDataPoint pointData in mReRide.mReferenceDataPoints)
      {
        double lat = PositionHelper.FromSemiCircleToDegrees(pointData.Latitude);
        double lon = PositionHelper.FromSemiCircleToDegrees(pointData.Longitude);
        point = new PointLatLng(lat, lon);
        mRoute.Points.Add(point);
      }

      // Fits the view to the whole route.
      mMainMap.ZoomAndCenterRoute(mRoute);

      // The default ride range spans the entire route; the distance from the route is 0 because
      // both ends are route vertices.
      mRideStartPosition = new RoutePosition();
      mRideStartPosition.mDistanceFromRoute = 0;
      mRideStartPosition.mDataPoint = mReRide.mReferenceDataPoints[0];
      mRideStartPosition.mRoutePosition = mRoute.Points[0];
      mRideEndPosition = new RoutePosition();
      mRideEndPosition.mDistanceFromRoute = 0;
      mRideEndPosition.mDataPoint = mReRide.mReferenceDataPoints[
                                    mReRide.mReferenceDataPoints.Count - 1];
      mRideEndPosition.mRoutePosition = mRoute.Points[mRoute.Points.Count - 1];
    }

    /// <summary>
    /// Clears markers and route points, then removes and re-adds the overlay so that it sits at the
    /// end of the overlay collection.
    /// </summary>
    public void Reset()
    {
      lock (mBikeRouteOverLay.Markers)
      {
        mBikeRouteOverLay.Markers.Clear();
      }
      mRoute.Clear();
      mMainMap.Overlays.Remove(mBikeRouteOverLay);
      mMainMap.Overlays.Add(mBikeRouteOverLay);
    }

    /// <summary>
    /// Live tracking step: replaces the blue marker, appends the position to the route and
    /// recentres the map. A call from another thread goes through Invoke and blocks until the UI
    /// thread has run it.
    /// </summary>
    public void UpdateCurrentPosition(PointLatLng position)
    {
      if (InvokeRequired)
      {
        UpdateCurrentPositionDelegate updateCurrentPosition =
         new UpdateCurrentPositionDelegate(UpdateCurrentPosition);
        Invoke(updateCurrentPosition, new object[] { position });
        return;
      }
      mBikeRouteOverLay.Markers.Remove(mCurrentMarker);
      mCurrentMarker =
        new GMarkerGoogle(position, GMarkerGoogleType.blue_small);
      mBikeRouteOverLay.Markers.Add(mCurrentMarker);
      // Every fix is appended, so the drawn line grows as the ride goes on.
      mRoute.Points.Add(position);
      mMainMap.Position = new PointLatLng(position.Lat, position.Lng);

    }

    /// <summary>
    /// Hover indicator used by OnMouseMove: swaps the blue marker like UpdateCurrentPosition does,
    /// but leaves the route and the map centre alone.
    /// </summary>
    internal void IndicatePosition(PointLatLng position)
    {
      if (InvokeRequired)
      {
        IndicatePositionDelegate indicatePosition =
        new IndicatePositionDelegate(IndicatePosition);
        Invoke(indicatePosition, new object[] { position });
        return;
      }
      if (mCurrentMarker != null)
      {
        mBikeRouteOverLay.Markers.Remove(mCurrentMarker);
      }
      mCurrentMarker =
          new GMarkerGoogle(position, GMarkerGoogleType.blue_small);
      mBikeRouteOverLay.Markers.Add(mCurrentMarker);
    }

    /// <summary>
    /// Takes the blue marker off the overlay; mCurrentMarker keeps its reference.
    /// </summary>
    public void RemovePositionIndicator()
    {
      if (InvokeRequired)
      {
        RemovePositionIndicatorDelegate removePositionIndicator =
        new RemovePositionIndicatorDelegate(RemovePositionIndicator);
        // The delegate takes no parameters, so an empty argument array is passed.
        Invoke(removePositionIndicator, new object[0]);
        return;
      }
      if (mCurrentMarker != null)
      {
        mBikeRouteOverLay.Markers.Remove(mCurrentMarker);
      }
    }

    /// <summary>
    /// Adds a red, 4 px, hit-testable route to the segments overlay; its name comes back through
    /// RouteClick when it is clicked.
    /// </summary>
    internal void AddSegment(List<PointLatLng> segment, string name)
    {
      GMapRoute route = new GMapRoute(name);
      mSegmentRoutes.Add(route);
      route.Stroke = new Pen(Color.Red, 4.0f);
      route.Points.AddRange(segment);
      route.IsHitTestVisible = true;
      mSegmentOverlay.Routes.Add(route);
    }

    /// <summary>
    /// Removes the tracked routes from the segments overlay; mSegmentRoutes keeps its entries.
    /// </summary>
    internal void ClearSegments()
    {
      foreach (GMapRoute r in mSegmentRoutes)
      {
        mSegmentOverlay.Routes.Remove(r);
      }
    }

    /// <summary>
    /// Draws the chosen ride range in translucent yellow, snaps both ends to route vertices and
    /// replaces the green start and red end markers. The list must hold at least one point, because
    /// its first and last items are read.
    /// </summary>
    internal void AddRouteFragment(List<PointLatLng> routeFragment)
    {
      // Only the previous line is dropped here; the markers are replaced below.
      ClearRouteFragment(false);
      GMapRoute route = new GMapRoute("RouteFragment");
      mSegmentRoutes.Add(route);
      route.Stroke = mTranslucentYellow;
      route.Points.AddRange(routeFragment);
      route.IsHitTestVisible = true;
      mRouteFragmentOverlay.Routes.Add(route);
      mRideStartPosition =
        GetNearestDistanceFromAnyPointOnRoute(routeFragment[0]);
      mBikeRouteOverLay.Markers.Remove(mRideStartMarker);
      mRideStartMarker =
        new GMarkerGoogle(routeFragment[0], GMarkerGoogleType.green_small);
      mBikeRouteOverLay.Markers.Add(mRideStartMarker);
      mRideEndPosition =
        GetNearestDistanceFromAnyPointOnRoute(
        routeFragment[routeFragment.Count - 1]);
      mBikeRouteOverLay.Markers.Remove(mRideEndMarker);
      mRideEndMarker = new GMarkerGoogle(routeFragment[routeFragment.Count - 1],
      GMarkerGoogleType.red_pushpin);
      mBikeRouteOverLay.Markers.Add(mRideEndMarker);
      // Removing and re-adding moves the fragment overlay to the end of the overlay collection.
      mMainMap.Overlays.Remove(mRouteFragmentOverlay);
      mMainMap.Overlays.Add(mRouteFragmentOverlay);
    }

    /// <summary>
    /// Clears every fragment line; when removeMarkers is true, the ride start and end markers go
    /// too.
    /// </summary>
    internal void ClearRouteFragment(bool removeMarkers)
    {
      mRouteFragmentOverlay.Routes.Clear();
      if (removeMarkers)
      {
        mBikeRouteOverLay.Markers.Remove(mRideStartMarker);
        mBikeRouteOverLay.Markers.Remove(mRideEndMarker);
      }
    }

    /// <summary>
    /// Adapts GMap points to PositionHelper.DistanceInMeters; every distance-from-route value comes
    /// from here.
    /// </summary>
    public static double DistanceInMeters(PointLatLng p1, PointLatLng p2)
    {
      return PositionHelper.DistanceInMeters(
        new PositionHelper.PositionF(p1.Lat, p1.Lng),
        new PositionHelper.PositionF(p2.Lat, p2.Lng));
    }

    /// <summary>
    /// Map paint handler that draws only in live mode: the countdown when it is enabled, then a
    /// pair of distance labels joined at the progress point, and a scale bar beneath them.
    /// </summary>
    private void OnPaintOnMap(object sender, PaintEventArgs e)
    {
      if (mLive)
      {
        Graphics dc = e.Graphics;

        dc.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
        if (mCountDownEnabled)
        {
          DrawCountDown(e.Graphics);
        }
        lock (mCurrentData)
        {
          // Turns ride distance into an x pixel. For example, a 500 px map and a total of 20000
          // give 0.025 px per unit, so a distance of 8000 lands at x = 200. TotalDistance must be
          // set before a live paint.
          double scaleFactor = mMainMap.Width / TotalDistance;
          double centerDotPos = mCurrentData.mDistance * scaleFactor;

          string rideDistanceString =
            $"{UserConfiguration.Distance(mCurrentData.mDistance):0.000}";
          SizeF s = dc.MeasureString(rideDistanceString,
            Ui.mStatusDisplayFont);
          s.Width += 3.0f;
          rideDistanceString =
            $"{UserConfiguration.Distance(mRemainingRideDistance):0.000}";
          SizeF s2 = dc.MeasureString(rideDistanceString,
            Ui.mStatusDisplayFont);
          mDistanceAndScaleWidth = (int)(s.Width + s2.Width);
          // Backing box for both labels: the ridden label ends at the progress point and the
          // remaining label starts there, two font lines above the bottom.
          RectangleF rectangle =
            new RectangleF((float)(centerDotPos - s.Width),
            Height - Ui.mStatusDisplayFont.Height * 2,
            s.Width + s2.Width,
            s.Height + s2.Height);
          // xOffset shifts both labels when the box is clamped into the map. For example, a box at
          // X = −30 moves to 0 with xOffset 30.
          float xOffset = 0.0f;
          if (rectangle.X < 0)
          {
            xOffset = -rectangle.X;
            rectangle.X = 0;
          }
          // Right-edge clamp: a 120 px box at X = 420 on a 500 px map moves to 380, with xOffset
          // −40.
          if (rectangle.X + rectangle.Width > mMainMap.Width)
          {
            xOffset = -(rectangle.X + rectangle.Width - mMainMap.Width);
            rectangle.X = mMainMap.Width - rectangle.Width;
          }
          dc.FillRectangle(Ui.mDistanceBackgroundBrush, rectangle);
          // Measured again without the 3 px pad so that the ridden label's right edge lands
          // exactly on the progress point.
          rideDistanceString =
            $"{UserConfiguration.Distance(mCurrentData.mDistance):0.000}";
          s = dc.MeasureString(rideDistanceString,
            Ui.mStatusDisplayFont);
          dc.DrawString(rideDistanceString, Ui.mStatusDisplayFont,
            Ui.mReRideDistanceBrush,
             new PointF((int)(centerDotPos - s.Width + xOffset),
             Height - Ui.mStatusDisplayFont.Height * 2));
          rideDistanceString =
            $"{UserConfiguration.Distance(mRemainingRideDistance):0.000}";
          s2 = dc.MeasureString(rideDistanceString,
            Ui.mStatusDisplayFont);
          dc.DrawString(rideDistanceString, Ui.mStatusDisplayFont,
            Ui.mReRideDistanceBrush,
            new PointF((int)(centerDotPos + xOffset),
            Height - Ui.mStatusDisplayFont.Height * 2));
          // Tries multiples of the chosen unit, counting down, until the bar plus its text fits
          // under the distance label. When only one step is left and it still does not fit, the
          // next smaller unit is tried with as many steps as fit; past the smallest unit no bar is
          // drawn. Note that this advances mScaleParameterIndex permanently until the next zoom
          // change.
          if (mScaleParameters[mScaleParameterIndex] != null)
          {
            // Starts with as many units as fit the label width, and at least one. For example, 118
            // px at 50 px per unit gives 2 steps.
            int unitSteps = Math.Max(1,
              mDistanceAndScaleWidth /
              mScaleParameters[mScaleParameterIndex].mPixelWidth);
            while (mScaleParameterIndex <
              mScaleParameters.Length)
            {
              Size size =
                new Size(
                  mScaleParameters[mScaleParameterIndex].mPixelWidth * unitSteps,
                  2);
              // The bar begins 3 px right of the ridden label's left edge, 5 px below the top of
              // the last font line.
              Point p =
                new Point((int)(centerDotPos - s.Width + xOffset + 3),
                Height - Ui.mStatusDisplayFont.Height + 5);
              Rectangle scaleRect = new Rectangle(p, size);
              string scaleString =
                $"{(unitSteps * mScaleParameters[mScaleParameterIndex].mUnitValue)} {mScaleParameters[mScaleParameterIndex].mUnitName}";
              s2 = dc.MeasureString(scaleString, mScaleFont);
              // Trace: 2 steps of 100 m make a 100 px bar; if "200 m" measures 40 px, 143 is not
              // under 118, so the steps drop to 1, and 50 + 40 + 3 = 93 fits.
              if (scaleRect.Width + s2.Width + 3 < mDistanceAndScaleWidth)
              {
                dc.FillRectangle(Ui.mReRideDistanceBrush, scaleRect);
                dc.DrawString(scaleString, mScaleFont,
                   Ui.mReRideDistanceBrush,
                   new PointF(scaleRect.X + scaleRect.Width + 3,
                   scaleRect.Y - 5));
                return;
              }
              else if (unitSteps == 1)
              {
                if (mScaleParameterIndex == mScaleParameters.Length - 1)
                {
                  return;
                }
                ++mScaleParameterIndex;
                // The +1 cancels the decrement that follows, so the smaller unit starts at its
                // full fitting count.
                unitSteps = Math.Max(1, mDistanceAndScaleWidth / mScaleParameters[mScaleParameterIndex].mPixelWidth) + 1;
              }
              --unitSteps;
            }
          }
        }
      }
    }

    /// <summary>
    /// Covers the whole control with the countdown brush and centres the current number on it.
    /// </summary>
    private void DrawCountDown(Graphics dc)
    {
      dc.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
      dc.FillRectangle(Ui.mCountDownBrush, new Rectangle(0, 0, Width, Height));
      SizeF s = dc.MeasureString(mCountDownString, Ui.mCountDownFont);
      dc.DrawString(mCountDownString, Ui.mCountDownFont,
       Ui.mCountDownNumberBrush, new PointF((this.Width - s.Width) / 2,
       (this.Height - s.Height) / 2));
    }

    /// <summary>
    /// Sleeps one second per step on the calling thread and posts each Refresh through BeginInvoke,
    /// so it belongs on a worker thread. For example, 3 shows "3", "2", "1" and then clears; 0 does
    /// nothing.
    /// </summary>
    public void ExecuteCountDown(byte seconds)
    {
      if (seconds > 0)
      {
        mCountDownEnabled = true;
        for (ushort i = 0; i < seconds; i++)
        {
          // seconds − i runs down to 1, so "0" is never shown.
          mCountDownString = (seconds - i).ToString();
          BeginInvoke(new MethodInvoker(() => { Refresh(); }));
          Thread.Sleep(1000);
        }
        mCountDownEnabled = false;
        BeginInvoke(new MethodInvoker(() => { Refresh(); }));
      }
    }

    /// <summary>
    /// Switching live mode on also disables mouse-wheel zoom, and switching it off enables it
    /// again.
    /// </summary>
    public bool Live
    {
      get { return mLive; }
      set
      {
        mLive = value;
        mMainMap.MouseWheelZoomEnabled = !mLive;
      }
    }

    internal double TotalDistance
    {
      get { return mTotalDistance; }
      set { mTotalDistance = value; }
    }

    /// <summary>
    /// Stores the progress distances; they show up at the map's next paint.
    /// </summary>
    internal void SetDistances(int remainingSegmentDistance,
      int elapsedSegmentDistance, double remainingRideDistance)
    {
      mRemainingSegmentDistance = remainingSegmentDistance;
      mElapsedSegmentDistance = elapsedSegmentDistance;
      mRemainingRideDistance = remainingRideDistance;
    }

    /// <summary>
    /// Raised from the context menu; a handler can set mCancel to stop the segment marker from
    /// being added.
    /// </summary>
    internal event EventHandler<SegmentEventArgs> SegmentChanged;
    internal event EventHandler<RouteChangeEventArgs> RouteChanged;

    /// <summary>
    /// Hover tracking outside live mode: snaps the mouse to the nearest route vertex and, when
    /// close enough, shows the blue indicator and moves the grade cursor.
    /// </summary>
    private void OnMouseMove(object sender, MouseEventArgs e)
    {
      if (!Live)
      {
        PointLatLng point = mMainMap.FromLocalToLatLng(e.X, e.Y);
        mCurrentPosition = GetNearestDistanceFromAnyPointOnRoute(point);
        RemovePositionIndicator();
        // Snap threshold in metres, shrinking as zoom grows: zoom 10 allows 312.5 m and zoom 17
        // allows 50 m. From about zoom 18.33 up it is 0 or less, so nothing snaps.
        double minDistance = -37.5 * Zoom + 687.5;
        if (mCurrentPosition.mDistanceFromRoute < minDistance)
        {
          IndicatePosition(mCurrentPosition.mRoutePosition);
          if (!IsPositionOnRouteFragment())
          {
            mReRideGrade.ShowCursor(false, 0);
          }
          else if (mReRide.mReferenceDataPoints.Count ==
            mReRide.mRideDataPoints.Count)
          {
            mReRideGrade.ShowCursor(true,
              mCurrentPosition.mDataPoint.Distance -
              mRideStartPosition.mDataPoint.Distance);
            return;
          }
          else
          {
            // For a partial ride, finds the reference point whose latitude equals that of the
            // first ride point and measures from its distance. Only latitude is compared; if no
            // point matches, the cursor is not updated.
            double distance = 0;
            foreach (ProgressDataPoint pointData in
              mReRide.mReferenceDataPoints)
            {
              if (pointData.Latitude ==
                mReRide.mRideDataPoints[0].Latitude)
              {
                distance = mCurrentPosition.mDataPoint.Distance -
                pointData.Distance;
                mReRideGrade.ShowCursor(true, distance);
                return;
              }
            }
          }
        }
        else if (mReRideGrade != null)
        {
          mCurrentPosition = null;
          mReRideGrade.ShowCursor(false, 0);
        }
      }
    }

    /// <summary>
    /// True when the hovered distance lies within the ride start and end distances and, for a
    /// partial ride, its exact coordinates also appear among the ride points.
    /// </summary>
    private bool IsPositionOnRouteFragment()
    {
      if (mCurrentPosition.mDataPoint.Distance <
        mRideStartPosition.mDataPoint.Distance)
      {
        return false;
      }
      if (mCurrentPosition.mDataPoint.Distance >
        mRideEndPosition.mDataPoint.Distance)
      {
        return false;
      }
      if (mReRide.mRideDataPoints.Count != mReRide.mReferenceDataPoints.Count)
      {
        foreach (ProgressDataPoint pointdata in mReRide.mRideDataPoints)
        {
          if ((pointdata.Latitude == mCurrentPosition.mDataPoint.Latitude) &&
                (pointdata.Longitude == mCurrentPosition.mDataPoint.Longitude))
          {
            return true;
          }
        }
        return false;
      }
      return true;
    }

    /// <summary>
    /// Finds the route vertex nearest to the given point by a linear scan over every point of the
    /// drawn route. Route point i is paired with reference data point i. The scan stops once the
    /// reference list is exhausted, so route points beyond its length are never considered. If the
    /// route is empty, the result keeps mDistanceFromRoute at double.MaxValue and a null data point.
    /// </summary>
    private RoutePosition GetNearestDistanceFromAnyPointOnRoute(
      PointLatLng point)
    {
      // Starting at MaxValue lets the first route point always become the first candidate.
      RoutePosition position = new RoutePosition();
      position.mDistanceFromRoute = double.MaxValue;
      int pointdataindex = 0;
      foreach (PointLatLng routePoint in mRoute.Points)
      {
        double distance = DistanceInMeters(point, routePoint);
        // The counter runs one ahead of the index, hence the −1 when reading the reference list.
        pointdataindex++;
        if (pointdataindex > mReRide.mReferenceDataPoints.Count)
        {
          break; // End of ride.
        }
        if (distance < position.mDistanceFromRoute)
        {
          position.mDataPoint =
            mReRide.mReferenceDataPoints[pointdataindex - 1];
          position.mDistanceFromRoute = distance;
          position.mRoutePosition = routePoint;
          if (pointdataindex == mReRide.mReferenceDataPoints.Count)
          {
            break;
          }
        }
      }
      return position;
    }

    /// <summary>
    /// Leaving the map clears the hover position and hides the grade cursor.
    /// </summary>
    private void OnMouseLeave(object sender, EventArgs e)
    {
      mCurrentPosition = null;
      if (mReRideGrade != null)
      {
        mReRideGrade.ShowCursor(false, 0);
      }
    }

    /// <summary>
    /// A right-click opens the context menu at the click point.
    /// </summary>
    private void OnMouseDown(object sender, MouseEventArgs e)
    {
      if (e.Button == MouseButtons.Right)
      {
        contextMenuStrip1.Show(this.PointToScreen(e.Location));
      }

    }

    /// <summary>
    /// Takes the snapshot and enables items. Start, end and segment start need a hover position,
    /// reset needs a ride range, and segment end also needs a segment start.
    /// </summary>
    private void OnMenuOpening(object sender, System.ComponentModel.CancelEventArgs e)
    {
      mCurrentPositionCached = mCurrentPosition;
      startRideFromHereToolStripMenuItem.Enabled = (mCurrentPosition != null);
      endRideHereToolStripMenuItem.Enabled = (mCurrentPosition != null);
      resetToolStripMenuItem.Enabled = ((mRideStartPosition != null) ||
          (mRideEndPosition != null));
      mSegmentSetStart.Enabled = (mCurrentPosition != null);
      mSetSegmentEnd.Enabled = ((mCurrentPosition != null) &&
                                (mSegmentStartPosition != null));
    }

    /// <summary>
    /// Raises RouteStart with the cached position and the current end; this method leaves
    /// mRideStartPosition unchanged.
    /// </summary>
    private void OnStartRideHere(object sender, EventArgs e)
    {
      RouteChangeEventArgs args = new RouteChangeEventArgs();
      args.mEventType = RouteChangeType.RouteStart;
      args.mStartPosition = mCurrentPositionCached;
      args.mEndPosition = mRideEndPosition;
      RouteChanged?.Invoke(this, args);
    }

    private void OnEndRideHere(object sender, EventArgs e)
    {
      RouteChangeEventArgs args = new RouteChangeEventArgs();
      args.mEventType = RouteChangeType.RouteEnd;
      args.mStartPosition = mRideStartPosition;
      args.mEndPosition = mCurrentPositionCached;
      RouteChanged?.Invoke(this, args);
      // Both positions are cleared after the handlers return, so a handler that keeps the args
      // object will later see null.
      args.mStartPosition = null;
      args.mEndPosition = null;
    }

    /// <summary>
    /// Raises RouteReset with the old range, then resets the range to the full ride and removes the
    /// fragment line and markers. The data points come from mRideDataPoints here, while ShowRoute
    /// uses the reference points.
    /// </summary>
    private void OnResetStartAndEndRide(object sender, EventArgs e)
    {
      RouteChangeEventArgs args = new RouteChangeEventArgs();
      args.mEventType = RouteChangeType.RouteReset;
      args.mStartPosition = mRideStartPosition;
      args.mEndPosition = mRideEndPosition;
      RouteChanged?.Invoke(this, args);
      mRideStartPosition = new RoutePosition();
      mRideStartPosition.mDistanceFromRoute = 0;
      mRideStartPosition.mDataPoint =
                                      mReRide.mRideDataPoints[0];
      mRideStartPosition.mRoutePosition = mRoute.Points[0];

      mRideEndPosition = new RoutePosition();
      mRideEndPosition.mDistanceFromRoute = 0;
      mRideEndPosition.mDataPoint = mReRide.mRideDataPoints[
                                    mReRide.mRideDataPoints.Count - 1];
      mRideEndPosition.mRoutePosition = mRoute.Points[mRoute.Points.Count - 1];
      ClearRouteFragment(true);

    }

    /// <summary>
    /// Records the cached position as the segment start, offers it to handlers, and adds a green
    /// marker unless a handler sets mCancel.
    /// </summary>
    private void OnSetSegmentStart(object sender, EventArgs e)
    {
      SegmentEventArgs args = new SegmentEventArgs();

      // The chained assignment stores the same position in the field and in args.
      args.mStartPosition = mSegmentStartPosition = mCurrentPositionCached;
      args.mEndPosition = null;
      SegmentChanged?.Invoke(this, args);
      if (!args.mCancel)
      {
        GMapMarker g =
          new GMarkerGoogle(mSegmentStartPosition.mRoutePosition,
          GMarkerGoogleType.green_small);
        mBikeRouteOverLay.Markers.Add(g);
      }
    }

    /// <summary>
    /// Pairs the stored segment start with the cached position as the end and adds a red pushpin
    /// unless a handler sets mCancel.
    /// </summary>
    private void OnSetSegmentEnd(object sender, EventArgs e)
    {
      SegmentEventArgs args = new SegmentEventArgs();
      args.mStartPosition = mSegmentStartPosition;
      args.mEndPosition = mSegmentEndPosition = mCurrentPositionCached;
      SegmentChanged?.Invoke(this, args);
      if (!args.mCancel)
      {
        GMarkerGoogle g =
          new GMarkerGoogle(mSegmentEndPosition.mRoutePosition,
          GMarkerGoogleType.red_pushpin);
        mBikeRouteOverLay.Markers.Add(g);
      }
    }

    /// <summary>
    /// Raised before the scale table is rebuilt.
    /// </summary>
    internal event EventHandler<EventArgs> MapZoomChanged;

    /// <summary>
    /// Rebuilds the scale bar table for the new zoom, using the ground resolution (metres per
    /// pixel) at the latitude of the first ride point. Entries go from the largest unit at index 0
    /// to the smallest at index 6. For example, at 2 m/px the 1 km entry is 500 px wide and the 100
    /// m entry is 50 px wide. The table is only rebuilt once mDistanceAndScaleWidth has been
    /// measured, which Set or a live paint does.
    /// </summary>
    private void OnMapZoomChanged()
    {
      MapZoomChanged?.Invoke(this, new EventArgs());
      if (mDistanceAndScaleWidth > 0)
      {
        // Ground resolution is taken at the integer part of the zoom.
        double resolution =
        mMainMap.MapProvider.Projection.GetGroundResolution((int)Zoom,
          PositionHelper.FromSemiCircleToDegrees(mReRide.mRideDataPoints[0].Latitude));
        mScaleParameters[6] =
          new ScaleParameter("m", 10, (int)(10 / resolution));
        mScaleParameters[5] =
          new ScaleParameter("m", 100, (int)(100 / resolution));
        mScaleParameters[4] =
          new ScaleParameter("km", 1, (int)(1000 / resolution));
        mScaleParameters[3] =
          new ScaleParameter("km", 10, (int)(10000 / resolution));
        mScaleParameters[2] =
          new ScaleParameter("km", 100, (int)(100000 / resolution));
        mScaleParameters[1] =
          new ScaleParameter("km", 1000, (int)(1000000 / resolution));
        mScaleParameters[0] =
          new ScaleParameter("km", 5000, (int)(5000000 / resolution));
        // Picks the largest unit whose pixel width fits the label width. At 2 m/px and 118 px, 1
        // km (500 px) is skipped and 100 m (50 px) at index 5 is chosen. If nothing fits, the
        // previous index stays.
        for (int i = 0; i < mScaleParameters.Length; i++)
        {
          if (mDistanceAndScaleWidth >= mScaleParameters[i].mPixelWidth)
          {
            mScaleParameterIndex = i;
            return;
          }
        }
      }
    }

    /// <summary>
    /// Carries the name of the clicked route.
    /// </summary>
    internal class RouteClickEventArgs : EventArgs
    {
      internal string mName;
      internal RouteClickEventArgs(string name)
      {
        mName = name;
      }
    }
    internal event EventHandler<RouteClickEventArgs> RouteClick;

    /// <summary>
    /// Forwards a map route click as RouteClick; segment routes are hit-testable, so their names
    /// arrive here.
    /// </summary>
    private void OnRouteClick(GMapRoute item, MouseEventArgs e)
    {
      RouteClick?.Invoke(this, new RouteClickEventArgs(item.Name));
    }

    protected override void Dispose(bool disposing)
    {
      // The designer container owns the context menu, which was created with it.
      if (disposing && components != null)
      {
        components.Dispose();
      }
      // This pen and the scale font belong to this control and are disposed here.
      mTranslucentYellow.Dispose();
      mScaleFont.Dispose();
      base.Dispose(disposing);
    }

    /// <summary>
    /// Builds the map and the menu and wires the map's events to this control's handlers;
    /// ConfigureMap later overrides the zoom range and the zoom level set here.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      this.mMainMap = new GMapControl();
      this.contextMenuStrip1 = new ContextMenuStrip(this.components);
      this.endRideHereToolStripMenuItem = new ToolStripMenuItem();
      this.resetToolStripMenuItem = new ToolStripMenuItem();
      this.toolStripSeparator1 = new ToolStripSeparator();
      this.mSegmentSetStart = new ToolStripMenuItem();
      this.mSetSegmentEnd = new ToolStripMenuItem();
      this.startRideFromHereToolStripMenuItem = new ToolStripMenuItem();
      this.contextMenuStrip1.SuspendLayout();
      this.SuspendLayout();
      // 
      // mMainMap
      // 
      this.mMainMap.Bearing = 0F;
      this.mMainMap.CanDragMap = true;
      this.mMainMap.Dock = DockStyle.Fill;
      this.mMainMap.EmptyTileColor = Color.Navy;
      this.mMainMap.GrayScaleMode = false;
      this.mMainMap.HelperLineOption = HelperLineOptions.DontShow;
      this.mMainMap.LevelsKeepInMemmory = 5;
      this.mMainMap.Location = new Point(0, 0);
      this.mMainMap.MarkersEnabled = true;
      this.mMainMap.MaxZoom = 17;
      this.mMainMap.MinZoom = 2;
      this.mMainMap.MouseWheelZoomEnabled = true;
      this.mMainMap.MouseWheelZoomType = MouseWheelZoomType.MousePositionAndCenter;
      this.mMainMap.Name = "mMainMap";
      this.mMainMap.NegativeMode = false;
      this.mMainMap.PolygonsEnabled = true;
      this.mMainMap.RetryLoadTile = 0;
      this.mMainMap.RoutesEnabled = true;
      this.mMainMap.ScaleMode = ScaleModes.Integer;
      this.mMainMap.SelectedAreaFillColor = Color.FromArgb(33, 65, 105, 225);
      this.mMainMap.ShowTileGridLines = false;
      this.mMainMap.Size = new Size(150, 150);
      this.mMainMap.TabIndex = 0;
      this.mMainMap.Zoom = 0D;
      this.mMainMap.OnRouteClick += new GMap.NET.WindowsForms.RouteClick(this.OnRouteClick);
      this.mMainMap.OnMapZoomChanged += new GMap.NET.MapZoomChanged(this.OnMapZoomChanged);
      this.mMainMap.Paint += new PaintEventHandler(this.OnPaintOnMap);
      this.mMainMap.MouseDown += new MouseEventHandler(this.OnMouseDown);
      this.mMainMap.MouseLeave += new EventHandler(this.OnMouseLeave);
      this.mMainMap.MouseMove += new MouseEventHandler(this.OnMouseMove);
      // 
      // contextMenuStrip1
      // 
      this.contextMenuStrip1.Items.AddRange(new ToolStripItem[] {
        this.startRideFromHereToolStripMenuItem,
        this.endRideHereToolStripMenuItem,
        this.resetToolStripMenuItem,
        this.toolStripSeparator1,
        this.mSegmentSetStart,
        this.mSetSegmentEnd});
      this.contextMenuStrip1.Name = "contextMenuStrip1";
      this.contextMenuStrip1.Size = new Size(181, 142);
      this.contextMenuStrip1.Opening += new System.ComponentModel.CancelEventHandler(this.OnMenuOpening);
      // 
      // endRideHereToolStripMenuItem
      // 
      this.endRideHereToolStripMenuItem.Image = Properties.Resources.RedPushPin;
      this.endRideHereToolStripMenuItem.Name = "endRideHereToolStripMenuItem";
      this.endRideHereToolStripMenuItem.Size = new Size(180, 22);
      this.endRideHereToolStripMenuItem.Text = "End Ride Here";
      this.endRideHereToolStripMenuItem.Click += new EventHandler(this.OnEndRideHere);
      // 
      // resetToolStripMenuItem
      // 
      this.resetToolStripMenuItem.Name = "resetToolStripMenuItem";
      this.resetToolStripMenuItem.Size = new Size(180, 22);
      this.resetToolStripMenuItem.Text = "Reset";
      this.resetToolStripMenuItem.Click += new EventHandler(this.OnResetStartAndEndRide);
      // 
      // toolStripSeparator1
      // 
      this.toolStripSeparator1.Name = "toolStripSeparator1";
      this.toolStripSeparator1.Size = new Size(177, 6);
      // 
      // mSegmentSetStart
      // 
      this.mSegmentSetStart.Name = "mSegmentSetStart";
      this.mSegmentSetStart.Size = new Size(180, 22);
      this.mSegmentSetStart.Text = "Set Segment Start";
      this.mSegmentSetStart.Click += new EventHandler(this.OnSetSegmentStart);
      // 
      // mSetSegmentEnd
      // 
      this.mSetSegmentEnd.Name = "mSetSegmentEnd";
      this.mSetSegmentEnd.Size = new Size(180, 22);
      this.mSetSegmentEnd.Text = "Set Segment End";
      this.mSetSegmentEnd.Click += new EventHandler(this.OnSetSegmentEnd);
      // 
      // startRideFromHereToolStripMenuItem
      // 
      this.startRideFromHereToolStripMenuItem.Image = Properties.Resources.GreenPushPin;
      this.startRideFromHereToolStripMenuItem.Name = "startRideFromHereToolStripMenuItem";
      this.startRideFromHereToolStripMenuItem.Size = new Size(180, 22);
      this.startRideFromHereToolStripMenuItem.Text = "Start Ride Here";
      this.startRideFromHereToolStripMenuItem.Click += new EventHandler(this.OnStartRideHere);
      // 
      // MapControl
      // 
      this.AutoScaleDimensions = new SizeF(6F, 13F);
      this.AutoScaleMode = AutoScaleMode.Font;
      this.Controls.Add(this.mMainMap);
      this.Name = "MapControl";
      this.contextMenuStrip1.ResumeLayout(false);
      this.ResumeLayout(false);
    }
  }
}
