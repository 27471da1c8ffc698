using System;
using System.IO;
using System.Linq;
using Ixtezo.Components.SycleLib;
using Xunit;

namespace Ixtezo.Sycle.Tests
{
	public class RouteTests : IDisposable
	{
		readonly string mFile = Path.Combine(Path.GetTempPath(), "SycleRoute" + Guid.NewGuid().ToString("N") + ".fit");

		/// <summary>
		/// A FIT ride of 161 points, 10 m and 1 s apart, heading north from 100 m altitude: 900 m up at
		/// 6 % (cadence 80, heart rate 150, 250 W), then 700 m down at -4 % (100, 130, 100 W).
		/// </summary>
		public RouteTests()
		{
			Settings.Reset();
			DateTime t0 = new DateTime(2021, 5, 1, 10, 0, 0, DateTimeKind.Utc);
			FitFileData data = new FitFileData();
			for (int i = 0; i <= 160; i++)
			{
				bool climb = i <= 90;
				data.AddRecord(t0.AddSeconds(i), new PositionHelper.Position(PositionHelper.FromDegreesToSemiCircle(52 + i * 10 / 111195.0), PositionHelper.FromDegreesToSemiCircle(5)),
					10 * i, 10, (byte)(climb ? 80 : 100), (byte)(climb ? 150 : 130), (ushort)(climb ? 250 : 100), 100 + 0.6f * Math.Min(i, 90) - 0.4f * Math.Max(i - 90, 0));
			}
			data.SaveActivity(mFile, t0, t0.AddSeconds(160));
		}

		public void Dispose()
		{
			File.Delete(mFile);
			File.Delete("Ixtezo.Sycle.Segments.xml");
		}

		static float[] Grades(Route route) => route.mGradeSegments.AsReadOnly().Select(s => s.Grade).ToArray();

		/// <summary>
		/// Segments close at the first point past each 300 m (310, 610, ...); the spline goes through
		/// their grades at 0, 300, 600 ... m, and 20 m pieces cover the whole ride.
		/// </summary>
		[Fact]
		public void RouteOfAClimbAndADescent()
		{
			Route route = new Route(mFile);
			float[] grades = Grades(route);

			Assert.Equal(1600, route.TotalDistance);
			Assert.Equal(80, grades.Length);
			Assert.All(route.mGradeSegments.AsReadOnly(), s => Assert.Equal(20, s.Distance));
			Assert.Equal(new[] { 6, 6, 5.667f, -4, -4 }, new[] { 0, 15, 30, 45, 60 }.Select(i => (float)Math.Round(grades[i], 3)));
			// Past the last knot (1200 m) the spline holds the last segment's grade.
			Assert.All(grades.Skip(60), g => Assert.Equal(-4, g, 3));

			Route.RideStatistics stats = route.RideStats;
			Assert.Equal(1600, stats.mDistance);
			Assert.Equal(grades.Where(g => g > 0).Sum(g => g * 20 / 100), stats.mTotalClimb, 3);
			Assert.InRange(stats.mTotalClimb, 40, 54);
			Assert.Equal(TimeSpan.FromSeconds(160), stats.mRideTime);
			// Means of the 161 points: 91 on the climb, 70 on the descent.
			Assert.Equal(new[] { (91 * 80 + 70 * 100) / 161f, 100, (91 * 150 + 70 * 130) / 161f, 150, (91 * 250 + 70 * 100) / 161f, 250 },
				new[] { stats.mCadenceAvg, stats.mCadenceMax, stats.mHeartRateAvg, stats.mHeartRateMax, stats.mPowerAvg, stats.mPowerMax });
			Assert.Equal(new[] { grades.Min(), grades.Max() }, new[] { stats.mGradeMin, stats.mGradeMax });
		}

		/// <summary>
		/// As the map gives them: the ride between two of the recorded points, then back to the whole.
		/// </summary>
		[Fact]
		public void ChangeRouteTrimsTheRideAndResets()
		{
			Route route = new Route(mFile);
			ProgressDataPoint start = route.mReferenceDataPoints[31], end = route.mReferenceDataPoints[131];

			var points = route.ChangeRoute(RouteChangeType.RouteStart, new RoutePosition { mDataPoint = start }, new RoutePosition { mDataPoint = end });
			Assert.Equal(101, points.Count);
			Assert.Equal(PositionHelper.FromSemiCircleToDegrees(end.Latitude), points[100].Lat);
			Assert.Equal(new[] { 0f, 1000 }, new[] { route.mRideDataPoints[0].Distance, route.mRideDataPoints[100].Distance });
			Assert.Equal(1000, route.TotalDistance);
			Assert.Equal(1000, route.mGradeSegments.AsReadOnly().Sum(s => s.Distance), 3);
			// 310-610 m climbs, 610-910 m reaches the top at 900 m, 910-1210 m descends.
			Assert.Equal(new[] { 6, 5.333f }, new[] { 0, 15 }.Select(i => (float)Math.Round(Grades(route)[i], 3)));
			Assert.Equal(1000, route.RideStats.mDistance);
			Assert.Equal(TimeSpan.FromSeconds(100), route.RideStats.mRideTime);
			// A stretch shorter than one 300 m span is covered too.
			route.ChangeRoute(RouteChangeType.RouteEnd, new RoutePosition { mDataPoint = start }, new RoutePosition { mDataPoint = route.mReferenceDataPoints[51] });
			Assert.Equal(200, route.mGradeSegments.AsReadOnly().Sum(s => s.Distance), 3);

			points = route.ChangeRoute(RouteChangeType.RouteReset, null, null);
			Assert.Equal(161, points.Count);
			Assert.Equal(161, route.mRideDataPoints.Count);
			Assert.Equal(1600, route.TotalDistance);
			Assert.Equal(1600, route.RideStats.mDistance);
		}

		/// <summary>
		/// As the Re-Ride view names segments on an opened route and finds them when the route is opened again, on a route
		/// whose points lie 50 m and 15 s apart; a segments file without its children, or with a malformed segment, is read.
		/// </summary>
		[Fact]
		public void ASegmentIsFoundOnARouteOfSparsePoints()
		{
			File.WriteAllText("Ixtezo.Sycle.Segments.xml", "<Sycle.Rides />");
			DateTime t0 = new DateTime(2021, 5, 2, 10, 0, 0, DateTimeKind.Utc);
			FitFileData data = new FitFileData();
			for (int i = 0; i <= 40; i++)
			{
				data.AddRecord(t0.AddSeconds(15 * i), new PositionHelper.Position(PositionHelper.FromDegreesToSemiCircle(52 + i * 50 / 111195.0), PositionHelper.FromDegreesToSemiCircle(5)),
					50 * i, 3.3f, 85, 140, 200, 100 + 2.5f * i);
			}
			data.SaveActivity(mFile, t0, t0.AddSeconds(600));
			ProgressDataPoints points = new Route(mFile).mReferenceDataPoints;
			SegmentTracker tracker = new SegmentTracker();
			tracker.SetCurrentRide(points);
			tracker.AddSegment(points[10], points[30], "Climb");
			tracker.AddSegment(points[0], points[10], "Start");
			File.WriteAllText("Ixtezo.Sycle.Segments.xml", File.ReadAllText("Ixtezo.Sycle.Segments.xml").Replace("<Segments>", "<Segments><Segment name=\"Bad\" />"));

			tracker = new SegmentTracker();
			tracker.SetCurrentRide(new Route(mFile).mReferenceDataPoints);
			Assert.Equal(new[] { "Climb", "Start" }, tracker.mActiveSegments.Select(s => s.mName));
			// The start's effort runs from the first point to the segment's last stored one.
			Assert.Equal("00:02:15", tracker.GetListOfRides(tracker.mActiveSegments[1]).Single().SubItems[1].Text);
			Assert.Contains("\"Bad\"", File.ReadAllText("Ixtezo.Sycle.Segments.xml"));
		}

		/// <summary>
		/// A span's grade over the maximum becomes the grade across its closing point: 6 % on the climb, -4 % for the
		/// span (5.667 %) that closes just past the top.
		/// </summary>
		[Fact]
		public void GradesOutsideTheConfiguredLimitsAreReplaced()
		{
			UserConfiguration.GetConfiguration().mMaximumGrade = 5.5f;
			float[] grades = Grades(new Route(mFile));
			Assert.Equal(new[] { 6f, 6, -4, -4 }, new[] { 0, 15, 30, 45 }.Select(i => (float)Math.Round(grades[i], 3)));
		}
	}
}
