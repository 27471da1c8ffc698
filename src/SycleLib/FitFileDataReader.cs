using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Ixtezo.Components.SycleLib
{
	/// <summary>
	/// Reads the records (message 20) of a FIT file: normal and compressed-timestamp headers, both
	/// byte orders, developer fields; other messages and fields are skipped.
	/// </summary>
	public static class FitFileDataReader
	{
		private const byte Timestamp = 253, Latitude = 0, Longitude = 1, Altitude = 2, HeartRate = 3, Cadence = 4, Distance = 5, Speed = 6, Power = 7;

		private class Definition
		{
			internal bool mBigEndian;
			internal int mGlobal;
			internal byte[] mFields;    // number, size, base type
			internal int mDeveloperSize;
		}

		/// <summary>
		/// Every record as stored, absent values as 0.
		/// </summary>
		public static ProgressDataPoints ProcessFileRaw(string fileName)
		{
			return new ProgressDataPoints(ReadRecords(fileName).Select(r => ToPoint(r, Value(r, Distance) / 100f)).ToArray());
		}

		/// <summary>
		/// The records with a position in time order. A record without distance gets the previous
		/// one's plus the distance between their positions.
		/// </summary>
		public static ProgressDataPoints ProcessFile(string fileName)
		{
			ProgressDataPoints points = new ProgressDataPoints(null);
			foreach (var r in ReadRecords(fileName).Where(r => r.ContainsKey(Latitude) && r.ContainsKey(Longitude)).OrderBy(r => r[Timestamp]))
			{
				ProgressDataPoint last = points.LastOrDefault();
				float distance = r.ContainsKey(Distance) ? r[Distance] / 100f : last == null ? 0 :
					last.Distance + (float)PositionHelper.DistanceInMeters(last.Latitude, last.Longitude, (int)r[Latitude], (int)r[Longitude]);
				points.Add(ToPoint(r, distance));
			}
			return points;
		}

		private static ProgressDataPoint ToPoint(Dictionary<byte, long> r, float distance)
		{
			return new ProgressDataPoint(FitFileData.FitEpoch.AddSeconds(r[Timestamp]).ToLocalTime(),
				(int)Value(r, Latitude), (int)Value(r, Longitude),
				r.ContainsKey(Altitude) ? r[Altitude] / 5f - 500 : 0, Value(r, Speed) / 1000f,
				(byte)Value(r, Cadence), (byte)Value(r, HeartRate), (ushort)Value(r, Power), distance);
		}

		private static long Value(Dictionary<byte, long> r, byte field)
		{
			long value;
			return r.TryGetValue(field, out value) ? value : 0;
		}

		/// <summary>
		/// The valid fields of each record by field number, always with a timestamp; enhanced speed
		/// and altitude are taken as speed and altitude.
		/// </summary>
		private static List<Dictionary<byte, long>> ReadRecords(string fileName)
		{
			byte[] b = File.ReadAllBytes(fileName);
			if (b.Length < 12 || b[8] != '.' || b[9] != 'F' || b[10] != 'I' || b[11] != 'T')
				throw new InvalidDataException(fileName + " is not a FIT file.");

			List<Dictionary<byte, long>> records = new List<Dictionary<byte, long>>();
			Definition[] definitions = new Definition[16];
			long timestamp = 0;
			int pos = b[0];
			long end = pos + Read(b, 4, 4, false);
			while (pos < end)
			{
				byte header = b[pos++];
				int local = header & 0x0F;
				if ((header & 0x80) != 0)
				{
					// Compressed timestamp: five bits of seconds on top of the last timestamp.
					local = (header >> 5) & 0x03;
					int offset = header & 0x1F;
					timestamp = (timestamp & ~0x1FL) + offset + (offset < (timestamp & 0x1F) ? 0x20 : 0);
				}
				else if ((header & 0x40) != 0)
				{
					Definition d = new Definition { mBigEndian = b[pos + 1] == 1 };
					d.mGlobal = (int)Read(b, pos + 2, 2, d.mBigEndian);
					d.mFields = new byte[b[pos + 4] * 3];
					Array.Copy(b, pos + 5, d.mFields, 0, d.mFields.Length);
					pos += 5 + d.mFields.Length;
					if ((header & 0x20) != 0)
					{
						int count = b[pos++];
						for (int i = 0; i < count; i++)
							d.mDeveloperSize += b[pos + i * 3 + 1];
						pos += count * 3;
					}
					definitions[local] = d;
					continue;
				}

				Definition def = definitions[local];
				Dictionary<byte, long> fields = new Dictionary<byte, long>();
				for (int i = 0; i < def.mFields.Length; i += 3)
				{
					byte number = def.mFields[i], size = def.mFields[i + 1], type = def.mFields[i + 2];
					if (size == 1 || size == 2 || size == 4)
					{
						long value = Read(b, pos, size, def.mBigEndian);
						bool signed = type == 0x01 || type == 0x83 || type == 0x85;
						bool zero = type == 0x0A || type == 0x8B || type == 0x8C;
						long invalid = zero ? 0 : signed ? (1L << (size * 8 - 1)) - 1 : (1L << (size * 8)) - 1;
						if (value != invalid)
							fields[number == 73 ? Speed : number == 78 ? Altitude : number] = value;
					}
					pos += size;
				}
				pos += def.mDeveloperSize;

				if (fields.ContainsKey(Timestamp) && (header & 0x80) == 0)
					timestamp = fields[Timestamp];
				fields[Timestamp] = timestamp;
				if (def.mGlobal == 20)
					records.Add(fields);
			}
			return records;
		}

		private static long Read(byte[] b, int pos, int size, bool bigEndian)
		{
			long value = 0;
			for (int i = 0; i < size; i++)
				value |= (long)b[pos + (bigEndian ? size - 1 - i : i)] << (8 * i);
			return value;
		}
	}
}
