using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Ixtezo.Components.SycleLib;
using Xunit;
using static Ixtezo.Sycle.Tests.Window;

namespace Ixtezo.Sycle.Tests
{
	/// <summary>
	/// The Workout view's jobs, driven through the main window's and TrainingControls' buttons and menus on the
	/// ANT stand-in (trainer 0x1C2D paired, FTP 200 W, maximum heart rate 190), with the file dialogs and
	/// message boxes answered as a rider would.
	/// </summary>
	public class TrainingTests : IDisposable
	{
		const BindingFlags Any = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
		readonly string mDir = Path.Combine(Path.GetTempPath(), "SycleTraining" + Guid.NewGuid().ToString("N"));
		Form1 mForm;
		Training mTraining;
		TrainingControls mControls;

		public TrainingTests()
		{
			Settings.Reset();
			File.WriteAllText(Configuration.FileName, "<Sycle.Configuration><Devices>"
				+ "<HeartRateMonitor><DeviceNumber>3902</DeviceNumber><TransmissionType>1</TransmissionType></HeartRateMonitor>"
				+ "<Cadence><DeviceNumber>11031</DeviceNumber><TransmissionType>1</TransmissionType></Cadence>"
				+ "<Trainer><DeviceNumber>7213</DeviceNumber><TransmissionType>5</TransmissionType></Trainer></Devices>"
				+ "<UserConfiguration><Metric>True</Metric><Ftp>200</Ftp><MaxHeartRate>190</MaxHeartRate></UserConfiguration></Sycle.Configuration>");
			Directory.CreateDirectory(mDir);
			Utils.SetLastSavedLogFileLocation(mDir);
		}

		public void Dispose()
		{
			if (mForm != null && !mForm.IsDisposed)
			{
				if (mControls.mStartBtn.Text == "Stop")
				{
					mControls.mStartBtn.PerformClick();
					Pump(() => Get<Button>(mForm, "mWorkoutBtn").Enabled);
				}
				mForm.Close();
				Pump(() => mForm.IsDisposed);
			}
			Environment.SetEnvironmentVariable("ANT_STANDIN_SENSORS", null);
			Directory.Delete(mDir, true);
		}

		static string F(string dir, string name, string text = null)
		{
			name = Path.Combine(dir, name);
			if (text != null)
				File.WriteAllText(name, text);
			return name;
		}

		static void Pump(Func<bool> done, int milliseconds = 30000)
		{
			Assert.True(Wait.For(done, milliseconds), "timed out");
		}

		/// <summary>
		/// The main window shown as the program starts it, in the Workout view; connected, once the trainer is heard.
		/// </summary>
		void Start(bool connect)
		{
			mForm = new Form1();
			mForm.Show();
			Pump(() => Get<Button>(mForm, "mConnectBtn").Enabled);
			mTraining = Get<Training>(mForm, "mTraining");
			mControls = mTraining.GetTrainingControls();
			if (connect)
			{
				Get<Button>(mForm, "mConnectBtn").PerformClick();
				Pump(() => mControls.mStartBtn.Enabled && Get<Button>(mForm, "mCalibrate").Enabled);
			}
			Get<Button>(mForm, "mWorkoutBtn").PerformClick();
		}

		/// <summary>
		/// Start, at speed times the workout clock, until the plan's end (or the rider stopping) ends the ride.
		/// </summary>
		void Ride(int speed)
		{
			mTraining.SetSimulationSpeed(speed);
			mControls.mStartBtn.PerformClick();
			Pump(() => mControls.mStartBtn.Text == "Stop" && !Get<Button>(mForm, "mWorkoutBtn").Enabled);
			Pump(() => mControls.mStartBtn.Text == "Start" && Get<Button>(mForm, "mWorkoutBtn").Enabled, 60000);
		}

		/// <summary>
		/// Save Ride Results…, read back by the program's FIT reader.
		/// </summary>
		ProgressDataPoints SaveRide(string name)
		{
			Answer(() => Menu(mControls.mSaveBtn, "Save Ride Results...").PerformClick(), Choose(F(mDir, name)));
			return FitFileDataReader.ProcessFileRaw(F(mDir, name));
		}

		static string Plan(IntervalDisplay display) => string.Join(" ", display.Intervals.Select(i => $"{i.PercentBegin}-{i.PercentEnd}/{i.Time}"));

		static string Plan(GradeDisplay display) => string.Join(" ", display.GradeSegments.Select(g => $"{g.Grade}%/{g.Distance}"));

		[Fact]
		public void NewPlansSaveAndLoadBackThroughTheMenus()
		{
			Start(false);
			var intervals = Get<IntervalDisplay>(mTraining, "mIntervalDisplay");
			var grades = Get<GradeDisplay>(mTraining, "mGradeDisplay");

			// The segment source stands beside the display while the new plan is made, and goes when it is saved.
			Menu(mControls.mNewBtn, "New Power Interval Training").PerformClick();
			var source = Get<SegmentSource>(mTraining, "mPowerIntervalSegmentSource");
			Assert.Equal(new[] { source.Width + 10, 0 }, new[] { intervals.Left, source.Left });
			intervals.AddInterval(IntervalSegment.Create(50, 100, 60));
			intervals.AddInterval(IntervalSegment.Create(120, 30));
			Answer(() => Menu(mControls.mSaveBtn, "Save Training...").PerformClick(), Choose(F(mDir, "short")));
			Assert.False(mTraining.Controls.Contains(source));
			Assert.Equal(0, intervals.Left);

			Menu(mControls.mNewBtn, "New Grade Training").PerformClick();
			Assert.True(grades.Visible && !intervals.Visible && mTraining.Controls.Contains(Get<SegmentSource>(mTraining, "mGradeSegmentSource")));
			grades.AddGradeSegment(GradeSegment.Create(4, 300));
			grades.AddGradeSegment(GradeSegment.Create(0, 100));
			grades.GradeSegments[1].Selected = true;
			Answer(() => grades.ContextMenu.MenuItems[0].PerformClick(), form =>
			{
				var editor = (SegmentEditor)form;
				Assert.Equal(0.1m, Math.Round(editor.mGradeEditor.mDistance.Value, 3));
				editor.mGradeEditor.mGrade.Value = -3;
				editor.mGradeEditor.mDistance.Value = 0.2m;
				((Button)editor.AcceptButton).PerformClick();
			});
			// The grade display, hidden until now, shows inside the Workout view (its window within the view's).
			Assert.Equal(mTraining.PointToScreen(grades.Location), grades.PointToScreen(Point.Empty));
			Answer(() => Menu(mControls.mSaveBtn, "Save Training...").PerformClick(), Choose(F(mDir, "hills")));

			// Each loads back under its name.
			Answer(() => Menu(mControls.mLoadBtn, "Load Interval Training...").PerformClick(), Choose(F(mDir, "short.sytrn")));
			Assert.Equal("50-100/60 120-120/30", Plan(intervals));
			Assert.EndsWith(" - short", mForm.Text);
			Assert.True(intervals.Visible && !grades.Visible);
			// The open for either kind takes the grade training's type with it.
			Answer(() => mTraining.OnOpenTraining(null, EventArgs.Empty), Choose(F(mDir, "hills.gssytrn")));
			Assert.Equal(TrainingType.SimulatedGrade, Get<TrainingType>(mTraining, "mTrainingType"));
			Answer(() => Menu(mControls.mLoadBtn, "Load Grade Training...").PerformClick(), Choose(F(mDir, "hills.gssytrn")));
			Assert.Equal("4%/300 -3%/200", Plan(grades));
			Assert.EndsWith(" - hills", mForm.Text);
			Assert.True(grades.Visible && !intervals.Visible);
		}

		[Fact]
		public void PowerPlanRiddenFastSendsEachTargetWithTheOffsetAndRecordsIt()
		{
			Start(true);
			Answer(() => Menu(mControls.mLoadBtn, "Load Interval Training...").PerformClick(), Choose(F(mDir, "p.sytrn", "<Sycle.Training version=\"1.0\">"
				+ "<Type>PowerInterval</Type><Intervals><Interval target=\"100\" time=\"30\"/><Interval target=\"150\" time=\"30\"/></Intervals></Sycle.Training>")));
			mControls.mPowerOffset.Value = 10;
			var start = DateTime.Now;

			// Paused, the workout clock stands still.
			mTraining.SetSimulationSpeed(10);
			mControls.mStartBtn.PerformClick();
			var data = Get<SycleData>(mTraining, "mCurrentData");
			Pump(() => data.mElapsedTime > 5);
			mControls.mPauseBtn.PerformClick();
			Assert.Equal("Resume", mControls.mPauseBtn.Text);
			double paused = data.mElapsedTime;
			Pump(() => DateTime.Now > start.AddSeconds(7.5));
			Assert.InRange(data.mElapsedTime, paused, paused + 1);
			mControls.mPauseBtn.PerformClick();
			Pump(() => mControls.mStartBtn.Text == "Start" && Get<Button>(mForm, "mWorkoutBtn").Enabled, 60000);

			// The trainer took 110 % then 160 % of the FTP, and the ride's 60 seconds are recorded.
			var ride = SaveRide("ride.fit");
			// Pause and Resume in the midst of a second may take or give that second's record.
			Assert.InRange(ride.Count, 59, 61);
			Assert.True(ride.Count(p => p.Power == 220) > 15 && ride.Count(p => p.Power == 320) > 15, string.Join(",", ride.Select(p => p.Power)));
			Assert.All(ride, p => Assert.InRange(p.Time, start.AddSeconds(-1), DateTime.Now));
			Assert.All(ride, p => Assert.True(p.Cadence > 80 && p.HeartRate > 60 && p.Speed > 0));
		}

		[Fact]
		public void HeartRatePlanRaisesThePowerByTheControllersLimitTowardTheTarget()
		{
			Start(true);
			Answer(() => Menu(mControls.mLoadBtn, "Load Interval Training...").PerformClick(), Choose(F(mDir, "hr.sytrn", "<Sycle.Training version=\"1.0\">"
				+ "<Type>HeartRateInterval</Type><Intervals><Interval target=\"95\" time=\"120\"/></Intervals></Sycle.Training>")));
			Ride(10);

			// It starts at 60 % of the FTP; far under the target of 180 bpm, every 30 s the power goes up by the 10 W limit.
			var held = SaveRide("hr.fit").GroupBy(p => p.Power).Where(g => g.Count() > 10).Select(g => (int)g.Key);
			Assert.Equal(new[] { 130, 140, 150, 160 }, held);
		}

		[Fact]
		public void GradePlanSendsEachGradeAndRecordsElevationAndTrack()
		{
			Start(true);
			Answer(() => Menu(mControls.mLoadBtn, "Load Grade Training...").PerformClick(), Choose(F(mDir, "g.gssytrn", "<Sycle.Training version=\"1.0\"><GradeSegments>"
				+ "<GradeSegment distance=\"30\" grade=\"8.0\"/><GradeSegment distance=\"40\" grade=\"-4.0\"/></GradeSegments></Sycle.Training>")));
			Ride(10);
			var ride = SaveRide("g.fit");

			// Close saves the connection's ANT log: the grade pages (FE-C 51) sent in turn.
			Get<Button>(mForm, "mConnectBtn").PerformClick();
			var grades = Directory.GetFiles(mDir, "Sycle *.log").SelectMany(System.IO.File.ReadAllLines).Select(l => l.Split(' '))
				.Where(l => l.Length == 12 && l[1] == "S" && l[4] == "33").Select(l => Convert.ToInt32(l[10] + l[9], 16) / 100.0 - 200).ToList();
			Assert.Equal(new[] { 0.0, 8, -4, 0 }, grades.Where((g, i) => i == 0 || g != grades[i - 1]).ToArray());

			// 2.4 m up, 1.6 m down (each segment ends on the first report past it), eastward (the synthetic track turns first at 100 m).
			Assert.InRange(ride.Max(p => p.Altitude), 2.4, 2.8);
			Assert.InRange(ride.Last().Altitude, 0.6, 1.3);
			Assert.InRange(ride.Last().Distance, 70, 85);
			Assert.True(ride.Last().Longitude > 7000 && ride.All(p => p.Latitude == 0), ride.Last().Longitude + "/" + ride.Last().Latitude);
		}

		[Fact]
		public void RideLeftBehindByACrashIsOfferedAtTheNextStartAndSavedWhereTheRiderSays()
		{
			string temp = Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), "SycleHeartRateIntervalTemp.fit");
			var left = new FitFileData();
			for (int i = 0; i < 3; i++)
				left.AddRecord(DateTime.Now.AddSeconds(i), null, i * 8, 8, 90, 130, (ushort)(150 + i), null);
			left.SaveActivity(temp, DateTime.Now, DateTime.Now.AddSeconds(3));

			Answer(() => Start(false), box => Click(box, "Yes"), Choose(F(mDir, "recovered.fit")));

			Assert.False(System.IO.File.Exists(temp));
			Assert.Equal(new ushort[] { 150, 151, 152 }, FitFileDataReader.ProcessFileRaw(F(mDir, "recovered.fit")).Select(p => p.Power));
		}

		[Fact]
		public void HeartRateMaximumEndsWhenTheRiderStopsPedallingAndSavesTheChosenValues()
		{
			Environment.SetEnvironmentVariable("ANT_STANDIN_SENSORS", "trainer:10,hrm,cadence");
			Start(true);
			Menu(mControls.mLoadBtn, "Measure Heart Rate Maximum").PerformClick();
			Assert.Equal("Sycle - V" + Application.ProductVersion + " - Heart Rate Measurement...", mForm.Text);
			string[] buttons = null;
			string text = null;
			Answer(() => Ride(10), box =>
			{
				Pump(() => box.Controls.OfType<Button>().Any(b => b.Text == "Both"), 5000);
				buttons = box.Controls.OfType<Button>().Select(b => b.Text).ToArray();
				text = Get<string>(box, "msgbox_text");
				Click(box, "Both");
			});

			// The rider stopped after some 3 s of the 39 minute plan; the measured maximum is saved with 85 % of it as LTHR.
			Assert.Equal(new[] { "Both", "Only Max HR", "Neither" }, buttons);
			Assert.InRange(Get<SycleData>(mTraining, "mCurrentData").mElapsedTime, 10, 200);
			var settings = new System.Xml.XmlDocument();
			Pump(() => { settings.Load(Configuration.FileName); return settings.SelectSingleNode("//MaxHeartRate").InnerText != "190"; });
			int max = int.Parse(settings.SelectSingleNode("//MaxHeartRate").InnerText);
			Assert.InRange(max, 61, 189);
			Assert.Equal((int)(max * 0.85 + 0.5), int.Parse(settings.SelectSingleNode("//LTHR").InnerText));
			Assert.StartsWith("Maximum heart rate has been measured at " + max + " BPM.", text);
		}

		[Fact]
		public void TargetsFollowTheRampsWithTheOffsetAndTheControllerIsClamped()
		{
			using (var training = new Training(title => { }, new EquipmentCollection(), null))
			{
			var display = Get<IntervalDisplay>(training, "mIntervalDisplay");
			display.PrepareNew(TrainingType.PowerInterval);
			display.AddInterval(IntervalSegment.Create(50, 70, 100));
			display.AddInterval(IntervalSegment.Create(100, 60));
			training.GetTrainingControls().mPowerOffset.Value = 5;
			var target = typeof(Training).GetMethod("GetTargetValue", Any);
			// A time on a boundary belongs to the interval before it; past the plan the target is 0.
			Assert.Equal(new[] { 110.0, 130, 150, 210, 210, 0 }, new[] { 0, 50, 100, 101, 160, 161 }.Select(t => Math.Round((double)target.Invoke(training, new object[] { (double)t, (ushort)200 }), 3)).ToArray());
			}

			// The heart-rate controller's step: 0.6 W a bpm, clamped to its limits.
			var pidType = typeof(Training).GetNestedType("PID", Any);
			object pid = Activator.CreateInstance(pidType, Any, null, new object[] { 30.0, -10.0, 10.0, 0.6, 0.0, 0.01 }, null);
			Func<double, double, double> step = (t, hr) => (double)pidType.GetMethod("Calculate").Invoke(pid, new object[] { t, hr });
			Assert.Equal(new[] { 10.0, -10.0 }, new[] { step(160, 130), step(130, 160) });
			pidType.GetMethod("UpdateLimits").Invoke(pid, new object[] { -5.0, 5.0 });
			Assert.Equal(new[] { 5.0, -5.0 }, new[] { step(160, 130), step(130, 160) });
			Assert.Equal(3.0, step(150, 145), 1);
		}
	}
}
