using System;

namespace Ixtezo.Components.SycleLib
{
	/// <summary>
	/// Positions in semicircles, the FIT unit (2^31 to 180 degrees), and in degrees.
	/// </summary>
	public static class PositionHelper
	{
		/// <summary>
		/// A position in semicircles.
		/// </summary>
		public class Position
		{
			public Position(int latitude, int longitude)
			{
				Latitude = latitude;
				Longitude = longitude;
			}

			public int Latitude { get; }
			public int Longitude { get; }
		}

		/// <summary>
		/// A position in degrees.
		/// </summary>
		public class PositionF
		{
			public PositionF(double latitude, double longitude)
			{
				Latitude = latitude;
				Longitude = longitude;
			}

			public double Latitude { get; }
			public double Longitude { get; }
		}

		private const double SemiCirclesPerDegree = 2147483648.0 / 180.0;
		private const double EarthRadius = 6371008.8; // mean radius in metres

		public static int FromDegreesToSemiCircle(double degrees)
		{
			return (int)Math.Round(degrees * SemiCirclesPerDegree);
		}

		public static double FromSemiCircleToDegrees(double semiCircles)
		{
			return semiCircles / SemiCirclesPerDegree;
		}

		public static PositionF FromSemiCircleToDegrees(int latitude, int longitude)
		{
			return new PositionF(FromSemiCircleToDegrees(latitude), FromSemiCircleToDegrees(longitude));
		}

		/// <summary>
		/// Great-circle distance (haversine) in metres.
		/// </summary>
		public static double DistanceInMeters(PositionF position1, PositionF position2)
		{
			double lat1 = position1.Latitude * Math.PI / 180;
			double lat2 = position2.Latitude * Math.PI / 180;
			double dLat = lat2 - lat1;
			double dLon = (position2.Longitude - position1.Longitude) * Math.PI / 180;
			double a = Math.Pow(Math.Sin(dLat / 2), 2) + Math.Cos(lat1) * Math.Cos(lat2) * Math.Pow(Math.Sin(dLon / 2), 2);
			return 2 * EarthRadius * Math.Asin(Math.Min(1, Math.Sqrt(a)));
		}

		public static double DistanceInMeters(int latitude1, int longitude1, int latitude2, int longitude2)
		{
			return DistanceInMeters(FromSemiCircleToDegrees(latitude1, longitude1), FromSemiCircleToDegrees(latitude2, longitude2));
		}

		/// <summary>
		/// The point distance metres from from, along the line towards to.
		/// </summary>
		public static Position Interpolate(Position from, Position to, float distance)
		{
			double length = DistanceInMeters(from.Latitude, from.Longitude, to.Latitude, to.Longitude);
			if (length == 0)
				return from;
			double f = distance / length;
			return new Position((int)Math.Round(from.Latitude + f * ((double)to.Latitude - from.Latitude)),
								(int)Math.Round(from.Longitude + f * ((double)to.Longitude - from.Longitude)));
		}
	}
}
