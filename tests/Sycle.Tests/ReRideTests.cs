using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using GMap.NET;
using GMap.NET.WindowsForms;
using Ixtezo.Components.SycleLib;
using Xunit;
using static Ixtezo.Sycle.Tests.Window;

namespace Ixtezo.Sycle.Tests
{
	/// <summary>
	/// The Re-Ride view as Form1 joins it, on the ANT stick stand-in (trainer, HR monitor and cadence sensor paired) and
	/// the map stand-in, with a FIT route made here: 351 points 10 m and 1 s apart round a circle of 637 m, from 400 m
	/// up 6 % to 1500 m, down 5 % to 2700 m, then up 1 % to the end at 3500 m.
	/// </summary>
	public class ReRideTests : IDisposable
	{
		const string SegmentsFile = "Ixtezo.Sycle.Segments.xml";
		static readonly DateTime T0 = new DateTime(2023, 6, 10, 8, 0, 0, DateTimeKind.Utc);
		readonly string mDir = Path.Combine(Path.GetTempPath(), "SycleReRide" + Guid.NewGuid().ToString("N"));
		readonly string mTempFile;
		Form1 mForm;
		ReRide mReRide;

		public ReRideTests()
		{
			Settings.Reset();
			mTempFile = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location) + @"\SycleReRideTemp.fit";
			File.WriteAllText(Configuration.FileName, "<Sycle.Configuration><Devices>"
				+ "<HeartRateMonitor><DeviceNumber>3902</DeviceNumber><TransmissionType>1</TransmissionType></HeartRateMonitor>"
				+ "<Cadence><DeviceNumber>11031</DeviceNumber><TransmissionType>1</TransmissionType></Cadence>"
				+ "<Trainer><DeviceNumber>7213</DeviceNumber><TransmissionType>5</TransmissionType></Trainer>"
				+ "</Devices><UserConfiguration><Metric>True</Metric></UserConfiguration></Sycle.Configuration>");
			Directory.CreateDirectory(mDir);
			Utils.SetLastFitFileLocation(mDir);
			Utils.SetLastSavedLogFileLocation(mDir);
			File.Delete(SegmentsFile);
			File.Delete(mTempFile);
			FitFileData route = new FitFileData();
			double lat = 46, lon = 7;
			for (int i = 0; i <= 350; i++)
			{
				float d = 10 * i;
				route.AddRecord(T0.AddSeconds(i), new PositionHelper.Position(PositionHelper.FromDegreesToSemiCircle(lat), PositionHelper.FromDegreesToSemiCircle(lon)),
					d, 10, 90, 140, 200, d <= 1500 ? 400 + 0.06f * d : d <= 2700 ? 490 - 0.05f * (d - 1500) : 430 + 0.01f * (d - 2700));
				double heading = (i + 1) * 0.9 * Math.PI / 180;
				lat += 10 * Math.Cos(heading) / 111195.0;
				lon += 10 * Math.Sin(heading) / (111195.0 * Math.Cos(lat * Math.PI / 180));
			}
			route.SaveActivity(F("Hill.fit"), T0, T0.AddSeconds(350));
		}

		public void Dispose()
		{
			if (mReRide?.mThread != null)
			{
				if (Wait.For(() => Controls.mStartBtn.Text == "Stop", 2000))
					Controls.mStartBtn.PerformClick();
				Wait.For(() => mReRide.mThread == null);
			}
			if (mForm != null)
			{
				mForm.Close();
				Wait.For(() => mForm.IsDisposed);
			}
			Environment.SetEnvironmentVariable("ANT_STANDIN_SENSORS", null);
			File.Delete(SegmentsFile);
			Directory.Delete(mDir, true);
		}

		string F(string name) => Path.Combine(mDir, name);

		/// <summary>
		/// The main window shown and connected, the Re-Ride view chosen and the route opened through its Open… dialog.
		/// </summary>
		void OpenRoute()
		{
			mForm = new Form1();
			mForm.Show();
			mReRide = Get<ReRide>(mForm, "mReRide");
			Button connect = Get<Button>(mForm, "mConnectBtn");
			Assert.True(Wait.For(() => connect.Enabled));
			connect.PerformClick();
			Get<Button>(mForm, "mReRideBtn").PerformClick();
			Assert.True(Wait.For(() => Controls.mStartBtn.Enabled));
			FileDialog(Controls.mOpenBtn, F("Hill.fit"));
		}

		ReRideControls Controls => mReRide.GetReRideControls();
		GMapControl Map => Get<GMapControl>(mReRide.mMapControl, "mMainMap");
		string Stats => Get<Label>(Get<ReRideStats>(mReRide, "mReRideStats"), "mDistanceLbl").Text;
		int RideStart => (int)(mReRide.mRideDataPoints[0].Time.ToUniversalTime() - T0).TotalSeconds;

		PointLatLng Point(int index)
		{
			ProgressDataPoint p = mReRide.mReferenceDataPoints[index];
			return new PointLatLng(PositionHelper.FromSemiCircleToDegrees(p.Latitude), PositionHelper.FromSemiCircleToDegrees(p.Longitude));
		}

		/// <summary>
		/// The mouse on recorded point index of the route, then the map's context menu item named text.
		/// </summary>
		void MapMenu(int index, string text)
		{
			System.Drawing.PointF local = Map.FromLatLngToLocal(Point(index));
			System.Drawing.Point at = new System.Drawing.Point((int)Math.Round(local.X), (int)Math.Round(local.Y));
			Invoke(Map, "OnMouseMove", new MouseEventArgs(MouseButtons.None, 0, at.X, at.Y, 0));
			ContextMenuStrip menu = Get<ContextMenuStrip>(mReRide.mMapControl, "contextMenuStrip1");
			menu.Show(Map, at);
			menu.Items.Cast<ToolStripItem>().First(i => i.Text == text).PerformClick();
			menu.Close();
		}

		/// <summary>
		/// A left drag on the grade chart from one fraction of its width to another.
		/// </summary>
		void ChartDrag(double from, double to)
		{
			ReRideGrade chart = Get<ReRideGrade>(mReRide, "mReRideGrade");
			Invoke(chart, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, (int)(chart.Width * from), 20, 0));
			Invoke(chart, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, (int)(chart.Width * to), 20, 0));
		}

		[Fact]
		public void OpenShowsTheRouteAndTheMapAndChartTrimIt()
		{
			OpenRoute();
			Assert.EndsWith(" - Hill.fit", mForm.Text);
			Assert.Equal("Distance: 3.500 km", Stats);
			Assert.Equal(new[] { Point(0), Point(350) }, mReRide.mMapControl.mBikeRouteOverLay.Markers.Take(2).Select(m => m.mPosition));
			Assert.Equal(351, mReRide.mMapControl.mBikeRouteOverLay.Routes[0].Points.Count);
			Assert.Equal(175, Get<List<System.Drawing.PointF>>(Get<ReRideGrade>(mReRide, "mReRideGrade"), "mGrade").Count / 2);
			Assert.Equal(15, (int)Controls.mZoomLevel.Value);

			MapMenu(100, "Start Ride Here");
			MapMenu(300, "End Ride Here");
			Assert.Equal(new object[] { 201, 2000.0, "Distance: 2.000 km", 100 }, new object[] { mReRide.mRideDataPoints.Count, mReRide.mTotalDistance, Stats, RideStart });
			Assert.Equal(2000, mReRide.mGradeSegments.AsReadOnly().Sum(s => s.Distance), 1);

			// An end before the start is refused and forgotten: a start before the kept end is taken.
			Answer(() => MapMenu(50, "End Ride Here"), f => f.GetType().Name == "MessageBoxForm", "OK");
			Assert.Equal(2000.0, mReRide.mTotalDistance);
			MapMenu(150, "Start Ride Here");
			Assert.Equal(new object[] { 151, 1500.0, 150 }, new object[] { mReRide.mRideDataPoints.Count, mReRide.mTotalDistance, RideStart });

			// The chart trims the trimmed ride again, from a quarter to half its width: its points stand for the route's.
			ChartDrag(0.25, 0.5);
			int start = RideStart, count = mReRide.mRideDataPoints.Count;
			Assert.InRange(start, 187, 189);
			Assert.InRange(count, 37, 40);
			Assert.Equal(new object[] { 10.0 * (count - 1), $"Distance: {(count - 1) / 100.0:0.000} km" }, new object[] { mReRide.mTotalDistance, Stats });

			// The zoom button shows the whole route with the ride on it, which the map trims where asked.
			Controls.mZoomBtn.PerformClick();
			MapMenu(260, "End Ride Here");
			Assert.Equal(new object[] { 261 - start, 10.0 * (260 - start), start }, new object[] { mReRide.mRideDataPoints.Count, mReRide.mTotalDistance, RideStart });
			MapMenu(0, "Reset");
			Assert.Equal(new object[] { 351, 3500.0, "Distance: 3.500 km" }, new object[] { mReRide.mRideDataPoints.Count, mReRide.mTotalDistance, Stats });
		}

		[Fact]
		public void ASegmentIsNamedSavedAndItsEffortsListed()
		{
			OpenRoute();
			Assert.False(Controls.mSegmentsBtn.Enabled);
			MapMenu(100, "Set Segment Start");
			Answer(() => MapMenu(160, "Set Segment End"), f => f is NewSegmentName && (Get<TextBox>(f, "mSegmentName").Text = "Bend") != null, "mOKBtn");
			XmlDocument segments = new XmlDocument();
			segments.Load(SegmentsFile);
			XmlNode segment = segments.SelectSingleNode("Sycle.Rides/Segments/Segment");
			Assert.Equal(new[] { "Bend", "60", "600" }, new[] { "name", "time", "distance" }.Select(a => segment.Attributes[a].Value));
			Assert.Equal(60, segment.SelectNodes("Location").Count);

			// Opened again, the route rides the segment: its effort is recorded, and listed when the segment is clicked.
			FileDialog(Controls.mOpenBtn, F("Hill.fit"));
			Assert.True(Controls.mSegmentsBtn.Enabled);
			segments.Load(SegmentsFile);
			XmlNode ride = segments.SelectSingleNode("Sycle.Rides/Rides/Segment");
			Assert.Equal("Bend", ride.Attributes["name"].Value);
			Assert.InRange(DateTime.Parse(ride.Attributes["date"].Value).ToUniversalTime(), T0.AddSeconds(98), T0.AddSeconds(101));
			Controls.mSegmentsBtn.PerformClick();
			ListView efforts = Get<ListView>(mReRide, "mSegmentStatus");
			Assert.Same(efforts, Get<SplitContainer>(mReRide, "splitContainer2").Panel2.Controls[0]);
			MapMenu(50, "Start Ride Here");
			Click(200);
			Assert.Empty(efforts.Items);
			Click(130);
			Assert.Single(efforts.Items);
			Assert.InRange(TimeSpan.Parse(efforts.Items[0].SubItems[1].Text).TotalSeconds, 57, 61);
			Controls.mSegmentsBtn.PerformClick();
			Assert.IsType<ReRideStats>(Get<SplitContainer>(mReRide, "splitContainer2").Panel2.Controls[0]);
		}

		/// <summary>
		/// A left click on the map at recorded point index.
		/// </summary>
		void Click(int index)
		{
			System.Drawing.PointF local = Map.FromLatLngToLocal(Point(index));
			Invoke(Map, "OnMouseClick", new MouseEventArgs(MouseButtons.Left, 1, (int)Math.Round(local.X), (int)Math.Round(local.Y), 0));
		}

		/// <summary>
		/// Part of the descent ridden at ten times the simulation speed, paused while the HR monitor, gone out of range, is
		/// reconnected: each grade of the ride's segments is sent to the trainer (in the ANT log that Close saves), the paused
		/// distance is taken off, and Save writes the ride, stopped while paused; connected again, a new ride rides on.
		/// </summary>
		[Fact]
		public void ARideSendsTheGradesOfTheRouteAndIsSaved()
		{
			Environment.SetEnvironmentVariable("ANT_STANDIN_SENSORS", "trainer,cadence,hrm:4");
			OpenRoute();
			MapMenu(200, "Start Ride Here");
			MapMenu(300, "End Ride Here");
			float[] grades = mReRide.mGradeSegments.AsReadOnly().Select(s => s.Grade).ToArray();
			mReRide.SetSimulationSpeed(10);
			Controls.mStartBtn.PerformClick();
			Assert.True(Wait.For(() => Controls.mStartBtn.Text == "Stop"));
			Assert.True(Wait.For(() => mReRide.mTotalRiddenDistance > 0, 15000));

			Controls.mPauseBtn.PerformClick();
			SycleData data = Get<SycleData>(mReRide, "mCurrentData");
			double distance = data.mDistance;
			Wait.For(() => false, 300);
			double ridden = mReRide.mTotalRiddenDistance;
			object hrm = Get<object>(Get<EquipmentCollection>(mForm, "mEquipmentCollection"), "mHeartRateMonitor");
			Assert.True(Wait.For(() => !(bool)hrm.GetType().GetProperty("IsOpen", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(hrm), 15000));
			Assert.True(Get<bool>(mForm, "mHeartRateMonitorCommunicationDropped"));
			Assert.Equal(ridden, mReRide.mTotalRiddenDistance);
			Environment.SetEnvironmentVariable("ANT_STANDIN_SENSORS", "trainer,cadence,hrm");
			double paused = data.mDistance - distance;
			Controls.mPauseBtn.PerformClick();
			Assert.InRange(Get<double>(mReRide, "mTotalPauseDistance"), paused - 10, paused + 10);
			Assert.True(paused > 20);
			Assert.True(Wait.For(() => !Get<bool>(mForm, "mHeartRateMonitorCommunicationDropped")));

			Assert.True(Wait.For(() => data.mDistance - Get<double>(mReRide, "mTotalPauseDistance") > 110));
			Controls.mPauseBtn.PerformClick();
			Controls.mStartBtn.PerformClick();
			Assert.True(Wait.For(() => mReRide.mThread == null));
			Assert.True(Controls.mSaveBtn.Enabled);
			Get<Button>(mForm, "mConnectBtn").PerformClick();
			string log = Directory.GetFiles(mDir, "*.log").Single();
			int[] sent = File.ReadLines(log).SkipWhile(l => !l.Contains(" S 4F 00 37 ")).Where(l => l.Contains(" S 4F 00 33 "))
				.Select(l => l.Split(' ')).Select(p => Convert.ToInt32(p[10] + p[9], 16)).ToArray();
			// Flat at the start and the end (Close may cut off the second flat, that Form1 sends when the ride ended).
			int[] rode = sent.Skip(1).Reverse().SkipWhile(v => v == 20000).Reverse().ToArray();
			Assert.InRange(rode.Length, 4, 12);
			Assert.Equal(grades.Take(rode.Length).Select(g => (int)Math.Round((g + 200) * 100)), rode);
			Assert.Equal(new[] { 20000, 20000 }, new[] { sent.First(), sent.Last() });

			FileDialog(Controls.mSaveBtn, F("Ride.fit"));
			ProgressDataPoints saved = FitFileDataReader.ProcessFile(F("Ride.fit"));
			Assert.InRange(saved.Count, 20, 400);
			Assert.Equal(mReRide.mRideDataPoints[0].Altitude, saved[0].Altitude, 0);
			Assert.InRange(saved.Last().Altitude, 455, 464);

			Get<Button>(mForm, "mConnectBtn").PerformClick();
			Assert.True(Wait.For(() => Controls.mStartBtn.Enabled));
			Controls.mStartBtn.PerformClick();
			Assert.True(Wait.For(() => mReRide.mTotalRiddenDistance == 0));
			Assert.True(Wait.For(() => mReRide.mTotalRiddenDistance > 0, 15000));
		}

		/// <summary>
		/// The grade chart labels each rise over half the steepest grade with its highest grade, also where the next grade
		/// falls below that half, and draws the profile of a flat route.
		/// </summary>
		[Fact]
		public void TheGradeChartLabelsThePeaksAndDrawsAFlatRoute()
		{
			ReRide reRide = new ReRide(t => { }, new EquipmentCollection(), null);
			ReRideGrade chart = Get<ReRideGrade>(reRide, "mReRideGrade");
			reRide.mRideDataPoints = new ProgressDataPoints(new[] { new ProgressDataPoint(T0, 0, 0, 100, 5, 80, 130, 200, 0) });
			reRide.mTotalDistance = 600;
			foreach (float grade in new[] { 0, 10, 4, 0, 6, 0 })
				reRide.mGradeSegments.Add(GradeSegment.Create(grade, 100));
			chart.CreateGradeChartData();
			Assert.Equal(new[] { 10f, 6 }, Get<System.Collections.IEnumerable>(chart, "mInterestingPeaks").Cast<object>().Select(p => Get<GradeSegment>(p, "mGradeSegment").Grade));

			reRide.mGradeSegments = new GradeSegmentList();
			reRide.mGradeSegments.Add(GradeSegment.Create(0, 600));
			chart.CreateGradeChartData();
			Assert.DoesNotContain(Get<List<System.Drawing.PointF>>(chart, "mElevation"), p => float.IsNaN(p.Y));
			reRide.Dispose();
		}

		/// <summary>
		/// The re-ride temp file a crashed ride left is offered at the next start and moved where the rider says.
		/// </summary>
		[Fact]
		public void ARideLeftByACrashIsSavedAtTheNextStart()
		{
			File.Copy(F("Hill.fit"), mTempFile);
			// Mono's file dialogs open in the folder the last one used (kept in ~/.mono), which must exist to save.
			FileDialog(() => new OpenFileDialog { InitialDirectory = mDir }.ShowDialog(), F("Hill.fit"));
			mForm = new Form1();
			Answer(() => FileDialog(mForm.Show, F("Recovered.fit")), f => f.GetType().Name == "MessageBoxForm" && All(f).Any(b => b.Text == "Yes"), "Yes");
			Assert.False(File.Exists(mTempFile));
			Assert.Equal(351, FitFileDataReader.ProcessFile(F("Recovered.fit")).Count);
		}

		/// <summary>
		/// Positions between the recorded points at a distance; past the last point, or before the point searched from, the last.
		/// </summary>
		[Fact]
		public void GetNextDataPointInterpolatesBetweenTheRecordedPoints()
		{
			ReRide reRide = new ReRide(t => { }, new EquipmentCollection(), null);
			DateTime t0 = new DateTime(2023, 6, 10, 8, 0, 0);
			int[] latitudes = new[] { 0, 1, 2 }.Select(i => PositionHelper.FromDegreesToSemiCircle(46 + i * 100 / 111195.0)).ToArray();
			reRide.mRideDataPoints = new ProgressDataPoints(new[] { 0, 1, 2 }.Select(i =>
				new ProgressDataPoint(t0.AddSeconds(10 * i), latitudes[i], 0, 100 + i, 5 + i, 80, 130, (ushort)(200 + i), 100 * i)).ToArray());
			PositionInformation p = reRide.GetNextDataPoint(0, 150);
			Assert.InRange(p.mDataPoint.Latitude, (latitudes[1] + latitudes[2]) / 2 - 2, (latitudes[1] + latitudes[2]) / 2 + 2);
			Assert.Equal(new object[] { 1, 102f, 202, 200f, "00:00:20" }, new object[] { p.mIndex, p.mDataPoint.Altitude, (int)p.mDataPoint.Power, p.mDataPoint.Distance, p.mDataPoint.Time.ToString("HH:mm:ss") });
			Assert.Equal(0, reRide.GetNextDataPoint(0, 0).mIndex);
			Assert.Same(reRide.mRideDataPoints[2], reRide.GetNextDataPoint(0, 250).mDataPoint);
			Assert.Same(reRide.mRideDataPoints[2], reRide.GetNextDataPoint(1, 50).mDataPoint);
			reRide.Dispose();
		}

		/// <summary>
		/// Clicks button, then fills the file dialog it opens with name and accepts it.
		/// </summary>
		static void FileDialog(Button button, string name)
		{
			FileDialog(button.PerformClick, name);
		}

		static void FileDialog(Action open, string name)
		{
			Answer(open, f => f.GetType().Name == "DialogForm" && (All(f).OfType<ComboBox>().First(c => c.GetType() == typeof(ComboBox) && c.DropDownStyle == ComboBoxStyle.DropDown).Text = name) != null,
				"Open", "Save");
		}

		/// <summary>
		/// Runs open; the first modal form it shows that take accepts (and fills) gets a click on the first of its buttons
		/// named as given (by name or text).
		/// </summary>
		static void Answer(Action open, Func<Form, bool> take, params string[] buttons)
		{
			List<Form> before = Application.OpenForms.Cast<Form>().ToList();
			using (System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 50 })
			{
				timer.Tick += (s, e) =>
				{
					Form form = Application.OpenForms.Cast<Form>().FirstOrDefault(f => !before.Contains(f) && f.Visible && f.Modal && take(f));
					if (form != null)
					{
						timer.Stop();
						All(form).OfType<Button>().First(b => buttons.Contains(b.Name) || buttons.Contains(b.Text)).PerformClick();
					}
				};
				timer.Start();
				open();
				Assert.True(Wait.For(() => !timer.Enabled));
			}
		}

		static IEnumerable<Control> All(Control control) =>
			control.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));

		static void Invoke(object o, string method, params object[] args) =>
			o.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(o, args);
	}
}
