/*
 * Runs the main window end to end. The first fact records a live session's ANT log, replays it in
 * simulation at 10x under a one-interval power plan, and checks the saved FIT ride against values
 * read back from that log. The second posts the automation message once for each conversion
 * subcommand and checks each output file, while a timer closes any window it does not expect. The
 * constructor writes a configuration with paired devices, rider data and Strava on, and points
 * saved logs and the STRAVA_STANDIN_DIR variable into a fresh folder; Dispose turns simulation
 * off, clears both variables and deletes that folder.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Ixtezo.Components.SycleLib;
using Xunit;
using static Ixtezo.Sycle.Tests.Window;

namespace Ixtezo.Sycle.Tests
{
	/// <summary>
	/// The main window in simulation, replaying the ANT log of a real (stand-in) session, and driven
	/// by the automation message WM_SYCLE_AUTOMATION posted to its message queue.
	/// </summary>
	public class SimulationAndAutomationTests : IDisposable
	{
		/// <summary>
		/// A new folder for each instance, so the files of one fact never meet another's.
		/// </summary>
		readonly string mDir = Path.Combine(Path.GetTempPath(), "SycleSimulation" + Guid.NewGuid().ToString("N"));

		public SimulationAndAutomationTests()
		{
			// The stand-in's devices paired, a rider who went through the Configuration dialog, Strava on with a live token.
			Settings.Reset();
			// The strava subfolder must exist, because the first fact lists it at its end and
			// expects it empty.
			Directory.CreateDirectory(Path.Combine(mDir, "strava"));
			File.WriteAllText(Configuration.FileName, "<Sycle.Configuration><Devices>"
				+ "<HeartRateMonitor><DeviceNumber>3902</DeviceNumber><TransmissionType>1</TransmissionType></HeartRateMonitor>"
				+ "<Cadence><DeviceNumber>11031</DeviceNumber><TransmissionType>1</TransmissionType></Cadence>"
				+ "<Trainer><DeviceNumber>7213</DeviceNumber><TransmissionType>5</TransmissionType></Trainer></Devices>"
				+ "<UserConfiguration><Metric>True</Metric><UserHeight>183.00</UserHeight><UserWeight>68.00</UserWeight><BikeWeight>9.00</BikeWeight>"
				+ "<Ftp>150</Ftp><MaxHeartRate>150</MaxHeartRate><LTHR>128</LTHR><WheelCircumference>2096.00</WheelCircumference>"
				+ "<MinimumGrade>-20.00</MinimumGrade><MaximumGrade>20.00</MaximumGrade></UserConfiguration>"
				+ "<Strava><UseStrava>True</UseStrava><AutomaticAuthentication>True</AutomaticAuthentication><AccessToken>a</AccessToken>"
				+ "<RefreshToken>r</RefreshToken><ExpiresIn>0</ExpiresIn><ExpiresAt>2000000000</ExpiresAt><LastEpoch>0</LastEpoch></Strava>"
				+ "</Sycle.Configuration>");
			// Saved ANT logs land in mDir, where exactly one is expected afterwards.
			Utils.SetLastSavedLogFileLocation(mDir);
			Environment.SetEnvironmentVariable("STRAVA_STANDIN_DIR", Path.Combine(mDir, "strava"));
		}

		public void Dispose()
		{
			// Simulation is static and would otherwise carry over to the next fact.
			Utils.Simulation = false;
			Environment.SetEnvironmentVariable("ANT_STANDIN_STICKS", null);
			Environment.SetEnvironmentVariable("STRAVA_STANDIN_DIR", null);
			Directory.Delete(mDir, true);
		}

		/// <summary>
		/// A path inside this instance's folder.
		/// </summary>
		string F(string name) => Path.Combine(mDir, name);

		[Fact]
		public void AWorkoutRiddenInSimulationRecordsTheReplayedLogTenTimesFaster()
		{
			// A real session: Connect, a few seconds of riding, Close saves its ANT log.
			using (var form = new Form1())
			{
				form.Show();
				var connect = Get<Button>(form, "mConnectBtn");
				// Wait.For returns false on timeout, so the Assert fails instead of hanging.
				Assert.True(Wait.For(() => connect.Enabled));
				connect.PerformClick();
				// Calibrate becoming enabled shows the connection is up.
				Assert.True(Wait.For(() => Get<Button>(form, "mCalibrate").Enabled));
				// A condition that never holds makes Wait.For use its whole timeout, letting data
				// collect in the log.
				Wait.For(() => false, 6000);
				// The second click disconnects; closing the form then saves the ANT log.
				connect.PerformClick();
				Close(form);
			}
			// Single also asserts that this session saved exactly one log.
			string log = Directory.GetFiles(mDir, "*.log").Single();
			// Pages on channel 00 whose first byte is 0x10.
			var trainer = Pages(log, "00").Where(p => p[0] == 0x10).ToList();
			// Byte 3 of consecutive pages is subtracted and cast to byte, so a wrap past 255 still
			// counts forward: 250 then 4 gives (byte)(-246) = 10.
			float distance = trainer.Skip(1).Select((p, i) => (byte)(p[3] - trainer[i][3])).Sum(d => (float)d);
			// Byte 7 of the last page on channel 02 is the heart rate the last ride record must
			// carry.
			byte heartRate = Pages(log, "02").Last()[7];
			File.WriteAllText(F("plan.sytrn"), "<Sycle.Training version=\"1.0\"><Type>PowerInterval</Type><Intervals><Interval target=\"100\" time=\"20\"/></Intervals></Sycle.Training>");

			// The same rider in simulation, without a stick.
			Utils.Simulation = true;
			// Zero sticks, so the replayed log is the only data source.
			Environment.SetEnvironmentVariable("ANT_STANDIN_STICKS", "0");
			using (var form = new Form1())
			{
				form.Show();
				// Simulation shows as a cyan window and a title suffix.
				Assert.Equal(Color.Cyan, form.BackColor);
				Assert.EndsWith(" - SIMULATION", form.Text);
				var menu = Get<SplitButton>(form, "mMenuButton");
				var connect = Get<Button>(form, "mConnectBtn");
				Assert.True(Wait.For(() => connect.Enabled));
				// The file dialog opened by the menu item is answered with the recorded log.
				Answer(() => Menu(menu, "Load Log File...").PerformClick(), Choose(log));
				connect.PerformClick();
				Assert.True(Wait.For(() => Get<Button>(form, "mCalibrate").Enabled));
				Get<Button>(form, "mWorkoutBtn").PerformClick();
				var controls = Get<Training>(form, "mTraining").GetTrainingControls();
				Answer(() => Menu(controls.mLoadBtn, "Load Interval Training...").PerformClick(), Choose(F("plan.sytrn")));
				// Only the chosen speed may be checked.
				Menu(menu, "10x").PerformClick();
				Assert.Equal(new[] { "10x" }, new[] { "1x", "3x", "5x", "10x", "30x" }.Where(x => Menu(menu, x).Checked));

				// A 20 s interval at 10x takes about 2 s; the 1.5 to 5 s range leaves room for
				// start-up.
				var watch = Stopwatch.StartNew();
				controls.mStartBtn.PerformClick();
				// The workout has ended when Load is enabled again and the button reads Start.
				Assert.True(Wait.For(() => controls.mLoadBtn.Enabled && controls.mStartBtn.Text == "Start"));
				Assert.InRange(watch.Elapsed.TotalSeconds, 1.5, 5);
				Answer(() => Menu(controls.mSaveBtn, "Save Ride Results...").PerformClick(), Choose(F("ride.fit")));
				connect.PerformClick();
				Close(form);
			}

			// One record a workout second; the replay had reached the log's end before the ride's.
			var ride = FitFileDataReader.ProcessFileRaw(F("ride.fit"));
			// 20 workout seconds give 20 records.
			Assert.Equal(20, ride.Count);
			Assert.Equal(new object[] { 200, heartRate, distance }, new object[] { (int)ride.Last().Power, ride.Last().HeartRate, ride.Last().Distance });
			// Saved, and not uploaded in simulation.
			Assert.Empty(Directory.GetFiles(Path.Combine(mDir, "strava"), "*", SearchOption.AllDirectories));
		}

		[Fact]
		public void TheAutomationMessageConvertsTheClipboardsFilesAndOpensTheConfiguration()
		{
			// A ride north at 5 E, 100 m and 10 s apart, and the same ride an hour later.
			DateTime start = new DateTime(2021, 5, 1, 10, 0, 0, DateTimeKind.Utc);
			// Two copies of the same three-point ride, the second an hour later, for the combine
			// step.
			foreach (int hour in new[] { 0, 1 })
			{
				var data = new FitFileData();
				for (int i = 0; i < 3; i++)
				{
					data.AddRecord(start.AddHours(hour).AddSeconds(10 * i), new PositionHelper.Position(PositionHelper.FromDegreesToSemiCircle(52 + 0.001 * i),
						PositionHelper.FromDegreesToSemiCircle(5)), 100 * i, 10, 90, 120, (ushort)(200 + i), 10 + i);
				}
				// The activity spans the 20 s of its three records.
				data.SaveActivity(F(hour == 0 ? "ride.fit" : "later.fit"), start.AddHours(hour), start.AddHours(hour).AddSeconds(20));
			}
			// Two points straight north with altitudes 10 and 12, read back at the end as the
			// KML-to-FIT result.
			File.WriteAllText(F("in.kml"), "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n<kml xmlns=\"http://earth.google.com/kml/2.1\"><Document><Placemark>"
				+ "<LineString><coordinates>\n5.0,52.0,10\n5.0,52.001,12\n</coordinates></LineString></Placemark></Document></kml>");

			// Titles of windows the timer had to close; they must stay empty.
			var unexpected = new List<string>();
			var expected = new[] { typeof(Form1), typeof(Configuration), typeof(ConvertGpxToFit), typeof(ConvertFitToGpx), typeof(CombineFitFiles), typeof(ReverseRoute) };
			bool configuration = false;
			using (var form = new Form1())
			using (var watch = new System.Windows.Forms.Timer { Interval = 20 })
			{
				// Any other window (an error box) is noted and closed; the Configuration dialog is cancelled.
				watch.Tick += (s, e) =>
				{
					// ToList takes a snapshot, because closing a form changes OpenForms during the
					// loop.
					foreach (Form open in Application.OpenForms.Cast<Form>().Where(f => f.Visible).ToList())
					{
						if (open is Configuration)
						{
							configuration = true;
							open.Close();
						}
						else if (!expected.Contains(open.GetType()))
						{
							unexpected.Add(open.Text);
							open.Close();
						}
					}
				};
				// The timer ticks on the UI thread, so dialogs opened by the automation calls are
				// handled while the test waits.
				watch.Start();
				form.Show();
				Assert.True(Wait.For(() => Get<Button>(form, "mConnectBtn").Enabled));

				// Each call waits until its output exists, so later steps can rely on earlier
				// outputs, such as ride.gpx at the next-but-one line.
				Automate(form, SycleTestInterface.AutomationSubCommand.ConvertFitToGpx, F("ride.fit"), F("ride.gpx"));
				Automate(form, SycleTestInterface.AutomationSubCommand.ConvertFitToKml, F("ride.fit"), F("ride.kml"));
				Automate(form, SycleTestInterface.AutomationSubCommand.ConvertGpxToFit, F("ride.gpx"), F("gpx.fit"));
				Automate(form, SycleTestInterface.AutomationSubCommand.ConvertKmlToFit, F("in.kml"), F("kml.fit"));
				// The combined file's distances read 0, 100, 200, 200, 300, 400: one ride follows
				// the other, offset by where the first ended.
				Automate(form, SycleTestInterface.AutomationSubCommand.CombineFitFiles, F("later.fit"), F("ride.fit"), F("both.fit"));
				Automate(form, SycleTestInterface.AutomationSubCommand.ReverseRoute, F("ride.fit"), F("reverse.fit"));
				// No paths, so Automate does not wait; the flag set by the timer is awaited
				// instead.
				Automate(form, SycleTestInterface.AutomationSubCommand.ShowOptionsDialog);
				Assert.True(Wait.For(() => configuration));
				Close(form);
			}
			Assert.Empty(unexpected);

			var gpx = new XmlDocument();
			gpx.Load(F("ride.gpx"));
			// Each GPX point keeps its power.
			Assert.Equal(new[] { "200", "201", "202" }, gpx.GetElementsByTagName("power").Cast<XmlNode>().Select(n => n.InnerText));
			var kml = new XmlDocument();
			kml.Load(F("ride.kml"));
			// The last non-empty coordinates line gives longitude, latitude and altitude of the
			// third point.
			Assert.Equal("5.00000,52.00200,12", kml.GetElementsByTagName("coordinates")[0].InnerText.Split('\n').Last(l => l.Trim().Length > 0).Trim());
			Assert.Equal(new[] { 200, 201, 202 }, FitFileDataReader.ProcessFileRaw(F("gpx.fit")).Select(p => (int)p.Power));
			Assert.Equal(new[] { 10f, 12f }, FitFileDataReader.ProcessFileRaw(F("kml.fit")).Select(p => (float)Math.Round(p.Altitude)));
			Assert.Equal(new[] { 0f, 100, 200, 200, 300, 400 }, FitFileDataReader.ProcessFileRaw(F("both.fit")).Select(p => p.Distance));
			// Reversing puts the points in the opposite order.
			Assert.Equal(new[] { 202, 201, 200 }, FitFileDataReader.ProcessFileRaw(F("reverse.fit")).Select(p => (int)p.Power));
		}

		/// <summary>
		/// As an automation process would: the paths on the clipboard, then WM_SYCLE_AUTOMATION (MainForm, subCommand) posted
		/// to the window's queue, through Mono's own message posting; waits until the last path exists.
		/// </summary>
		static void Automate(Form1 form, SycleTestInterface.AutomationSubCommand subCommand, params string[] paths)
		{
			// The paths travel on the clipboard joined by ';', with the output last.
			if (paths.Length > 0)
			{
				Clipboard.SetText(string.Join(";", paths));
				// Confirms the clipboard round-trips before the message is posted.
				Assert.Equal(string.Join(";", paths), Clipboard.GetText());
			}
			// Msg and XplatUI.PostMessage are internal in Mono's System.Windows.Forms, so both are
			// found by reflection, the method by its exact signature.
			Assembly forms = typeof(Form).Assembly;
			Type msg = forms.GetType("System.Windows.Forms.Msg");
			MethodInfo post = forms.GetType("System.Windows.Forms.XplatUI").GetMethod("PostMessage", BindingFlags.Static | BindingFlags.NonPublic,
				null, new[] { typeof(IntPtr), msg, typeof(IntPtr), typeof(IntPtr) }, null);
			// wParam names the command and lParam the subcommand.
			Assert.True((bool)post.Invoke(null, new object[] { form.Handle, Enum.ToObject(msg, Form1.WM_SYCLE_AUTOMATION),
				(IntPtr)(int)SycleTestInterface.AutomationCommand.MainForm, (IntPtr)(int)subCommand }));
			Assert.True(paths.Length == 0 || Wait.For(() => File.Exists(paths.Last())));
		}

		/// <summary>
		/// The byte pages received on the channel in an ANT log.
		/// </summary>
		static IEnumerable<byte[]> Pages(string log, string channel)
		{
			// A received page is a line of twelve space-separated fields with "C", "4E" and the
			// channel in fields 1 to 3; its last eight fields are parsed as hex bytes.
			return File.ReadAllLines(log).Select(l => l.Split(' ')).Where(f => f.Length == 12 && f[1] == "C" && f[2] == "4E" && f[3] == channel)
				.Select(f => f.Skip(4).Select(b => Convert.ToByte(b, 16)).ToArray());
		}
	}
}
