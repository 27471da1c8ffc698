// Stand-in for the Strava.NET client library (namespace Strava.NET.Model): an upload's state and
// an activity's streams, read from the service's JSON.
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Strava.NET.Model
{
	public class Upload
	{
		public long? Id { get; set; }
		public string Status { get; set; }
	}

	/// <summary>Streams keyed by type; a stream the activity has not is null.</summary>
	public class StreamSet
	{
		public TimeStream Time { get; set; }
		public DistanceStream Distance { get; set; }
		public LatLngStream Latlng { get; set; }
		public AltitudeStream Altitude { get; set; }
		[JsonProperty("velocity_smooth")]
		public SmoothVelocityStream VelocitySmooth { get; set; }
		public HeartrateStream Heartrate { get; set; }
		public CadenceStream Cadence { get; set; }
		public PowerStream Watts { get; set; }
	}

	/// <summary>Seconds from the start.</summary>
	public class TimeStream { public List<int?> Data { get; set; } }
	/// <summary>Metres from the start.</summary>
	public class DistanceStream { public List<float?> Data { get; set; } }
	public class LatLngStream { public List<LatLng> Data { get; set; } }
	/// <summary>Metres.</summary>
	public class AltitudeStream { public List<float?> Data { get; set; } }
	/// <summary>Metres per second.</summary>
	public class SmoothVelocityStream { public List<float?> Data { get; set; } }
	public class HeartrateStream { public List<int?> Data { get; set; } }
	public class CadenceStream { public List<int?> Data { get; set; } }
	public class PowerStream { public List<int?> Data { get; set; } }

	/// <summary>Latitude and longitude in degrees.</summary>
	public class LatLng : List<float?> { }
}
