/*
 * Tests for the FIT file code and the converter dialogs built on it. Each test writes an input
 * into its own temporary folder: GPX or KML text, a FIT file from FitFileData, or a hand-built
 * device byte stream. It then drives a dialog through Run, or calls the reader directly, and
 * checks what FitFileDataReader or an XML parse gives back. Across these tests, ProcessFile leaves
 * out the records without a position, which ProcessFileRaw still returns. The dialogs are clicked
 * under a German culture, so any number text written or parsed with the current culture would show
 * up as a decimal comma.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Ixtezo.Components.SycleLib;
using Xunit;

namespace Ixtezo.Sycle.Tests
{
	/// <summary>
	/// xUnit makes a new instance for each test, so each test gets its own folder, created in the
	/// constructor and deleted with all its contents in Dispose.
	/// </summary>
	public class FitFileTests : IDisposable
	{
		readonly string mDir = Path.Combine(Path.GetTempPath(), "SycleFit" + Guid.NewGuid().ToString("N"));
		/// <summary>
		/// Start time of every ride here, in UTC so it matches the Z times in the GPX text and
		/// compares with read-back times after ToUniversalTime.
		/// </summary>
		static readonly DateTime T0 = new DateTime(2021, 5, 1, 10, 0, 0, DateTimeKind.Utc);

		public FitFileTests()
		{
			Settings.Reset();
			Directory.CreateDirectory(mDir);
		}

		public void Dispose()
		{
			Directory.Delete(mDir, true);
		}

		string F(string name) => Path.Combine(mDir, name);

		/// <summary>
		/// Degrees to the semicircle integers that FIT positions hold; Deg goes back, so tests
		/// compare positions in degrees to a few decimals rather than as exact integers.
		/// </summary>
		static int Semi(double degrees) => PositionHelper.FromDegreesToSemiCircle(degrees);

		static double Deg(int semiCircles) => PositionHelper.FromSemiCircleToDegrees(semiCircles);

		/// <summary>
		/// As SycleTestInterface does: show the dialog, fill the boxes, click OK, here in a culture
		/// with decimal commas.
		/// </summary>
		static void Run(Form dialog, Button ok, TextBox[] boxes, params string[] files)
		{
			// The dialog is shown before its text boxes are filled; files are given in the same
			// order as boxes.
			dialog.Show();
			for (int i = 0; i < boxes.Length; i++)
				boxes[i].Text = files[i];
			CultureInfo culture = Thread.CurrentThread.CurrentCulture;
			// Only the click runs under de-DE; the finally restores the old culture even when the
			// click throws, so later tests are not left with decimal commas.
			Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
			try { ok.PerformClick(); } finally { Thread.CurrentThread.CurrentCulture = culture; }
			dialog.Hide();
		}

		/// <summary>
		/// A ride 52.0000 → 52.0009 → 52.0018 N at 5 E, 100 m and 10 s apart.
		/// </summary>
		string WriteFit(string name, DateTime start, bool withPositions = true, float distanceStep = 100)
		{
			// Three records for i = 0..2: time +10 s each, latitude 52 + 0.0009·i, distance
			// distanceStep·i, speed 10, cadence 80+i, heart rate 120+i, power 200+i, altitude
			// 10+2i; without positions the altitude is null too. For i = 2 that gives 52.0018, 200
			// m, 82, 122, 202 and 14 m, the values FitToGpxAndKml reads back.
			var data = new FitFileData();
			for (int i = 0; i < 3; i++)
				data.AddRecord(start.AddSeconds(10 * i), withPositions ? new PositionHelper.Position(Semi(52 + 0.0009 * i), Semi(5)) : null,
					distanceStep * i, 10, (byte)(80 + i), (byte)(120 + i), (ushort)(200 + i), withPositions ? 10 + 2 * i : (float?)null);
			// The activity runs from start to the third record's time, 20 s later.
			data.SaveActivity(F(name), start, start.AddSeconds(20));
			return F(name);
		}

		[Fact]
		public void GpxWithExtensionsToFit()
		{
			// Placeholders in order: latitude, elevation, seconds, power, hr, cad. The third point
			// is written by hand with power only, no heart rate or cadence.
			string point = "<trkpt lat=\"{0}\" lon=\"5.0\"><ele>{1}</ele><time>2021-05-01T10:00:{2}Z</time><extensions><power>{3}</power>" +
				"<gpxtpx:TrackPointExtension><gpxtpx:hr>{4}</gpxtpx:hr><gpxtpx:cad>{5}</gpxtpx:cad></gpxtpx:TrackPointExtension></extensions></trkpt>";
			File.WriteAllText(F("in.gpx"), "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n<gpx creator=\"t\" version=\"1.1\" xmlns=\"http://www.topografix.com/GPX/1/1\" " +
				"xmlns:gpxtpx=\"http://www.garmin.com/xmlschemas/TrackPointExtension/v1\"><trk><name>t</name><trkseg>" +
				string.Format(point, "52.0", "10.4", "00", 200, 120, 85) + string.Format(point, "52.0009", "12.6", "10", 210, 125, 90) +
				"<trkpt lat=\"52.0018\" lon=\"5.0\"><ele>14</ele><time>2021-05-01T10:00:20Z</time><extensions><power>220</power></extensions></trkpt></trkseg></trk></gpx>");

			var dialog = new ConvertGpxToFit(true);
			Run(dialog, dialog.mOK, new[] { dialog.mFirstFile, dialog.mOutputFile }, F("in.gpx"), F("out.fit"));

			// The input has no distance or speed, yet point 1 comes back at 100.1 m: 0.0009° of
			// latitude is about 0.0009 × 111195 ≈ 100.1 m, and over 10 s that is about 10.01 m/s.
			// Elevation "12.6" reading back as 12.6 under de-DE shows the GPX numbers are not
			// parsed with the current culture.
			var points = FitFileDataReader.ProcessFile(F("out.fit"));
			Assert.Equal(3, points.Count);
			Assert.Equal(220, (int)points[2].Power);
			Assert.Equal(T0.AddSeconds(10), points[1].Time.ToUniversalTime());
			Assert.Equal(52.0009, Deg(points[1].Latitude), 5);
			Assert.Equal(5.0, Deg(points[1].Longitude), 5);
			Assert.Equal(12.6f, points[1].Altitude, 1);
			Assert.Equal(100.1f, points[1].Distance, 0);
			Assert.Equal(10.01f, points[1].Speed, 1);
			Assert.Equal(new object[] { 210, 125, 90 }, new object[] { (int)points[1].Power, (int)points[1].HeartRate, (int)points[1].Cadence });
		}

		[Fact]
		public void KmlToFit()
		{
			// KML coordinates are longitude,latitude,altitude triples, split by spaces and
			// newlines; the last triple has no altitude.
			File.WriteAllText(F("in.kml"), "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n<kml xmlns=\"http://earth.google.com/kml/2.1\"><Document><Placemark>" +
				"<LineString><coordinates>\n5.0,52.0,10 5.0,52.0009,12\n5.0,52.0018,14\n5.0,52.0019\n</coordinates></LineString></Placemark></Document></kml>");

			var dialog = new ConvertGpxToFit(false);
			Run(dialog, dialog.mOK, new[] { dialog.mFirstFile, dialog.mOutputFile }, F("in.kml"), F("out.fit"));

			// KML carries no times, yet points 0 and 2 come out 2 s apart, 1 s per point. Point 2
			// at +0.0018° is about 200.2 m from the start. Point 3 is 0.0001° further, about 11.1
			// m, so in 1 s its speed rounds to 11.
			var points = FitFileDataReader.ProcessFile(F("out.fit"));
			Assert.Equal(4, points.Count);
			Assert.Equal(52.0018, Deg(points[2].Latitude), 5);
			Assert.Equal(14f, points[2].Altitude, 1);
			Assert.Equal(200.2f, points[2].Distance, 0);
			Assert.Equal(2.0, (points[2].Time - points[0].Time).TotalSeconds);
			Assert.Equal(11f, points[3].Speed, 0);
		}

		[Fact]
		public void FitToGpxAndKml()
		{
			WriteFit("ride.fit", T0);
			var gpxDialog = new ConvertFitToGpx(true);
			// The FIT file's name without extension becomes the GPX track name and the KML
			// placemark name ("ride").
			Run(gpxDialog, gpxDialog.mOK, new[] { gpxDialog.mFirstFile, gpxDialog.mOutputFile }, F("ride.fit"), F("out.gpx"));
			var kmlDialog = new ConvertFitToGpx(false);
			Run(kmlDialog, kmlDialog.mOK, new[] { kmlDialog.mFirstFile, kmlDialog.mOutputFile }, F("ride.fit"), F("out.kml"));

			var gpx = new XmlDocument();
			gpx.Load(F("out.gpx"));
			var ns = new XmlNamespaceManager(gpx.NameTable);
			ns.AddNamespace("g", "http://www.topografix.com/GPX/1/1");
			ns.AddNamespace("x", "http://www.garmin.com/xmlschemas/TrackPointExtension/v1");
			Assert.Equal("ride", gpx.SelectSingleNode("//g:trk/g:name", ns).InnerText);
			// Third trkpt: latitude with seven decimals and a point, UTC time ending in Z, and the
			// i = 2 power, heart rate and cadence from WriteFit.
			var last = gpx.SelectNodes("//g:trkpt", ns)[2];
			Assert.Equal("52.0018000", last.Attributes["lat"].Value);
			Assert.Equal("2021-05-01T10:00:20Z", last.SelectSingleNode("g:time", ns).InnerText);
			Assert.Equal(14, double.Parse(last.SelectSingleNode("g:ele", ns).InnerText), 1);
			Assert.Equal("202", last.SelectSingleNode("g:extensions/g:power", ns).InnerText);
			Assert.Equal("122", last.SelectSingleNode("g:extensions/x:TrackPointExtension/x:hr", ns).InnerText);
			Assert.Equal("82", last.SelectSingleNode("g:extensions/x:TrackPointExtension/x:cad", ns).InnerText);

			var kml = new XmlDocument();
			kml.Load(F("out.kml"));
			ns.AddNamespace("k", "http://earth.google.com/kml/2.1");
			Assert.Equal("ride", kml.SelectSingleNode("//k:Placemark/k:name", ns).InnerText);
			// One point per line, longitude,latitude,altitude with five decimals and a
			// whole-number altitude; the split drops the empty pieces that line ends leave.
			Assert.Equal(new[] { "5.00000,52.00000,10", "5.00000,52.00090,12", "5.00000,52.00180,14" },
				kml.SelectSingleNode("//k:coordinates", ns).InnerText.Split(new[] { '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries));
		}

		/// <summary>
		/// The earlier file may come second; positionless records stay so.
		/// </summary>
		[Fact]
		public void CombineTwoFitFilesInTimeOrder()
		{
			// The later ride is given first; the earlier one has no positions and 50 m steps.
			WriteFit("late.fit", T0.AddHours(1));
			WriteFit("early.fit", T0, withPositions: false, distanceStep: 50);

			// With mShowMessageOnError false, no message box can stop the test waiting on a click.
			var dialog = new CombineFitFiles { mShowMessageOnError = false };
			Run(dialog, dialog.mOK, new[] { dialog.mFirstFile, dialog.mSecondFile, dialog.mOutputFile }, F("late.fit"), F("early.fit"), F("both.fit"));

			// Records come out sorted by time whichever file came first. The late ride's own 0,
			// 100, 200 m are shifted by the early ride's last distance of 100 m, giving 100, 200,
			// 300.
			var points = FitFileDataReader.ProcessFileRaw(F("both.fit"));
			Assert.Equal(new[] { 0, 10, 20, 3600, 3610, 3620 }, points.Select(p => (int)(p.Time.ToUniversalTime() - T0).TotalSeconds));
			Assert.Equal(new[] { 0f, 50, 100, 100, 200, 300 }, points.Select(p => p.Distance));
			Assert.Equal(new[] { 0, 0, 0 }, points.Take(3).Select(p => p.Latitude));
			// Only the three late records have positions, so ProcessFile returns just those.
			Assert.Equal(3, FitFileDataReader.ProcessFile(F("both.fit")).Count);

			var failing = new CombineFitFiles { mShowMessageOnError = false };
			// The second file does not exist, so no output may be written.
			Run(failing, failing.mOK, new[] { failing.mFirstFile, failing.mSecondFile, failing.mOutputFile }, F("late.fit"), F("missing.fit"), F("none.fit"));
			Assert.False(File.Exists(F("none.fit")));
		}

		[Fact]
		public void ReverseRoute()
		{
			WriteFit("ride.fit", T0);
			var dialog = new ReverseRoute();
			Run(dialog, dialog.mOK, new[] { dialog.mFirstFile, dialog.mOutputFile }, F("ride.fit"), F("reverse.fit"));

			// Reversed, distances start again at 0 and rise by the same 100 m steps, while
			// latitudes and altitudes come in the opposite order.
			var points = FitFileDataReader.ProcessFile(F("reverse.fit"));
			Assert.Equal(new[] { 0f, 100, 200 }, points.Select(p => p.Distance));
			Assert.Equal(new[] { 52.0018, 52.0009, 52.0 }, points.Select(p => Math.Round(Deg(p.Latitude), 6)));
			Assert.Equal(new[] { 14f, 12, 10 }, points.Select(p => p.Altitude));

			// OK before a file is chosen, with the output box empty, or for a file without records: nothing is written.
			new FitFileData().SaveActivity(F("empty.fit"), T0, T0);
			foreach (var files in new[] { new[] { "", F("none.fit") }, new[] { F("ride.fit"), "" }, new[] { F("empty.fit"), F("none.fit") } })
			{
				var idle = new ReverseRoute();
				Run(idle, idle.mOK, new[] { idle.mFirstFile, idle.mOutputFile }, files);
			}
			Assert.False(File.Exists(F("none.fit")));
		}

		[Fact]
		public void FitRoundTripOfEveryFieldAndAbsentValues()
		{
			var data = new FitFileData();
			// Times are given in local time and checked after ToUniversalTime. The second record
			// has no position, zeros for cadence, heart rate and power, and a null altitude.
			data.AddRecord(T0.ToLocalTime(), new PositionHelper.Position(Semi(-33.8568), Semi(151.2153)), 1234.56f, 8.765f, 90, 150, 250, 123.4f);
			data.AddRecord(T0.ToLocalTime().AddSeconds(1), null, 1240f, 6f, 0, 0, 0, null);
			data.SaveActivity(F("a.fit"), T0, T0.AddSeconds(1));
			data.AddRecord(T0.ToLocalTime().AddSeconds(2), new PositionHelper.Position(Semi(-33.8569), Semi(151.2153)), 1250f, 5f, 1, 2, 3, -10f);
			// The same FitFileData is saved again after a third record; the file is replaced and
			// holds all three records, as the raw count of 3 shows.
			data.SaveActivity(F("a.fit"), T0, T0.AddSeconds(2));

			byte[] bytes = File.ReadAllBytes(F("a.fit"));
			// Bytes 8..11 hold ".FIT" and bytes 4..7 the data size, which is the length less 16: a
			// 14-byte header plus a 2-byte CRC at the end.
			Assert.Equal(".FIT", new string(bytes.Skip(8).Take(4).Select(b => (char)b).ToArray()));
			Assert.Equal(bytes.Length - 16, BitConverter.ToInt32(bytes, 4));
			// A CRC run over a block that ends in its own CRC gives 0. So 0 over the first 14
			// bytes checks the header CRC in bytes 12..13, and 0 over the whole file checks the
			// closing CRC.
			Assert.Equal(0, FitFileData.Crc(bytes.Take(14).ToArray()));
			Assert.Equal(0, FitFileData.Crc(bytes));

			var raw = FitFileDataReader.ProcessFileRaw(F("a.fit"));
			Assert.Equal(3, raw.Count);
			var p = raw[0];
			Assert.Equal(T0, p.Time.ToUniversalTime());
			Assert.Equal(new object[] { Semi(-33.8568), Semi(151.2153), 123.4f, 8.765f, 90, 150, 250, 1234.56f },
				new object[] { p.Latitude, p.Longitude, (float)Math.Round(p.Altitude, 1), p.Speed, (int)p.Cadence, (int)p.HeartRate, (int)p.Power, p.Distance });
			// A missing position reads back as 0, 0 and a null altitude as 0; on the third record
			// a negative altitude of −10 survives.
			Assert.Equal(new object[] { 0, 0, 0f, 1240f, 6f }, new object[] { raw[1].Latitude, raw[1].Longitude, raw[1].Altitude, raw[1].Distance, raw[1].Speed });
			Assert.Equal(-10f, raw[2].Altitude);

			var route = FitFileDataReader.ProcessFile(F("a.fit"));
			// ProcessFile keeps the first and third records, the ones with positions.
			Assert.Equal(new[] { raw[0].Time, raw[2].Time }, route.Select(r => r.Time));
		}

		/// <summary>
		/// A device file: 12-byte header, big-endian definitions, compressed timestamps rolling over,
		/// developer and unknown fields, an unknown message, enhanced altitude and no distance.
		/// </summary>
		[Fact]
		public void DeviceFileDistanceFromPositions()
		{
			var d = new List<byte>();
			// put appends the n low bytes of v, least significant first, or most significant first
			// with bigEndian; v = 0x0102, n = 2 gives 02 01 or 01 02.
			Action<long, int, bool> put = (v, n, bigEndian) => { for (int i = 0; i < n; i++) d.Add((byte)(v >> (8 * (bigEndian ? n - 1 - i : i)))); };
			// local 0: little endian, timestamp, one developer field; local 1: big endian, no timestamp
			d.AddRange(new byte[] { 0x60, 0, 0, 20, 0, 5, 253, 4, 0x86, 0, 4, 0x85, 1, 4, 0x85, 78, 4, 0x86, 200, 3, 0x0D, 1, 0, 2, 0 });
			d.AddRange(new byte[] { 0x41, 0, 1, 0, 20, 4, 0, 4, 0x85, 1, 4, 0x85, 78, 4, 0x86, 200, 3, 0x0D });
			d.AddRange(new byte[] { 0x42, 0, 1, 0xFF, 0x00, 1, 0, 2, 0x84, 0x02, 9, 9 });
			// t's low five bits are 30, so the compressed headers roll over. Offset 2 is below 30,
			// so the second point is t − 30 + 32 + 2 = t + 4. Its low bits are then 2, and offset
			// 7 adds 5 more for t + 9, the times asserted.
			long t = (FitFileData.FitTime(T0) & ~0x1FL) + 30;
			d.Add(0x00); put(t, 4, false); put(Semi(52), 4, false); put(Semi(5), 4, false); put(2550, 4, false); d.AddRange(new byte[] { 1, 2, 3, 7, 7 });
			// 0x80 marks a compressed-timestamp header, 0x20 selects local message 1, and the low
			// five bits are the time offset; values are written big-endian to match local 1.
			d.Add(0x80 | 0x20 | 2); put(Semi(52.0009), 4, true); put(Semi(5), 4, true); put(2560, 4, true); d.AddRange(new byte[] { 1, 2, 3 });
			// The fourth value is all ones here. The points read back at altitudes 10, 12 and 0
			// for 2550, 2560 and this, so all ones counts as absent.
			d.Add(0x80 | 0x20 | 7); put(Semi(52.0018), 4, true); put(Semi(5), 4, true); put(0xFFFFFFFF, 4, true); d.AddRange(new byte[] { 1, 2, 3 });
			var file = new List<byte> { 12, 0x10, 0x34, 0x08 };
			file.AddRange(BitConverter.GetBytes(d.Count));
			file.AddRange(new[] { (byte)'.', (byte)'F', (byte)'I', (byte)'T' });
			file.AddRange(d);
			// Two zero bytes end the file where its CRC goes.
			file.AddRange(new byte[] { 0, 0 });
			File.WriteAllBytes(F("device.fit"), file.ToArray());

			var points = FitFileDataReader.ProcessFile(F("device.fit"));
			Assert.Equal(new[] { 0L, 4, 9 }, points.Select(p => FitFileData.FitTime(p.Time) - t));
			// Without a distance field, distances come from positions 0.0009° apart, about 100.1 m
			// each.
			Assert.Equal(new[] { 0f, 100.1f, 200.2f }, points.Select(p => (float)Math.Round(p.Distance, 1)));
			Assert.Equal(new[] { 10f, 12, 0 }, points.Select(p => p.Altitude));
		}
	}
}
