// Stand-in for the Strava service that the Strava.NET client library reaches: one athlete's
// account kept in a local folder. uploads/ holds each uploaded file and its upload record,
// activities/ each activity's summary and streams/ its streams, all as the service's JSON.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Strava.NET.Client;

namespace Strava.NET.Service
{
	internal class Account
	{
		const string Processing = "Your activity is still being processed.";
		const string Ready = "Your activity is ready.";
		const string Failed = "There was an error processing your activity.";
		static readonly string[] Types = { "Ride", "VirtualRide", "EBikeRide", "Workout", "Run", "VirtualRun", "Walk", "Hike" };

		readonly string mUploads;
		readonly string mActivities;
		readonly string mStreams;

		internal Account(string folder)
		{
			mUploads = Directory.CreateDirectory(Path.Combine(folder, "uploads")).FullName;
			mActivities = Directory.CreateDirectory(Path.Combine(folder, "activities")).FullName;
			mStreams = Directory.CreateDirectory(Path.Combine(folder, "streams")).FullName;
		}

		internal JObject AddUpload(Stream file, string name, string trainer, string dataType, string activityType)
		{
			long id = NextId(mUploads);
			using (FileStream kept = File.Create(Path.Combine(mUploads, id + ".upload")))
			{
				file.CopyTo(kept);
			}
			JObject upload = new JObject
			{
				["id"] = id, ["error"] = null, ["status"] = Processing, ["activity_id"] = null,
				["name"] = name, ["trainer"] = trainer, ["data_type"] = dataType, ["activity_type"] = activityType
			};
			File.WriteAllText(Path.Combine(mUploads, id + ".json"), upload.ToString());
			return upload;
		}

		/// <summary>An upload still processing is processed now: its file becomes an activity, or the upload fails.</summary>
		internal JObject GetUpload(long id)
		{
			string path = Path.Combine(mUploads, id + ".json");
			if (!File.Exists(path))
			{
				throw new ApiException("Error calling GetUploadById: Record Not Found");
			}
			JObject upload = Load(path);
			if ((string)upload["status"] == Processing)
			{
				try
				{
					upload["activity_id"] = AddActivity(upload, TrackFile.Read(Path.Combine(mUploads, id + ".upload"), (string)upload["data_type"]));
					upload["status"] = Ready;
				}
				catch (Exception ex)
				{
					upload["error"] = ex.Message;
					upload["status"] = Failed;
				}
				File.WriteAllText(path, upload.ToString());
			}
			return upload;
		}

		long AddActivity(JObject upload, Track track)
		{
			List<TrackPoint> points = track.Points;
			DateTime start = points[0].Time;
			JArray time = new JArray(), distance = new JArray(), velocity = new JArray();
			double metres = 0, speed = 0;
			for (int i = 0; i < points.Count; i++)
			{
				TrackPoint p = points[i], last = points[Math.Max(i - 1, 0)];
				double seconds = (p.Time - last.Time).TotalSeconds;
				double step = p.Lat.HasValue && last.Lat.HasValue ? Haversine(last, p) : 0;
				double previous = metres;
				metres = p.Distance ?? metres + step;
				speed = p.Speed ?? (seconds > 0 ? (metres - previous) / seconds : speed);
				time.Add((int)(p.Time - start).TotalSeconds);
				distance.Add(Math.Round(metres, 2));
				velocity.Add(Math.Round(speed, 3));
			}
			JObject streams = new JObject { ["time"] = Stream(time) };
			// A ride without positions, distance or speed (indoors without a speed sensor) has neither stream.
			if (points.Any(p => p.Lat.HasValue || p.Distance.HasValue || p.Speed.HasValue))
			{
				streams["distance"] = Stream(distance);
				streams["velocity_smooth"] = Stream(velocity);
			}
			if (points.Any(p => p.Lat.HasValue))
			{
				streams["latlng"] = Stream(new JArray(Fill(points, p => p.Lat, true).Zip(Fill(points, p => p.Lon, true), (lat, lon) => new JArray(lat, lon))));
			}
			AddStream(streams, "altitude", Fill(points, p => p.Altitude, true));
			AddStream(streams, "heartrate", Fill(points, p => p.HeartRate, false));
			AddStream(streams, "cadence", Fill(points, p => p.Cadence, false));
			AddStream(streams, "watts", Fill(points, p => p.Power, false));

			long id = NextId(mActivities);
			string name = (string)upload["name"];
			string type = Types.FirstOrDefault(t => t.Equals((string)upload["activity_type"], StringComparison.OrdinalIgnoreCase)) ?? "Ride";
			// An activity without any position was ridden indoors.
			bool trainer = (string)upload["trainer"] == "1" || (string)upload["trainer"] == "true" || !streams.ContainsKey("latlng");
			// As the service's, the first field is none that the program reads (Activity takes a field by the text it starts with).
			JObject activity = new JObject
			{
				["start_date"] = start.ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture),
				["name"] = string.IsNullOrEmpty(name) ? track.Name ?? type : name, ["type"] = type, ["id"] = id,
				["start_date_local"] = start.ToLocalTime().ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture),
				["trainer"] = trainer
			};
			File.WriteAllText(Path.Combine(mStreams, id + ".json"), streams.ToString(Formatting.None));
			File.WriteAllText(Path.Combine(mActivities, id + ".json"), activity.ToString());
			return id;
		}

		/// <summary>
		/// Activities that started after and before the given epoch seconds, a page of them: with
		/// only after given the oldest come first, else the newest.
		/// </summary>
		internal string ListActivities(int? before, int? after, int page, int perPage)
		{
			var activities = Directory.GetFiles(mActivities, "*.json").Select(Load)
				.Select(a => new { Activity = a, Start = DateTimeOffset.Parse((string)a["start_date"], CultureInfo.InvariantCulture).ToUnixTimeSeconds() })
				.Where(a => (after == null || a.Start > after) && (before == null || a.Start < before));
			activities = after != null && before == null ? activities.OrderBy(a => a.Start) : activities.OrderByDescending(a => a.Start);
			return new JArray(activities.Skip((page - 1) * perPage).Take(perPage).Select(a => a.Activity)).ToString(Formatting.None);
		}

		/// <summary>The activity's streams of the given types.</summary>
		internal JObject GetStreams(long id, List<string> keys)
		{
			string path = Path.Combine(mStreams, id + ".json");
			if (!File.Exists(path))
			{
				throw new ApiException("Error calling GetActivityStreams: Record Not Found");
			}
			return new JObject(Load(path).Properties().Where(s => keys.Contains(s.Name)));
		}

		static JObject Load(string path)
		{
			// Dates stay the text the service wrote.
			return JsonConvert.DeserializeObject<JObject>(File.ReadAllText(path), new JsonSerializerSettings { DateParseHandling = DateParseHandling.None });
		}

		static long NextId(string folder)
		{
			return Directory.GetFiles(folder, "*.json").Select(f => long.Parse(Path.GetFileNameWithoutExtension(f))).DefaultIfEmpty(0).Max() + 1;
		}

		static JObject Stream(JArray data)
		{
			return new JObject { ["data"] = data };
		}

		static void AddStream(JObject streams, string type, JArray data)
		{
			if (data != null)
			{
				streams[type] = Stream(data);
			}
		}

		/// <summary>
		/// A value for every point, or null when no point has one. A point without a value holds the
		/// last one (the first one before it), or is 0.
		/// </summary>
		static JArray Fill<T>(List<TrackPoint> points, Func<TrackPoint, T?> value, bool hold) where T : struct
		{
			T? first = points.Select(value).FirstOrDefault(v => v.HasValue);
			if (first == null)
			{
				return null;
			}
			JArray data = new JArray();
			T last = first.Value;
			foreach (TrackPoint p in points)
			{
				T? v = value(p);
				if (v.HasValue || !hold)
				{
					last = v ?? default(T);
				}
				data.Add(last);
			}
			return data;
		}

		static double Haversine(TrackPoint a, TrackPoint b)
		{
			double rad = Math.PI / 180;
			double dLat = (b.Lat.Value - a.Lat.Value) * rad, dLon = (b.Lon.Value - a.Lon.Value) * rad;
			double h = Math.Pow(Math.Sin(dLat / 2), 2) + Math.Cos(a.Lat.Value * rad) * Math.Cos(b.Lat.Value * rad) * Math.Pow(Math.Sin(dLon / 2), 2);
			return 2 * 6371000 * Math.Asin(Math.Sqrt(h));
		}
	}
}
