// Stand-in for the Strava service's reading of uploaded files: the track points of a GPX file
// (with the usual TrackPointExtension hr/cad and power extensions) or of a FIT file's record
// messages (its own small reader of the public FIT protocol).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Strava.NET.Service
{
	internal class TrackPoint
	{
		internal DateTime Time;     // UTC
		internal double? Lat, Lon;  // degrees
		internal double? Altitude, Distance, Speed;  // m, m, m/s
		internal int? HeartRate, Cadence, Power;
	}

	internal class Track
	{
		internal string Name;
		internal List<TrackPoint> Points = new List<TrackPoint>();
	}

	internal static class TrackFile
	{
		static readonly DateTime FitEpoch = new DateTime(1989, 12, 31, 0, 0, 0, DateTimeKind.Utc);

		/// <summary>The file as its data type says; it fails for other types, unreadable files and files without points.</summary>
		internal static Track Read(string path, string dataType)
		{
			Track track;
			// Only gpx and fit are read in this stub. The Strava upload service also takes tcx and
			// the gzipped fit.gz, tcx.gz and gpx.gz. Those types fail the upload here with this
			// exception.
			switch ((dataType ?? "").ToLowerInvariant())
			{
				case "gpx": track = ReadGpx(path); break;
				case "fit": track = ReadFit(path); break;
				default: throw new InvalidDataException("The data type " + dataType + " is not supported.");
			}
			if (track.Points.Count == 0)
			{
				throw new InvalidDataException("The file holds no track points.");
			}
			return track;
		}

		static Track ReadGpx(string path)
		{
			XElement gpx = XDocument.Load(path).Root;
			if (gpx.Name.LocalName != "gpx")
			{
				throw new InvalidDataException("Not a GPX file.");
			}
			Track track = new Track();
			track.Name = gpx.Elements().Where(e => e.Name.LocalName == "metadata" || e.Name.LocalName == "trk").Elements()
				.Where(e => e.Name.LocalName == "name").Select(e => e.Value).FirstOrDefault();
			foreach (XElement point in gpx.Descendants().Where(e => e.Name.LocalName == "trkpt"))
			{
				XElement time = point.Elements().FirstOrDefault(e => e.Name.LocalName == "time");
				if (time != null)
				{
					track.Points.Add(new TrackPoint
					{
						Time = DateTime.Parse(time.Value.Trim(), CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal),
						Lat = Number((string)point.Attribute("lat")), Lon = Number((string)point.Attribute("lon")),
						Altitude = Value(point, "ele"),
						HeartRate = (int?)Value(point, "hr"), Cadence = (int?)Value(point, "cad"),
						Power = (int?)Value(point, "power")
					});
				}
			}
			return track;
		}

		static double? Value(XElement point, string name)
		{
			return Number(point.Descendants().Where(d => d.Name.LocalName == name).Select(d => d.Value.Trim()).FirstOrDefault());
		}

		static double? Number(string text)
		{
			return text == null ? (double?)null : double.Parse(text, CultureInfo.InvariantCulture);
		}

		/// <summary>Record messages (global number 20) with the time of the last timestamp field or compressed time header.</summary>
		static Track ReadFit(string path)
		{
			byte[] b = File.ReadAllBytes(path);
			if (b.Length < 12 || b[8] != '.' || b[9] != 'F' || b[10] != 'I' || b[11] != 'T')
			{
				throw new InvalidDataException("Not a FIT file.");
			}
			Track track = new Track();
			FitDefinition[] definitions = new FitDefinition[16];
			uint time = 0;
			int p = b[0], end = (int)Math.Min(b.Length, b[0] + (long)BitConverter.ToUInt32(b, 4));
			while (p < end)
			{
				byte header = b[p++];
				FitDefinition definition;
				if ((header & 0x80) != 0)
				{
					definition = definitions[(header >> 5) & 3];
					time += (uint)((header & 0x1F) - (int)(time & 0x1F)) & 0x1F;
				}
				else if ((header & 0x40) != 0)
				{
					definition = new FitDefinition { BigEndian = b[p + 1] == 1 };
					definition.Message = (int)Read(b, p + 2, 2, definition.BigEndian);
					int fields = b[p + 4];
					for (p += 5; fields > 0; fields--, p += 3)
					{
						definition.Fields.Add(new[] { b[p], b[p + 1] });
					}
					if ((header & 0x20) != 0)
					{
						for (int developerFields = b[p++]; developerFields > 0; developerFields--, p += 3)
						{
							definition.DeveloperSize += b[p + 1];
						}
					}
					definitions[header & 0x0F] = definition;
					continue;
				}
				else
				{
					definition = definitions[header & 0x0F];
				}
				if (definition == null)
				{
					throw new InvalidDataException("FIT data message without a definition.");
				}
				TrackPoint point = new TrackPoint();
				foreach (byte[] field in definition.Fields)
				{
					ulong value = Read(b, p, field[1], definition.BigEndian);
					p += field[1];
					if (field[0] == 253)
					{
						time = (uint)value;
					}
					else if (definition.Message == 20 && value != (field[1] >= 8 ? ulong.MaxValue : (1UL << (8 * field[1])) - 1))
					{
						SetRecordField(point, field[0], value);
					}
				}
				p += definition.DeveloperSize;
				if (definition.Message == 20)
				{
					point.Time = FitEpoch.AddSeconds(time);
					track.Points.Add(point);
				}
			}
			return track;
		}

		/// <summary>The record fields of the FIT profile, in their units and scales (invalid values already left out).</summary>
		static void SetRecordField(TrackPoint point, byte field, ulong value)
		{
			switch (field)
			{
				case 0: if (value != 0x7FFFFFFF) point.Lat = (int)value * 180.0 / 2147483648.0; break;
				case 1: if (value != 0x7FFFFFFF) point.Lon = (int)value * 180.0 / 2147483648.0; break;
				case 2: case 78: point.Altitude = value / 5.0 - 500; break;
				case 3: point.HeartRate = (int)value; break;
				case 4: point.Cadence = (int)value; break;
				case 5: point.Distance = value / 100.0; break;
				case 6: case 73: point.Speed = value / 1000.0; break;
				case 7: point.Power = (int)value; break;
			}
		}

		/// <summary>An unsigned value of up to 8 bytes; longer fields (strings, arrays) read as 0.</summary>
		static ulong Read(byte[] b, int offset, int size, bool bigEndian)
		{
			ulong value = 0;
			for (int i = 0; i < size && size <= 8; i++)
			{
				value |= (ulong)b[offset + i] << (8 * (bigEndian ? size - 1 - i : i));
			}
			return value;
		}

		class FitDefinition
		{
			internal int Message;
			internal bool BigEndian;
			internal List<byte[]> Fields = new List<byte[]>();
			internal int DeveloperSize;
		}
	}
}
