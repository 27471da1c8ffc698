/*
 * Turns a fit file into a list of grade segments for a simulated ride and keeps statistics about
 * it. The constructor and ChangeRoute run the same three steps in a fixed order.
 * GenerateGradeSegments takes one grade per 300 m from the ride points, ApplySpline resamples
 * those into 20 m pieces through the native spline functions, and CalculateRideStatistics sums the
 * pieces and the points. mReferenceDataPoints holds the whole file, while mRideDataPoints holds
 * the current stretch, which ChangeRoute trims and rebases. GetNextDataPoint interpolates a
 * position at a given distance, and the polynomial smoothing and CSV methods work on the same
 * segments.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using static System.Math;

using Ixtezo.Components.SycleLib;

namespace Ixtezo.Sycle
{
  class Route
  {
    /// <summary>
    /// Segments and statistics are taken here from the whole file; ChangeRoute rebuilds both for
    /// the trimmed ride.
    /// </summary>
    public Route(string fileName)
    {
      // Read the fit file
      this.mReferenceDataPoints = FitFileDataReader.ProcessFile(fileName);
      // Until ChangeRoute runs, the ride is the whole file.
      this.mRideDataPoints = this.mReferenceDataPoints;
      // The order matters: ApplySpline reads the segments made here, and the statistics read the
      // resampled pieces.
      this.GenerateGradeSegments();
      this.ApplySpline();
      this.CalculateRideStatistics();
    }

    /// <summary>
    /// Resamples the grade segments into shorter pieces whose grades follow a cubic spline. Each
    /// spline knot sits at the start of its segment, e.g. 0, 300 and 600 m with a 300 m span. A ride
    /// shorter than one span has no knot, and its pieces are flat.
    /// </summary>
    private void ApplySpline()
    {
      List<double> xValues = new List<double>();
      List<double> yValues = new List<double>();
      double distance = 0.0;
      for (int i = 0; i < this.mGradeSegments.Count; i++)
      {
        xValues.Add(distance);
        yValues.Add(this.mGradeSegments[i].Grade);
        distance += this.mGradeSegments[i].Distance;
      }
      SetSplineData(xValues.ToArray(), yValues.ToArray(), xValues.Count, true);
      List<GradeSegment> newGradeSegments = new List<GradeSegment>();
      float elevation = 0;
      distance = 0.0;
      // 300 / 15 gives pieces of 20 m.
      float segmentLength = mSpan / mSegmentsPerSpan;
      // Every raw segment but the last is cut into 15 pieces, and the distance left up to the last
      // point is covered below. For example, 950 m with 3 segments gives 30 pieces for 600 m. Then
      // 17 full pieces bring rest down to 10 m, which becomes one short final piece.
      for (int i = 0; i < this.mGradeSegments.Count - 1; i++)
      {
        for (int j = 0; j < mSegmentsPerSpan; j++)
        {
          // Each piece takes the spline grade at its own start and begins at the elevation where
          // the previous one ended, so elevation runs on continuously from 0.
          GradeSegment gradeSegment = GradeSegment.Create(elevation, (float)GetSplineAt(distance), segmentLength);
          elevation = gradeSegment.ElevationEnd;
          newGradeSegments.Add(gradeSegment);
          distance += segmentLength;
        }
      }
      double rest = this.mRideDataPoints[this.mRideDataPoints.Count - 1].Distance - distance;
      while (rest > segmentLength)
      {
        GradeSegment gradeSegment = GradeSegment.Create(elevation, (float)GetSplineAt(distance), segmentLength);
        distance += segmentLength;
        elevation = gradeSegment.ElevationEnd;
        newGradeSegments.Add(gradeSegment);
        rest -= segmentLength;
      }
      if (rest > 0)
      {
        GradeSegment gradeSegment = GradeSegment.Create(elevation, (float)GetSplineAt(distance), (float)rest);
        newGradeSegments.Add(gradeSegment);
      }

      // The existing list is emptied and refilled rather than replaced by a new one.
      this.mGradeSegments.Clear();
      for (int i = 0; i < newGradeSegments.Count; i++)
      {
        this.mGradeSegments.Add(newGradeSegments[i]);
      }
    }

    internal RideStatistics RideStats
    {
      get { return this.mRideStatistics; }
    }
    private void CalculateRideStatistics()
    {
      // Init
      this.mRideStatistics = new RideStatistics();
      // Minimums and maximums start at the opposite extreme, so the first value replaces them.
      // With no segments, mGradeMin and mGradeMax keep float.MaxValue and float.MinValue.
      this.mRideStatistics.mGradeMin = float.MaxValue;
      this.mRideStatistics.mGradeMax = float.MinValue;
      this.mRideStatistics.mCadenceMax = float.MinValue;
      this.mRideStatistics.mHeartRateMax = float.MinValue;
      this.mRideStatistics.mPowerMax = float.MinValue;

      // Grade segments
      foreach (GradeSegment gs in this.mGradeSegments)
      {
        // The pieces from ApplySpline add up to the last point's distance, so mDistance tracks the
        // ride length.
        this.mRideStatistics.mDistance += gs.Distance;
        this.mRideStatistics.mGradeMin = this.mRideStatistics.mGradeMin < gs.Grade ? this.mRideStatistics.mGradeMin : gs.Grade;
        this.mRideStatistics.mGradeMax = this.mRideStatistics.mGradeMax > gs.Grade ? this.mRideStatistics.mGradeMax : gs.Grade;
        if (gs.Grade > 0)
        {
          // Only climbs count: a 20 m piece at 5% adds 20 × 5 / 100 = 1 m.
          this.mRideStatistics.mTotalClimb += (gs.Distance * gs.Grade) / 100;
        }
      }

      // Datapoints
      this.mRideStatistics.mStartTime = this.mRideDataPoints[0].Time;
      // The first and last ride points are read without a check, so the ride needs at least one
      // point.
      this.mRideStatistics.mEndTime = this.mRideDataPoints[this.mRideDataPoints.Count - 1].Time;
      this.mRideStatistics.mRideTime = this.mRideStatistics.mEndTime - this.mRideStatistics.mStartTime;

      foreach (ProgressDataPoint pdp in this.mRideDataPoints)
      {
        // The sums collect in the Avg fields and are divided after the loop.
        this.mRideStatistics.mCadenceAvg += pdp.Cadence;
        this.mRideStatistics.mCadenceMax = this.mRideStatistics.mCadenceMax > pdp.Cadence ? this.mRideStatistics.mCadenceMax : pdp.Cadence;
        this.mRideStatistics.mHeartRateAvg += pdp.HeartRate;
        this.mRideStatistics.mHeartRateMax = this.mRideStatistics.mHeartRateMax > pdp.HeartRate ? this.mRideStatistics.mHeartRateMax : pdp.HeartRate;
        this.mRideStatistics.mPowerAvg += pdp.Power;
        this.mRideStatistics.mPowerMax = this.mRideStatistics.mPowerMax > pdp.Power ? this.mRideStatistics.mPowerMax : pdp.Power;
      }
      // Averages divide sums by the point count. Zero ride time leaves the raw sums.
      if (this.mRideStatistics.mRideTime.TotalSeconds > 0)
      {
        this.mRideStatistics.mCadenceAvg = this.mRideStatistics.mCadenceAvg / this.mRideDataPoints.Count;
      }
      if (this.mRideStatistics.mRideTime.TotalSeconds > 0)
      {
        this.mRideStatistics.mHeartRateAvg = this.mRideStatistics.mHeartRateAvg / this.mRideDataPoints.Count;
      }
      if (this.mRideStatistics.mRideTime.TotalSeconds > 0)
      {
        this.mRideStatistics.mPowerAvg = this.mRideStatistics.mPowerAvg / this.mRideDataPoints.Count;
      }
    }

    private void GenerateGradeSegments()
    {
      this.mGradeSegments.Clear();
      float elevation = 0;

      // j is the index of the point that closed the previous segment, starting at the first point.
      // A segment closes at the first point past each multiple of 300 m.
      int j = 0;
      double distanceBase = mSpan;
      UserConfiguration config = UserConfiguration.GetConfiguration();
      for (int i = 1; i < this.mRideDataPoints.Count; i++)
      {
        if (this.mRideDataPoints[i].Distance > distanceBase)
        {
          // distanceBase moves on by one span per close, so after a gap in the points a following
          // point can close again over a short run. Points at 250 m and 700 m close at 700 (base
          // 300 to 600), and a point at 710 m then closes over 10 m.
          distanceBase += mSpan;
          // Rise over run between the two closing points, in percent, is also stored on point i.
          // From 100 m altitude at 0 m to 112 m at 305 m gives 12 / 305 × 100 ≈ 3.93%.
          this.mRideDataPoints[i].Grade = ((this.mRideDataPoints[i].Altitude - this.mRideDataPoints[j].Altitude) / (this.mRideDataPoints[i].Distance - this.mRideDataPoints[j].Distance)) * 100;
          // Each segment is recorded as a full 300 m, whatever the run between its points was.
          GradeSegment gradeSegment = GradeSegment.Create(elevation, this.mRideDataPoints[i].Grade, mSpan);
          elevation = gradeSegment.ElevationEnd;
          this.mGradeSegments.Add(gradeSegment);
          // A grade outside the configured limits is replaced by the grade across the closing
          // point. Elevation has already been carried on from the raw grade.
          if (gradeSegment.Grade > config.mMaximumGrade || gradeSegment.Grade < config.mMinimumGrade)
          {
            gradeSegment.Grade = this.GetAverageGrade(i);
          }
          j = i;
        }
      }
      // TotalDistance comes from the last point, not from the segments.
      this.TotalDistance = this.mRideDataPoints[this.mRideDataPoints.Count - 1].Distance;

      List<GradeSegment> newStuff = new List<GradeSegment>();
      for (int i = 0; i < this.mGradeSegments.Count; i++)
      {
        if (this.mGradeSegments[i].Grade < 0)
        {
          newStuff.Add(GradeSegment.Create(this.mGradeSegments[i].ElevationBegin, this.mGradeSegments[i].Grade, this.mGradeSegments[i].Distance));
        }
        else
        {
          newStuff.Add(GradeSegment.Create(this.mGradeSegments[i].ElevationBegin, this.mGradeSegments[i].Grade * 1.05f, this.mGradeSegments[i].Distance));
        }
      }
    }

    private void SmoothGradeUsingPolynomials()
    {
      // Create polynomials
      List<double[]> polynomials = new List<double[]>();
      List<double> x = new List<double>();
      List<double> y = new List<double>();
      int offset = 0;
      for (int i = 0; i < this.mGradeSegments.Length; )
      {
        x.Add(offset);
        y.Add(this.mGradeSegments[i].Grade);
        // A cubic is fitted to each window of 45 consecutive grades, with window offsets 0 to 44
        // as x.
        if (x.Count == mPolynomialXValues)
        {
          polynomials.Add(this.FindPolynomial(x.ToArray(), y.ToArray(), mPolynomialDegree));
          x.Clear();
          y.Clear();
          offset = 0;
          // Stepping back 45 × 2 / 3 = 30 makes windows start 15 apart (0–44, 15–59, 30–74), so
          // segment 20 lies in two windows and segment 40 in three.
          i -= (mPolynomialXValues * 2 / 3);
        }
        i++;
        offset++;
      }
      // The values left after the last full window are fitted as one shorter window.
      polynomials.Add(this.FindPolynomial(x.ToArray(), y.ToArray(), mPolynomialDegree));

      // Clear grade
      for (int i = 0; i < this.mGradeSegments.Length; i++)
      {
        // Grades are zeroed because they now collect the sum of every window's value at that
        // segment.
        this.mGradeSegments[i].Grade = 0;
      }
      // Calculate
      int ci = 0;
      int pi;
      int[] count = new int[this.mGradeSegments.Length];
      Array.Clear(count, 0, count.Length);
      for (pi = 0; pi < polynomials.Count; pi++)
      {
        for (int i = 0; ci < this.mGradeSegments.Length && i < mPolynomialXValues; ci++, i++)
        {
          double val = 0.0;
          for (int j = 0; j < polynomials[pi].Length; j++)
          {
            // Coefficients are lowest power first, so this sums c0 + c1·i + c2·i² + c3·i³ at
            // window offset i.
            val += polynomials[pi][j] * Pow(i, j);
          }
          this.mGradeSegments[ci].Grade += (float)(val);
          count[ci]++;
        }
        // This steps back by the same 30 as the fitting loop, so each polynomial is evaluated over
        // the segments it was fitted to.
        ci -= (mPolynomialXValues * 2 / 3);
      }
      // Average
      ci = 0;
      for (; ci < this.mGradeSegments.Length; ci++)
      {
        // Each grade is divided by the number of windows that covered its segment, and a fixed 0.3
        // is added to every grade.
        this.mGradeSegments[ci].Grade = (this.mGradeSegments[ci].Grade / count[ci]) + 0.3f;
      }
    }
    /// <summary>
    /// Solves m unknowns held in place as an m × n augmented matrix, with n = m + 1 and the
    /// right-hand side in the last column. Rows are swapped to raise a larger pivot, lower rows are
    /// eliminated, and back substitution writes the unknowns into x. The contents of a are
    /// overwritten.
    /// </summary>
    private void GaussElimination(int m, int n, double[,] a, double[] x)
    {
      int i, j, k;
      for (j = 0; j < m - 1; j++)
      {
        for (i = j + 1; i < m; i++)
        {
          // Each lower row with a larger entry in column j is swapped up in turn, so row j ends
          // with the largest absolute value in that column.
          if (Abs(a[j, j]) < Abs(a[i, j]))
          {
            for (k = 0; k < n; k++)
            {
              double temp = a[j, k];
              a[j, k] = a[i, k];
              a[i, k] = temp;
            }
          }
        }
        for (i = j + 1; i < m; i++)
        {
          double x1 = a[i, j] / a[j, j];
          for (k = 0; k < n; k++)
          {
            a[i, k] = a[i, k] - x1 * a[j, k];
          }
        }
      }
      // Back substitution runs from the last row up, subtracting the already solved unknowns and
      // dividing by the diagonal entry.
      for (i = m - 1; i >= 0; i--)
      {
        x[i] = a[i, n - 1];
        for (j = i + 1; j < n - 1; j++)
        {
          x[i] = x[i] - a[i, j] * x[j];
        }
        x[i] = x[i] / a[i, i];
      }
    }

    /// <summary>
    /// Fits a least-squares polynomial through the normal equations. For degree 3 that is 7 power
    /// sums and a 4 × 5 augmented matrix.
    /// </summary>
    private double[] FindPolynomial(double[] x, double[] y, int degree)
    {
      int i, j;
      // Construct matrix
      double[] mp = new double[(2 * degree) + 1];
      for (i = 0; i <= (2 * degree); i++)
      {
        mp[i] = 0;
        for (j = 0; j < x.Length; j++)
        {
          mp[i] = mp[i] + Pow(x[j], i);
        }
      }
      double[,] m = new double[(degree + 1), (degree + 2)];
      double[] sumxy = new double[degree + 1];
      for (i = 0; i <= degree; i++)
      {
        sumxy[i] = 0;
        for (j = 0; j < x.Length; j++)
        {
          sumxy[i] = sumxy[i] + Pow(x[j], i) * y[j];
        }
      }
      for (i = 0; i <= degree; i++)
      {
        for (j = 0; j <= degree; j++)
        {
          // Entry (i, j) is the sum of x^(i+j), and the last column holds the sums of x^i·y.
          m[i, j] = mp[i + j];
        }
      }
      for (i = 0; i <= degree; i++)
      {
        m[i, degree + 1] = sumxy[i];
      }

      // Find the polynomial
      double[] poly = new double[degree + 1];
      // The solved coefficients come back lowest power first.
      this.GaussElimination(degree + 1, degree + 2, m, poly);

      return (poly);
    }

    /// <summary>
    /// Grade between the points either side of index, clamped to the list ends.
    /// </summary>
    private float GetAverageGrade(int index)
    {
      int startIndex = index - 1;
      if (startIndex < 0)
      {
        startIndex = 0;
      }
      int endIndex = index + 1;
      if (endIndex > this.mRideDataPoints.Count - 1)
      {
        endIndex = this.mRideDataPoints.Count - 1;
      }
      return (this.mRideDataPoints[endIndex].Altitude - this.mRideDataPoints[startIndex].Altitude) / (this.mRideDataPoints[endIndex].Distance - this.mRideDataPoints[startIndex].Distance) * 100;
    }

    private void CreateCsv()
    {
      // Route.csv is written relative to the working directory, one row per grade segment, with
      // the position interpolated at that segment's starting distance.
      StreamWriter writer = new StreamWriter("Route.csv");
      writer.WriteLine("Latitude,Longitude,Altitude,Total Distance,Distance,Grade %");
      float runningDistance = 0;
      PositionInformation posi = new PositionInformation();
      for (int i = 0; i < this.mGradeSegments.Count; i++)
      {
        // Passing back the previous row's index lets each search resume where the last one stopped
        // instead of scanning from the start.
        posi = this.GetNextDataPoint(posi.mIndex, runningDistance);
        writer.WriteLine(
          string.Format("{0},{1},{2},{3},{4},{5}",
            posi.mDataPoint.Latitude,
            posi.mDataPoint.Longitude,
            posi.mDataPoint.Altitude,
            runningDistance, this.mGradeSegments[i].Distance, this.mGradeSegments[i].Grade));
        runningDistance += this.mGradeSegments[i].Distance;
      }
      writer.Close();
      writer.Dispose();
    }

    internal PositionInformation GetNextDataPoint(int index, float currentDistance)
    {
      PositionInformation posi = new PositionInformation();
      DateTime startTime = this.mRideDataPoints[0].Time;
      // Finds the first pair of neighbouring points, from index on, whose distances bracket
      // currentDistance. The bounds are inclusive, so a distance equal to a point matches the pair
      // that ends there.
      for (int j = index; j < this.mRideDataPoints.Count - 1; j++)
      {
        if (currentDistance >= this.mRideDataPoints[j].Distance && currentDistance <= this.mRideDataPoints[j + 1].Distance)
        {
          GMap.NET.PointLatLng middlePoint = new GMap.NET.PointLatLng(
            PositionHelper.FromSemiCircleToDegrees(this.mRideDataPoints[j].Latitude), 
            PositionHelper.FromSemiCircleToDegrees(this.mRideDataPoints[j].Longitude));
          GMap.NET.PointLatLng previousPoint = new GMap.NET.PointLatLng(
              PositionHelper.FromSemiCircleToDegrees(this.mRideDataPoints[j + 1].Latitude),
              PositionHelper.FromSemiCircleToDegrees(this.mRideDataPoints[j + 1].Longitude));
          // Only the position is interpolated, by the distance past point j. Altitude, speed,
          // cadence, heart rate, power and distance are copied from point j+1.
          PositionHelper.Position current = PositionHelper.Interpolate(
            new PositionHelper.Position(this.mRideDataPoints[j].Latitude, this.mRideDataPoints[j].Longitude), 
            new PositionHelper.Position(this.mRideDataPoints[j + 1].Latitude, this.mRideDataPoints[j + 1].Longitude), 
            currentDistance - this.mRideDataPoints[j].Distance);
          TimeSpan diffTime = this.mRideDataPoints[j + 1].Time - startTime;
          // Elapsed time since the first ride point is kept as hours, minutes and seconds on
          // DateTime's first day, so whole days drop out: 25 h 0 m 5 s becomes 01:00:05.
          startTime = new DateTime(1, 1, 1, diffTime.Hours, diffTime.Minutes, diffTime.Seconds);
          posi = new PositionInformation()
          {
            mIndex = j,
            mDataPoint = new ProgressDataPoint(startTime, current.Latitude, current.Longitude, this.mRideDataPoints[j + 1].Altitude,
                        this.mRideDataPoints[j + 1].Speed, this.mRideDataPoints[j + 1].Cadence,
                        this.mRideDataPoints[j + 1].HeartRate, this.mRideDataPoints[j + 1].Power, this.mRideDataPoints[j + 1].Distance)
          };
          break;
        }
      }
      // When no pair brackets the distance, the last ride point is returned with its index.
      if (posi.mDataPoint == null && index == 0)
      {
        posi = new PositionInformation() { mIndex = this.mRideDataPoints.Count - 1, mDataPoint = this.mRideDataPoints[this.mRideDataPoints.Count - 1] };
      }
      if (posi.mDataPoint == null)
      {
        posi = new PositionInformation() { mIndex = this.mRideDataPoints.Count - 1, mDataPoint = this.mRideDataPoints[this.mRideDataPoints.Count - 1] };
      }
      return posi;
    }

    /// <summary>
    /// Trims the ride to the stretch between two recorded points, matched exactly on latitude,
    /// longitude and time, so that points of a trimmed ride (distances rebased) find theirs too. An
    /// unmatched start leaves 0 and an unmatched end leaves the last point; a reset keeps the whole
    /// route.
    /// </summary>
    internal List<GMap.NET.PointLatLng> ChangeRoute(RouteChangeType eventType, RoutePosition startPosition, RoutePosition endPosition)
    {
      int start = 0;
      int end = this.mReferenceDataPoints.Count - 1;
      int i = 0;
      for (; i < this.mReferenceDataPoints.Count && eventType != RouteChangeType.RouteReset; i++)
      {
        if (startPosition.mDataPoint.Latitude == this.mReferenceDataPoints[i].Latitude &&
            startPosition.mDataPoint.Longitude == this.mReferenceDataPoints[i].Longitude &&
            startPosition.mDataPoint.Time == this.mReferenceDataPoints[i].Time)
        {
          start = i;
          break;
        }
      }
      // The end search continues from where the start search stopped, so an end is found only at
      // or after the start.
      for (; i < this.mReferenceDataPoints.Count && eventType != RouteChangeType.RouteReset; i++)
      {
        if (endPosition.mDataPoint.Latitude == this.mReferenceDataPoints[i].Latitude &&
            endPosition.mDataPoint.Longitude == this.mReferenceDataPoints[i].Longitude &&
            endPosition.mDataPoint.Time == this.mReferenceDataPoints[i].Time)
        {
          end = i;
          break;
        }
      }

      List<GMap.NET.PointLatLng> points = new List<GMap.NET.PointLatLng>();
      List<ProgressDataPoint> ridePoints = new List<ProgressDataPoint>();
      // Distances are rebased so the trimmed ride starts at 0. The end point is kept.
      float offset = this.mReferenceDataPoints[start].Distance;
      for (i = start; i <= end; i++)
      {
        points.Add(
          new GMap.NET.PointLatLng(
            PositionHelper.FromSemiCircleToDegrees(this.mReferenceDataPoints[i].Latitude),
            PositionHelper.FromSemiCircleToDegrees(this.mReferenceDataPoints[i].Longitude)));
        ridePoints.Add(new ProgressDataPoint(this.mReferenceDataPoints[i].Time, this.mReferenceDataPoints[i].Latitude, this.mReferenceDataPoints[i].Longitude,
          this.mReferenceDataPoints[i].Altitude, this.mReferenceDataPoints[i].Speed, this.mReferenceDataPoints[i].Cadence,
          this.mReferenceDataPoints[i].HeartRate, this.mReferenceDataPoints[i].Power, this.mReferenceDataPoints[i].Distance - offset));
      }

      // The same three steps as the constructor run here, in the same order, for the trimmed ride.
      this.mRideDataPoints = new ProgressDataPoints(ridePoints.ToArray());
      this.GenerateGradeSegments();
      this.ApplySpline();
      this.CalculateRideStatistics();
      return points;
    }

    internal float TotalDistance
    {
      get { return this.mTotalDistance; }
      set { this.mTotalDistance = value; }
    }

    /// <summary>
    /// Filled by CalculateRideStatistics: distance and climb share the points' distance units, and
    /// grades are in percent.
    /// </summary>
    internal class RideStatistics
    {
      internal float mDistance = 0.0f;
      internal float mTotalClimb = 0.0f;
      internal DateTime mStartTime = new DateTime();
      internal DateTime mEndTime = new DateTime();
      internal TimeSpan mRideTime = new TimeSpan();
      internal float mCadenceAvg = 0.0f;
      internal float mCadenceMax = 0.0f;
      internal float mHeartRateAvg = 0.0f;
      internal float mHeartRateMax = 0.0f;
      internal float mPowerAvg = 0.0f;
      internal float mPowerMax = 0.0f;
      internal float mGradeMin = 0.0f;
      internal float mGradeMax = 0.0f;
    }

    private RideStatistics mRideStatistics;
    /// <summary>
    /// Length of each raw grade segment taken from the points.
    /// </summary>
    private const float mSpan = 300.0f;   // In meters
    /// <summary>
    /// Pieces per span in ApplySpline, 20 m each.
    /// </summary>
    private const int mSegmentsPerSpan = 15;
    /// <summary>
    /// Window size and polynomial degree for the smoothing fit.
    /// </summary>
    private const int mPolynomialXValues = 45;
    private const int mPolynomialDegree = 3;

    /// <summary>
    /// GetSplineAt takes only x, so it evaluates the curve from the last SetSplineData call, and
    /// ApplySpline calls them in that order.
    /// </summary>
    [DllImport("Ixtezo.Sycle.Kiki.dll", CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    static extern void SetSplineData(double[] x, double[] y, int length, bool cubic);

    [DllImport("Ixtezo.Sycle.Kiki.dll", CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    static extern double GetSplineAt(double x);

    /// <summary>
    /// The reference points stay the whole file and are what ChangeRoute matches against and copies
    /// from. The ride points are the stretch currently in use.
    /// </summary>
    internal ProgressDataPoints mReferenceDataPoints = new ProgressDataPoints(null);
    internal ProgressDataPoints mRideDataPoints = new ProgressDataPoints(null);
    internal GradeSegmentList mGradeSegments = new GradeSegmentList();
    private float mTotalDistance;
  }
}
