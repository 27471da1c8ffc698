/*
 * Drives the Workout view's plan editors and live displays on a plain form with no trainer: power
 * and heart-rate interval plans in IntervalDisplay, grade plans in GradeDisplay. Show places each
 * display in its own 550-pixel band of the form, turns editing on and prepares a new plan. Drop
 * raises a drag from the segment source, and Answer's timer fills and accepts the SegmentEditor
 * that opens. Tests read results back through Plan, saved or loaded files, or a bitmap of the
 * display. Settings are reset and a fresh temp folder is made for each test, and the folder is
 * deleted in Dispose.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml;
using Xunit;
using Type = Ixtezo.Sycle.SegmentButton.SegmentType;

namespace Ixtezo.Sycle.Tests
{
	/// <summary>
	/// The Workout view's plan editors and live displays, driven as Training and the mouse drive them.
	/// </summary>
	public class WorkoutDisplayTests : IDisposable
	{
		/// <summary>
		/// A new GUID per test instance keeps runs from sharing files.
		/// </summary>
		readonly string mDir = Path.Combine(Path.GetTempPath(), "SycleWorkout" + Guid.NewGuid().ToString("N"));
		/// <summary>
		/// 1100 pixels high holds two displays: the second Show puts it at y 550 with height 500.
		/// </summary>
		readonly Form mForm = new Form { ClientSize = new Size(1000, 1100) };

		public WorkoutDisplayTests()
		{
			Settings.Reset();
			Directory.CreateDirectory(mDir);
		}

		public void Dispose()
		{
			mForm.Dispose();
			Directory.Delete(mDir, true);
		}

		string F(string name, string text = null)
		{
			name = Path.Combine(mDir, name);
			if (text != null)
				File.WriteAllText(name, text);
			return name;
		}

		/// <summary>
		/// A display on the shown form, editing as Training's designer sets it, prepared for a new plan as its New buttons do.
		/// </summary>
		T Show<T>(T display, TrainingType type) where T : BaseDisplay
		{
			// The nth display added goes at y 550 × n, so the first is at 0 and the second at 550.
			display.Bounds = new Rectangle(0, 550 * mForm.Controls.Count, 900, 500);
			mForm.Controls.Add(display);
			mForm.Show();
			display.Editing = true;
			display.PrepareNew(type);
			return display;
		}

		static string Plan(IntervalDisplay display) =>
			string.Join(" ", display.Intervals.Select(i => $"{i.PercentBegin}-{i.PercentEnd}/{i.Time}"));

		/// <summary>
		/// Each grade segment as grade%/distance@begin elevation, one decimal each, so the
		/// elevation carried from segment to segment is checked too.
		/// </summary>
		static string Plan(GradeDisplay display) =>
			string.Join(" ", display.GradeSegments.Select(g => $"{g.Grade:0.0}%/{g.Distance:0.0}@{g.ElevationBegin:0.0}"));

		/// <summary>
		/// Runs open; when it shows the SegmentEditor, fill sets the editor's values and OK is clicked.
		/// </summary>
		static void Answer(Action open, Action<SegmentEditor> fill = null)
		{
			// The dialog's modal loop runs inside open, so an exception from fill is kept here and
			// rethrown with its original stack once open returns.
			Exception failure = null;
			using (var timer = new Timer { Interval = 20 })
			{
				// Ticks every 20 ms while the modal loop runs; the first visible SegmentEditor
				// stops the timer, so OK is clicked only once.
				timer.Tick += (s, e) =>
				{
					var editor = Application.OpenForms.OfType<SegmentEditor>().FirstOrDefault(f => f.Visible);
					if (editor == null)
						return;
					timer.Stop();
					// OK is clicked even after fill fails, so the dialog closes and open can
					// return.
					try { fill?.Invoke(editor); } catch (Exception x) { failure = x; }
					((Button)editor.AcceptButton).PerformClick();
				};
				timer.Start();
				// The timer is started first because open does not return until the editor it
				// shows is closed; if no editor appears, fill is never called.
				open();
			}
			if (failure != null)
				System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(failure).Throw();
		}

		/// <summary>
		/// A segment dropped from the SegmentSource: the display gets the DragDrop event with the segment's name.
		/// </summary>
		static void Drop(BaseDisplay display, Type type, Action<SegmentEditor> fill = null)
		{
			// The data is the segment type's name as text, the form the display takes from its
			// segment source; other text is refused, as PowerPlanIsMadeInTheEditors checks.
			var args = new DragEventArgs(new DataObject(DataFormats.Text, type.ToString()), 0, 0, 0, DragDropEffects.Copy, DragDropEffects.Copy);
			// OnDragDrop is protected on Control, so it is invoked by reflection to raise DragDrop
			// as a real drop would.
			var onDragDrop = typeof(Control).GetMethod("OnDragDrop", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
			Answer(() => onDragDrop.Invoke(display, new object[] { args }), fill);
		}

		static void Ramp(SegmentEditor e, int begin, int end, float time)
		{
			e.mIntervalRampUpDownEditor.mPercentFtpBegin.Value = begin;
			e.mIntervalRampUpDownEditor.mPercentFtpEnd.Value = end;
			e.mIntervalRampUpDownEditor.mRampTime.Value = time;
		}

		static void Plateau(SegmentEditor e, int percent, float time, bool seconds = true)
		{
			e.mIntervalPlateauEditor.mPlateauPercentFtp.Value = percent;
			e.mIntervalPlateauEditor.mPlateauTime.Value = time;
			// Unchecked, the time is read as minutes: 2.5 becomes 150 s.
			e.mIntervalPlateauEditor.mPlateauSeconds.Checked = seconds;
		}

		static void Pair(SegmentEditor e, int first, decimal firstTime, bool firstSeconds, int second, decimal secondTime, int iterations)
		{
			var pair = e.mIntervalPairEditor;
			pair.mPercentFtpFirst.Value = first;
			pair.mFirstIntervalTime.Value = firstTime;
			pair.mFirstIntervalSeconds.Checked = firstSeconds;
			pair.mPercentFtpSecond.Value = second;
			pair.mSecondIntervalTime.Value = secondTime;
			pair.mIterations.Value = iterations;
		}

		static void Grade(SegmentEditor e, decimal grade, decimal distance)
		{
			e.mGradeEditor.mGrade.Value = grade;
			e.mGradeEditor.mDistance.Value = distance;
		}

		[Fact]
		public void PowerPlanIsMadeInTheEditors()
		{
			var display = Show(new IntervalDisplay(), TrainingType.PowerInterval);
			Drop(display, Type.RampUp, e => Ramp(e, 50, 120, 300));
			Drop(display, Type.LegPrimer);
			Drop(display, Type.Pair, e => Pair(e, 110, 60, true, 50, 30, 3));
			Drop(display, Type.Plateau, e => Plateau(e, 75, 600));
			Drop(display, Type.RampDown, e => Ramp(e, 60, 30, 120));
			// With Cancel as the AcceptButton, Answer's click cancels the editor, so this drop
			// must add nothing.
			Drop(display, Type.Plateau, e => e.AcceptButton = e.Controls.OfType<Button>().First(b => b.Text == "Cancel"));
			// LegPrimer, taken with its defaults, adds 95/30 then work at 105 and 115 %, each
			// followed by 50/30; the Pair makes 3 × (110/60, 50/30).
			string plan = "50-120/300 95-95/30 50-50/30 105-105/30 50-50/30 115-115/30 50-50/30 110-110/60 50-50/30 110-110/60 50-50/30 110-110/60 50-50/30 75-75/600 60-30/120";
			Assert.Equal(plan, Plan(display));
			// 300 + 6 × 30 + 3 × 90 + 600 + 120 = 1470 s.
			Assert.Equal(1470, display.TotalTime);

			// Text or files dragged in from another program are not taken.
			var onDragEnter = typeof(Control).GetMethod("OnDragEnter", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
			// Neither plain text that isn't a segment name nor a file drop may set an effect.
			foreach (var data in new[] { new DataObject(DataFormats.Text, "hello"), new DataObject(DataFormats.FileDrop, new[] { F("a.fit") }) })
			{
				var args = new DragEventArgs(data, 0, 0, 0, DragDropEffects.Copy, DragDropEffects.None);
				onDragEnter.Invoke(display, new object[] { args });
				Assert.Equal(DragDropEffects.None, args.Effect);
			}
		}

		[Fact]
		public void EditAndDeleteThroughTheContextMenu()
		{
			var display = Show(new IntervalDisplay(), TrainingType.PowerInterval);
			display.AddInterval(IntervalSegment.Create(40, 80, 120));
			display.AddInterval(IntervalSegment.Create(90, 300));
			display.AddInterval(IntervalSegment.Create(50, 60));
			var menu = display.ContextMenu.MenuItems;

			display.Intervals[0].Selected = true;
			// Edit opens on the selected segment with its values filled in; the ramp's 40 to 80 %
			// over 120 s becomes 45 to 85 % over 180 s.
			Answer(() => menu[0].PerformClick(), e =>
			{
				Assert.Equal(new[] { 40m, 80m }, new[] { e.mIntervalRampUpDownEditor.mPercentFtpBegin.Value, e.mIntervalRampUpDownEditor.mPercentFtpEnd.Value });
				Assert.Equal(120, e.mIntervalRampUpDownEditor.mRampTime.Value);
				Ramp(e, 45, 85, 180);
			});
			display.Intervals[0].Selected = false;
			// Deselecting the first leaves only the second selected, so Edit acts on it.
			display.Intervals[1].Selected = true;
			Answer(() => menu[0].PerformClick(), e =>
			{
				Assert.Equal(new[] { 90f, 300f }, new[] { (float)e.mIntervalPlateauEditor.mPlateauPercentFtp.Value, e.mIntervalPlateauEditor.mPlateauTime.Value });
				Plateau(e, 95, 240);
			});
			Assert.Equal("45-85/180 95-95/240 50-50/60", Plan(display));
			// 180 + 240 + 60 = 480 s.
			Assert.Equal(480, display.TotalTime);

			// The second is still selected, so Delete removes both it and the third.
			display.Intervals[2].Selected = true;
			var deleted = display.Intervals[1];
			menu[1].PerformClick();
			Assert.Equal("45-85/180", Plan(display));

			// A deleted segment added again comes alone, without the one that followed it.
			display.AddInterval(deleted);
			Assert.Equal("45-85/180 95-95/240", Plan(display));
		}

		[Fact]
		public void ZwiftWorkoutLoadsAsSegments()
		{
			var display = Show(new IntervalDisplay(), TrainingType.HeartRateInterval);
			string zwo = F("w.zwo", "<workout_file><name>w</name><workout>" +
				"<Warmup Duration=\"600\" PowerLow=\"0.25\" PowerHigh=\"0.75\"/><SteadyState Duration=\"300\" Power=\"1.15\"/>" +
				"<IntervalsT Repeat=\"2\" OnDuration=\"60\" OffDuration=\"30\" OnPower=\"1.2\" OffPower=\"0.58\"/><FreeRide Duration=\"60\"/>" +
				"<Cooldown Duration=\"300\" PowerLow=\"0.75\" PowerHigh=\"0.25\"/></workout></workout_file>");

			// A .zwo loads as PowerInterval even into a heart-rate display: fractions of FTP
			// become percent (0.25 to 25), IntervalsT expands into Repeat on/off pairs, and
			// FreeRide adds no segment.
			Assert.Equal(TrainingType.PowerInterval, display.LoadFile(zwo));
			Assert.Equal("25-75/600 115-115/300 120-120/60 58-58/30 120-120/60 58-58/30 75-25/300", Plan(display));
		}

		[Fact]
		public void GradePlanIsMadeInTheEditorsAndOldFilesLoadInKilometres()
		{
			// Metric, so the editors' distances are kilometres: 2 becomes 2000 m.
			UserConfiguration.mMetric = true;
			var display = Show(new GradeDisplay(), TrainingType.SimulatedGrade);
			Drop(display, Type.Ascend, e => Grade(e, 5, 2));
			Drop(display, Type.Level, e => Grade(e, 0, 1));
			Drop(display, Type.Decend, e => Grade(e, -3, 1.5m));
			Drop(display, Type.GradualGradeUp, e =>
			{
				e.mGradualGradeEditor.mEndGrade.Value = 3;
				e.mGradualGradeEditor.mNumberOfSegments.Value = 4;
				e.mGradualGradeEditor.mSegmentLength.Value = 2;
			});
			// Elevation starts at 100 and each segment adds grade × distance: 5 % of 2000 m lifts
			// it to 200 and −3 % over 1500 m drops 45 to 155; the gradual climb comes as four 500
			// m steps at 0 to 3 %.
			string plan = "5.0%/2000.0@100.0 0.0%/1000.0@200.0 -3.0%/1500.0@200.0 0.0%/500.0@155.0 1.0%/500.0@155.0 2.0%/500.0@160.0 3.0%/500.0@170.0";
			Assert.Equal(plan, Plan(display));
			Assert.Equal(6500, display.TotalDistance);

			// Deleting a middle segment lowers the later ones; a descent far below 0 leaves the scale's top at 50 above the highest point.
			display.GradeSegments[2].Selected = true;
			display.ContextMenu.MenuItems[1].PerformClick();
			// Without the descent the later segments start at 200 instead of 155, each 45 higher.
			Assert.Equal("5.0%/2000.0@100.0 0.0%/1000.0@200.0 0.0%/500.0@200.0 1.0%/500.0@200.0 2.0%/500.0@205.0 3.0%/500.0@215.0", Plan(display));
			Drop(display, Type.Decend, e => Grade(e, -10, 3));
			Assert.Equal(300, GradeSegment.mMaximumElevation);

			// Files before version 1 kept the distance in kilometres.
			var loaded = Show(new GradeDisplay(), TrainingType.SimulatedGrade);
			loaded.LoadFile(F("old.gssytrn", "<Sycle.Training><GradeSegments><GradeSegment grade=\"2.0\" distance=\"1.5\"/><GradeSegment grade=\"-10.0\" distance=\"2.5\"/></GradeSegments></Sycle.Training>"));
			// The old file's 1.5 and 2.5 are read as kilometres, so 2 % over 1500 m lifts 100 to
			// 130.
			Assert.Equal("2.0%/1500.0@100.0 -10.0%/2500.0@130.0", Plan(loaded));
			Assert.Equal(200, GradeSegment.mMaximumElevation);
		}

		[Fact]
		public void RepeatedBlocksFoldIntoLoopsOnSave()
		{
			var display = Show(new IntervalDisplay(), TrainingType.PowerInterval);
			// Thirteen segments: a ramp, three equal work/rest pairs, two more equal pairs, then
			// two identical single segments.
			foreach (var s in "40,80,60 100,100,60 50,50,30 100,100,60 50,50,30 100,100,60 50,50,30 90,90,120 60,60,60 90,90,120 60,60,60 70,70,30 70,70,30".Split(' '))
			{
				var v = s.Split(',').Select(ushort.Parse).ToArray();
				display.AddInterval(IntervalSegment.Create(v[0], v[1], v[2]));
			}
			string plan = Plan(display);

			display.SaveToFile(TrainingType.PowerInterval, F("loops.sytrn"));
			var xml = new XmlDocument();
			xml.Load(F("loops.sytrn"));
			Func<XmlNode, string> render = null;
			render = n => string.Join(" ", n.ChildNodes.Cast<XmlNode>().Select(c => c.Name == "Loop"
				? c.Attributes["count"].Value + "[" + render(c) + "]" : c.Attributes["target"].Value + "/" + c.Attributes["time"].Value));
			// Repeated pairs fold into Loop elements with a count, the two trailing 70/30 stay
			// apart, and the ramp keeps both ends in its target as "40,80".
			Assert.Equal("40,80/60 3[100/60 50/30] 2[90/120 60/60] 70/30 70/30", render(xml.SelectSingleNode("Sycle.Training/Intervals")));
			// Saving leaves the in-memory plan unfolded.
			Assert.Equal(plan, Plan(display));
		}

		[Fact]
		public void LoopsLoadFromVersion0And1Files()
		{
			var display = Show(new IntervalDisplay(), TrainingType.PowerInterval);
			// Version 1 files name the value target and carry a Type, which LoadFile returns; a
			// loop expands into its segments in order.
			Assert.Equal(TrainingType.HeartRateInterval, display.LoadFile(F("v1.sytrn", "<Sycle.Training version=\"1.0\"><Type>HeartRateInterval</Type><Intervals>" +
				"<Loop count=\"2\"><Interval target=\"70\" time=\"300\"/><Interval target=\"60,80\" time=\"120\"/></Loop></Intervals></Sycle.Training>")));
			Assert.Equal("70-70/300 60-80/120 70-70/300 60-80/120", Plan(display));

			// Version 0 files use power and carry no Type, giving PowerInterval; nested loops
			// expand inside out, so each of the outer loop's two passes brings 60/10 twice.
			Assert.Equal(TrainingType.PowerInterval, display.LoadFile(F("v0.sytrn", "<Sycle.Training><Intervals><Interval power=\"50\" time=\"60\"/>" +
				"<Loop count=\"2\"><Interval power=\"100,120\" time=\"30\"/><Loop count=\"2\"><Interval power=\"60\" time=\"10\"/></Loop></Loop></Intervals></Sycle.Training>")));
			Assert.Equal("50-50/60 100-120/30 60-60/10 60-60/10 100-120/30 60-60/10 60-60/10", Plan(display));
		}

		[Fact]
		public void EditorTimesAreMinutesUnlessSecondsIsChecked()
		{
			var display = Show(new IntervalDisplay(), TrainingType.PowerInterval);
			Drop(display, Type.Plateau, e => Plateau(e, 80, 2.5f, false));
			Drop(display, Type.RampUp, e => { Ramp(e, 40, 80, 3); e.mIntervalRampUpDownEditor.mRampSeconds.Checked = false; });
			// The pair's first time of 1 with seconds unchecked is a minute, 60 s; the second, 45,
			// stays in seconds.
			Drop(display, Type.Pair, e => Pair(e, 90, 1, false, 50, 45, 1));
			Drop(display, Type.Plateau, e => Plateau(e, 70, 45));
			Assert.Equal("80-80/150 40-80/180 90-90/60 50-50/45 70-70/45", Plan(display));

			// A new heart-rate segment starts at five minutes.
			var heartRate = Show(new IntervalDisplay(), TrainingType.HeartRateInterval);
			// No fill: the editor's defaults for a heart-rate plateau give 80 % over 300 s.
			Drop(heartRate, Type.Plateau);
			Assert.Equal("80-80/300", Plan(heartRate));
		}

		[Fact]
		public void MalformedFileLeavesTheDisplayEmpty()
		{
			var intervals = Show(new IntervalDisplay(), TrainingType.PowerInterval);
			var grades = Show(new GradeDisplay(), TrainingType.SimulatedGrade);
			// Four bad inputs: text that isn't XML, a wrong root, an unknown Type, and a grade
			// segment without a grade.
			foreach (var text in new[] { "not xml", "<Other/>", "<Sycle.Training version=\"1.0\"><Type>Bogus</Type><Intervals><Interval target=\"70\" time=\"300\"/></Intervals></Sycle.Training>",
				"<Sycle.Training version=\"1.0\"><GradeSegments><GradeSegment grade=\"2.0\" distance=\"100\"/><GradeSegment distance=\"100\"/></GradeSegments></Sycle.Training>" })
			{
				// A segment is added before each load, so an empty display afterwards shows the
				// failed load cleared it.
				intervals.AddInterval(IntervalSegment.Create(50, 60));
				intervals.LoadFile(F("bad.sytrn", text));
				intervals.AddInterval(IntervalSegment.Create(50, 60));
				intervals.LoadFile(F("bad.zwo", text));
				grades.AddGradeSegment(GradeSegment.Create(100, 2, 500));
				// The grade display tells the rider.
				Window.Answer(() => grades.LoadFile(F("bad.gssytrn", text)), box => Window.Click(box, "OK"));
				Assert.Equal(new[] { 0, 0 }, new[] { intervals.Intervals.Count, grades.GradeSegments.Count });
				// Both displays remain in editing mode after a failed load.
				Assert.True(intervals.Editing && grades.Editing);
			}
		}

		[Fact]
		public void HeartRateMaximumPlanIsBuilt()
		{
			UserConfiguration.GetConfiguration().mFtp = 250;
			var display = Show(new IntervalDisplay(), TrainingType.PowerInterval);
			Assert.Equal(TrainingType.HeartRateMaximumMeasurement, display.CreateHeartRateMaxIntervals());

			var plan = display.Intervals;
			// 27 segments, starting at 40 %; the 16th begins at 60 % and the last at 192 %.
			Assert.Equal(new[] { 27, 40, 58, 60, 192 }, new[] { plan.Count, plan[0].PercentBegin, plan[14].PercentBegin, plan[15].PercentBegin, plan[26].PercentBegin });
			// Fifteen one-minute and twelve two-minute segments, 2340 s in all.
			Assert.Equal(15 * 60 + 12 * 120, display.TotalTime);
			Assert.False(display.Editing);
		}

		[Fact]
		public void UpdateDisplayDrawsLiveData()
		{
			UserConfiguration.GetConfiguration().mMaxHeartRate = 190;
			var intervals = Show(new IntervalDisplay(), TrainingType.PowerInterval);
			intervals.AddInterval(IntervalSegment.Create(50, 200));
			intervals.AddInterval(IntervalSegment.Create(100, 200));
			var grades = Show(new GradeDisplay(), TrainingType.SimulatedGrade);
			grades.AddGradeSegment(GradeSegment.Create(100, 4, 1000));
			grades.AddGradeSegment(GradeSegment.Create(140, -2, 1000));
			// Turning editing off switches both displays from plan editing to showing the ride
			// before the updates.
			intervals.Editing = grades.Editing = false;

			for (int t = 0; t <= 200; t += 10)
			{
				// Twenty-one updates, 0 to 200 s at 5 m a second, end halfway through the 400 s
				// interval plan and the 2000 m grade plan, matching x 450 on the 900-wide
				// displays.
				var data = new SycleData { mElapsedTime = t, mDistance = 5 * t, mSpeed = 5, mPowerWatts = 150, mPowerPercentOfFtp = 100, mHeartRate = 152, mCadence = 90 };
				intervals.UpdateDisplay(data);
				grades.UpdateDisplay(data);
			}

			foreach (BaseDisplay display in new BaseDisplay[] { intervals, grades })
			{
				using (var bitmap = new Bitmap(display.Width, display.Height))
				{
					// The display is rendered to a bitmap so the cadence trace can be found by its
					// pixel colour.
					display.DrawToBitmap(bitmap, new Rectangle(Point.Empty, bitmap.Size));
					// The cadence trace runs up to the rider's position (x 450), and not beyond.
					Func<int, int, bool> cadence = (x0, x1) => Enumerable.Range(x0, x1 - x0).Any(x => Enumerable.Range(0, bitmap.Height).Any(y => bitmap.GetPixel(x, y).ToArgb() == Ui.mCadenceColor.ToArgb()));
					Assert.True(cadence(20, 440), display.Name);
					Assert.False(cadence(500, 760), display.Name);
				}
			}
		}

		[Fact]
		public void RampsIntoTheOpenTopZoneOrDownToZeroAreBuilt()
		{
			// Each Create runs on a task with a 5 s limit, so a build that doesn't finish fails
			// the test instead of hanging it.
			Assert.True(Task.Run(() => IntervalSegment.Create(100, 150, 60)).Wait(5000));
			Assert.True(Task.Run(() => IntervalSegment.Create(60, 0, 60)).Wait(5000));
		}
	}
}
