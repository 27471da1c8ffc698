using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Ixtezo.Components.SycleLib
{
	/// <summary>
	/// Collects the records of a ride and writes them as a FIT activity file: file_id, the records,
	/// one lap, one session and the activity. Saving can be repeated as records are added.
	/// </summary>
	public class FitFileData
	{
		// FIT base types
		internal const byte Enum = 0x00, UInt8 = 0x02, UInt16 = 0x84, SInt32 = 0x85, UInt32 = 0x86;

		internal static readonly DateTime FitEpoch = new DateTime(1989, 12, 31, 0, 0, 0, DateTimeKind.Utc);

		private class Record
		{
			internal DateTime mTime;
			internal PositionHelper.Position mPosition;
			internal float mDistance;
			internal float mSpeed;
			internal byte mCadence;
			internal byte mHeartRate;
			internal ushort mPower;
			internal float? mAltitude;
		}

		private readonly List<Record> mRecords = new List<Record>();

		/// <summary>
		/// Position and altitude may be null: the record then holds the FIT invalid value.
		/// </summary>
		public void AddRecord(DateTime timeStamp, PositionHelper.Position position, float distance, float speed, byte cadence, byte heartRate, ushort power, float? altitude)
		{
			mRecords.Add(new Record
			{
				mTime = timeStamp, mPosition = position, mDistance = distance, mSpeed = speed,
				mCadence = cadence, mHeartRate = heartRate, mPower = power, mAltitude = altitude
			});
		}

		public void SaveActivity(string fileName, DateTime startTime, DateTime endTime)
		{
			MemoryStream data = new MemoryStream();
			long start = FitTime(startTime);
			long end = FitTime(endTime);
			long elapsed = (end - start) * 1000;
			long distance = Scale(mRecords.Count == 0 ? 0 : mRecords.Max(r => r.mDistance), 100, 0, 0xFFFFFFFF);

			// file_id: type activity, manufacturer development
			Message(data, 0, 0, new byte[] { 0, 1, 2, 4 }, new byte[] { Enum, UInt16, UInt16, UInt32 }, 4, 255, 0, start);

			byte[] recordFields = { 253, 0, 1, 2, 3, 4, 5, 6, 7 };
			byte[] recordTypes = { UInt32, SInt32, SInt32, UInt16, UInt8, UInt8, UInt32, UInt16, UInt16 };
			Define(data, 1, 20, recordFields, recordTypes);
			foreach (Record r in mRecords)
			{
				data.WriteByte(1);
				Values(data, recordTypes, FitTime(r.mTime),
					r.mPosition == null ? int.MaxValue : r.mPosition.Latitude,
					r.mPosition == null ? int.MaxValue : r.mPosition.Longitude,
					r.mAltitude == null ? 0xFFFF : Scale(r.mAltitude.Value, 5, 500, 0xFFFF),
					r.mHeartRate, r.mCadence, Scale(r.mDistance, 100, 0, 0xFFFFFFFF), Scale(r.mSpeed, 1000, 0, 0xFFFF), r.mPower);
			}

			// lap: event lap, stop; start_time, total_elapsed_time, total_timer_time, total_distance
			Message(data, 2, 19, new byte[] { 253, 0, 1, 2, 7, 8, 9 }, new byte[] { UInt32, Enum, Enum, UInt32, UInt32, UInt32, UInt32 },
				end, 9, 1, start, elapsed, elapsed, distance);
			// session: event session, stop; sport cycling; first_lap_index, num_laps
			Message(data, 3, 18, new byte[] { 253, 0, 1, 2, 5, 7, 8, 9, 25, 26 },
				new byte[] { UInt32, Enum, Enum, UInt32, Enum, UInt32, UInt32, UInt32, UInt16, UInt16 },
				end, 8, 1, start, 2, elapsed, elapsed, distance, 0, 1);
			// activity: total_timer_time, num_sessions, type manual, event activity, stop, local_timestamp
			Message(data, 4, 34, new byte[] { 253, 0, 1, 2, 3, 4, 5 }, new byte[] { UInt32, UInt32, UInt16, Enum, Enum, Enum, UInt32 },
				end, elapsed, 1, 0, 26, 1, end + (long)TimeZoneInfo.Local.GetUtcOffset(endTime).TotalSeconds);

			MemoryStream file = new MemoryStream();
			file.WriteByte(14);
			file.WriteByte(0x10);                                   // protocol 1.0
			Values(file, new byte[] { UInt16, UInt32 }, 2100, data.Length); // profile 21.00, data size
			file.Write(new byte[] { (byte)'.', (byte)'F', (byte)'I', (byte)'T' }, 0, 4);
			Values(file, new byte[] { UInt16 }, Crc(file.ToArray()));
			data.WriteTo(file);
			Values(file, new byte[] { UInt16 }, Crc(file.ToArray()));
			File.WriteAllBytes(fileName, file.ToArray());
		}

		/// <summary>
		/// Seconds since the FIT epoch, 1989-12-31 00:00 UTC. A time of unspecified kind is local.
		/// </summary>
		internal static long FitTime(DateTime time)
		{
			return (long)(time.ToUniversalTime() - FitEpoch).TotalSeconds;
		}

		/// <summary>
		/// The FIT CRC-16 (polynomial 0xA001, reflected, start 0).
		/// </summary>
		internal static ushort Crc(byte[] bytes)
		{
			int crc = 0;
			foreach (byte b in bytes)
			{
				crc ^= b;
				for (int i = 0; i < 8; i++)
					crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xA001 : crc >> 1;
			}
			return (ushort)crc;
		}

		/// <summary>
		/// value as stored with scale and offset, or invalid where it can't be held.
		/// </summary>
		private static long Scale(double value, double scale, double offset, long invalid)
		{
			double v = Math.Round((value + offset) * scale);
			return v >= 0 && v < invalid ? (long)v : invalid;
		}

		private static void Define(Stream s, byte local, ushort global, byte[] fields, byte[] types)
		{
			s.WriteByte((byte)(0x40 | local));
			s.WriteByte(0);     // reserved
			s.WriteByte(0);     // little endian
			Values(s, new byte[] { UInt16, UInt8 }, global, fields.Length);
			for (int i = 0; i < fields.Length; i++)
			{
				s.WriteByte(fields[i]);
				s.WriteByte((byte)Size(types[i]));
				s.WriteByte(types[i]);
			}
		}

		private static void Message(Stream s, byte local, ushort global, byte[] fields, byte[] types, params long[] values)
		{
			Define(s, local, global, fields, types);
			s.WriteByte(local);
			Values(s, types, values);
		}

		private static void Values(Stream s, byte[] types, params long[] values)
		{
			for (int i = 0; i < types.Length; i++)
				for (int b = 0; b < Size(types[i]); b++)
					s.WriteByte((byte)(values[i] >> (8 * b)));
		}

		private static int Size(byte type)
		{
			return type == UInt16 ? 2 : type >= SInt32 ? 4 : 1;
		}
	}
}
