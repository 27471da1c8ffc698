using System;

namespace Ixtezo.Components.SycleLib
{
	/// <summary>
	/// One record of a ride: position in semicircles, altitude in metres, speed in m/s, power in
	/// watts and the distance ridden so far in metres.
	/// </summary>
	public class ProgressDataPoint
	{
		public ProgressDataPoint(DateTime time, int latitude, int longitude, float altitude, float speed, byte cadence, byte heartRate, ushort power, float distance)
		{
			Time = time;
			Latitude = latitude;
			Longitude = longitude;
			Altitude = altitude;
			Speed = speed;
			Cadence = cadence;
			HeartRate = heartRate;
			Power = power;
			Distance = distance;
		}

		public DateTime Time { get; }
		public int Latitude { get; }
		public int Longitude { get; }
		public float Altitude { get; set; }
		public float Speed { get; }
		public byte Cadence { get; }
		public byte HeartRate { get; }
		public ushort Power { get; }
		public float Distance { get; }

		/// <summary>
		/// Grade in percent towards this point, set by the route.
		/// </summary>
		public float Grade { get; set; }
	}
}
