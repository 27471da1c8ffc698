/*
 * Runs EquipmentCollection against the ANT devices and checks detection, the states handed to
 * handlers, replay of saved logs, the roll-over and derived-value rules, and dropping and
 * reconnecting sensors. The constructor writes a configuration that pairs the three devices by
 * decimal number (3902 is 0x0F3E, 11031 is 0x2B17, 7213 is 0x1C2D). It also empties a temp log
 * folder and builds the collection with Create, whose handlers record each detect and drop event
 * by name. Handlers may run on other threads, so every list is appended through Add and read
 * through Copy under its own lock. The tests poll with Wait.For.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Ixtezo.Components.SycleLib;
using Xunit;
using static Ixtezo.Sycle.Tests.Window;

namespace Ixtezo.Sycle.Tests
{
	/// <summary>
	/// EquipmentCollection against the ANT stick stand-in (trainer 0x1C2D/5, HR monitor 0x0F3E/1,
	/// cadence sensor 0x2B17/1), driven as Form1, Training and ReRide drive it, and replaying ANT logs
	/// in simulation.
	/// </summary>
	public class EquipmentTests : IDisposable
	{
		readonly string mLogFolder = Path.Combine(Path.GetTempPath(), "SycleEquipmentTests");
		readonly List<FitnessEquipment.CurrentState> mTrainer = new List<FitnessEquipment.CurrentState>();
		readonly List<CadenceSensor.CurrentState> mCadence = new List<CadenceSensor.CurrentState>();
		readonly List<HeartRateMonitor.CurrentState> mHeartRate = new List<HeartRateMonitor.CurrentState>();
		readonly List<string> mEvents = new List<string>();
		EquipmentCollection mEquipment;

		public EquipmentTests()
		{
			// Paired as PairDevices saves it, with a heavy rider.
			Settings.Reset();
			File.WriteAllText(Configuration.FileName, "<Sycle.Configuration><Devices>"
				+ "<HeartRateMonitor><DeviceNumber>3902</DeviceNumber><TransmissionType>1</TransmissionType></HeartRateMonitor>"
				+ "<Cadence><DeviceNumber>11031</DeviceNumber><TransmissionType>1</TransmissionType></Cadence>"
				+ "<Trainer><DeviceNumber>7213</DeviceNumber><TransmissionType>5</TransmissionType></Trainer>"
				+ "</Devices><UserConfiguration><UserWeight>150.00</UserWeight></UserConfiguration></Sycle.Configuration>");
			// Old logs are removed so that the replay test finds a single .log file.
			if (Directory.Exists(mLogFolder))
			{
				Directory.Delete(mLogFolder, true);
			}
			Directory.CreateDirectory(mLogFolder);
			Utils.SetLastSavedLogFileLocation(mLogFolder);
			mEquipment = Create();
		}

		public void Dispose()
		{
			// Process-wide state is reset after every test: the environment variable and the
			// static Utils.Simulation would otherwise carry into the next test.
			mEquipment.Close();
			Environment.SetEnvironmentVariable("ANT_STANDIN_SENSORS", null);
			Utils.Simulation = false;
		}

		EquipmentCollection Create()
		{
			var equipment = new EquipmentCollection();
			equipment.TrainerDetected += (s, e) => Add(mEvents, "trainer");
			equipment.CadenceDetected += (s, e) => Add(mEvents, "cadence");
			equipment.HrmDetected += (s, e) => Add(mEvents, "hrm");
			equipment.TrainerCommunicationDropped += (s, e) => Add(mEvents, "trainer dropped");
			equipment.CadenceCommunicationDropped += (s, e) => Add(mEvents, "cadence dropped");
			equipment.HrmCommunicationDropped += (s, e) => Add(mEvents, "hrm dropped");
			return equipment;
		}

		void Connect()
		{
			mEquipment.Connect((s, e) => Add(mTrainer, e), (s, e) => Add(mCadence, e), OnHeartRate);
		}

		void OnHeartRate(object sender, HeartRateMonitor.CurrentState e)
		{
			Add(mHeartRate, e);
		}

		[Fact]
		public void ConnectHearsTheThreeDevicesAndHandsTheirStatesToEveryHandler()
		{
			var added = new List<FitnessEquipment.CurrentState>();
			var addedHeartRate = new List<HeartRateMonitor.CurrentState>();
			EventHandler<FitnessEquipment.CurrentState> trainer = (s, e) => Add(added, e);
			EventHandler<CadenceSensor.CurrentState> cadence = (s, e) => { };
			EventHandler<HeartRateMonitor.CurrentState> heartRate = (s, e) => Add(addedHeartRate, e);
			// These extra handlers are added before Connect. The trainer and heart rate ones
			// collect states, so the test can see that they are called as well.
			mEquipment.AddEventHandlers(trainer, cadence, heartRate);
			Assert.False(mEquipment.TrainerPresent);
			Connect();

			// Waits until all three devices send data and the trainer has gone past 10, so the
			// ranges below check running values.
			Assert.True(Wait.For(() => mEquipment.TrainerPresent && Last(mTrainer)?.Power == 200 && Last(mCadence)?.Cadence > 0
				&& Last(mHeartRate)?.RRInterval > 0 && Last(mTrainer).DistanceTraveled > 10));
			Assert.Equal(new[] { "cadence", "hrm", "trainer" }, Copy(mEvents).OrderBy(e => e));
			Assert.InRange(Last(mTrainer).Speed, 7, 12);
			Assert.InRange(Last(mCadence).Cadence, 85, 95);
			HeartRateMonitor.CurrentState heart = Last(mHeartRate);
			Assert.InRange(heart.HeartRate, 61, 150);
			// The R-R interval must be within 10 percent of one beat at the reported rate. At 120
			// bpm, 60000 / 120 = 500 ms, so 450 to 550 ms passes.
			Assert.InRange(heart.RRInterval, 60000f / heart.HeartRate * 0.9, 60000f / heart.HeartRate * 1.1);
			Assert.NotEmpty(Copy(added));
			Assert.NotEmpty(Copy(addedHeartRate));

			// The distance starts again from 0.
			mEquipment.ResetCurrentData();
			int count = Copy(mTrainer).Count;
			// After at least five more trainer states, the distance must have started again: it
			// should read between 1 and 25, not carry on from before.
			Assert.True(Wait.For(() => Copy(mTrainer).Count > count + 4));
			Assert.InRange(Last(mTrainer).DistanceTraveled, 1, 25);

			mEquipment.RemoveEventHandlers(trainer, cadence, heartRate);
			count = Copy(added).Count;
			int total = Copy(mTrainer).Count;
			Assert.True(Wait.For(() => Copy(mTrainer).Count > total + 4));
			// While five more states reach the handlers given to Connect, the removed trainer
			// handler gets at most one more.
			Assert.InRange(Copy(added).Count, count, count + 1);

			mEquipment.Close();
			// Close also clears TrainerPresent.
			Assert.False(mEquipment.TrainerPresent);
		}

		[Fact]
		public void TheCalibrationDialogShowsTheTrainersResult()
		{
			Connect();
			Assert.True(Wait.For(() => mEquipment.TrainerPresent));
			string result = null;
			using (var form = new Calibration(mEquipment))
			{
				// ShowDialog blocks, so the clicks are handed to Answer to run against the open
				// dialog.
				Answer(() => form.ShowDialog(), dialog =>
				{
					Click(dialog, "Calibrate");
					Wait.For(() => Get<Label>(dialog, "mResult").Text.StartsWith("Zero offset"));
					result = Get<Label>(dialog, "mResult").Text;
					Click(dialog, "Close");
				});
			}
			// The result text is checked exactly, line breaks included.
			Assert.Equal("Zero offset: 2036\r\nSpin-down time: 5120 ms\r\nTemperature: 68.0 F", result);
		}

		[Fact]
		public void ASavedLogReplaysInSimulationWithTheSameValuesAtItsPaceTimesTheSpeed()
		{
			var times = new List<long>();
			var watch = Stopwatch.StartNew();
			mEquipment.Connect((s, e) => { Add(mTrainer, e); Add(times, watch.ElapsedMilliseconds); }, (s, e) => Add(mCadence, e), OnHeartRate);
			// Collects enough live data to compare: at least 12 trainer states and 10 each of
			// cadence and heart rate.
			Assert.True(Wait.For(() => Copy(mTrainer).Count >= 12 && Copy(mCadence).Count >= 10 && Copy(mHeartRate).Count >= 10));
			mEquipment.Close();
			// Save writes the session's ANT log into the folder the constructor emptied, so Single
			// finds exactly that file.
			AntLogger.GetLogger().Save();
			string log = Directory.GetFiles(mLogFolder, "*.log").Single();
			var live = new[] { Trainer(mTrainer), Cadence(mCadence), HeartRate(mHeartRate) };
			// The live duration runs from the first to the last trainer state, and the replay is
			// timed against it.
			double liveSeconds = (Last(times) - times[0]) / 1000.0;

			Utils.Simulation = true;
			mTrainer.Clear();
			mCadence.Clear();
			mHeartRate.Clear();
			mEvents.Clear();
			times.Clear();
			// A new collection replays that log in simulation at five times the speed. The same
			// three detect events must come again.
			mEquipment = Create();
			mEquipment.SetLogFile(log);
			mEquipment.SetSimulationSpeed(5);
			watch.Restart();
			mEquipment.Connect((s, e) => { Add(mTrainer, e); Add(times, watch.ElapsedMilliseconds); }, (s, e) => Add(mCadence, e), OnHeartRate);
			Func<List<string>[]> replayed = () => new[] { Trainer(mTrainer), Cadence(mCadence), HeartRate(mHeartRate) };
			// Waits until each replayed list has at least one fewer entry than its live list,
			// allowing for the one message the log may lack.
			Assert.True(Wait.For(() => Enumerable.Range(0, 3).All(i => replayed()[i].Count >= live[i].Count - 1)));
			// A condition that never holds only lets time pass, so late replayed states arrive
			// before the counts are compared.
			Wait.For(() => false, 300);

			// A message being handled as the channels close may be missing from the log.
			for (int i = 0; i < 3; i++)
			{
				Assert.InRange(replayed()[i].Count, live[i].Count - 1, live[i].Count);
				Assert.Equal(live[i].Take(replayed()[i].Count), replayed()[i]);
			}
			Assert.Equal(new[] { "cadence", "hrm", "trainer" }, Copy(mEvents).OrderBy(e => e));
			// At five times the speed the replay should take about a fifth of the live time. For 3
			// s live the target is 0.6 s, and 0.42 to 1.0 s is accepted (0.6 × 0.7 and 0.6 × 1.5 +
			// 0.1).
			Assert.InRange((Last(times) - times[0]) / 1000.0, liveSeconds / 5 * 0.7, liveSeconds / 5 * 1.5 + 0.1);
		}

		[Fact]
		public void DistanceAddsUpAcrossRollOversAndRRIntervalAndCadenceComeFromEventTimes()
		{
			string log = Path.Combine(mLogFolder, "rules.log");
			var lines = new List<string>
			{
				"# trainer: 60 s, 200 m, 10 m/s; 65 s and 300 m (both rolled over); 250 W; 66 s, 346 m",
				"0.00 C 4E 00 10 19 F0 C8 10 27 FF 3C",
				"0.01 C 4E 00 10 19 04 2C 10 27 FF 3C",
				"0.02 C 4E 00 19 01 5A 00 00 FA 00 30",
				"0.03 C 4E 00 10 19 08 5A 10 27 FF 3C",
				"# HR monitor: beats at 0xFF00, 0x0300 (rolled over), 0x0680 (1/1024 s)",
				"0.04 C 4E 02 04 FF 00 FF 00 03 05 3C",
				"0.05 C 4E 02 84 FF 00 03 80 06 06 3D",
				"# cadence: 2 revolutions in 1 s across both roll-overs, then none",
				"0.06 C 4E 01 00 FF FF FF 00 FC FF FF",
				"0.07 C 4E 01 00 FF FF FF 00 00 01 00",
			};
			// Twelve unchanged cadence messages follow, giving 14 cadence states in all, which the
			// wait below counts on.
			lines.AddRange(Enumerable.Repeat("0.08 C 4E 01 00 FF FF FF 00 00 01 00", 12));
			File.WriteAllLines(log, lines);
			Utils.Simulation = true;
			mEquipment.SetLogFile(log);
			Connect();

			Assert.True(Wait.For(() => Copy(mCadence).Count == 14));
			// Distance starts at 0 at the first message. The step from 200 to 300 across the
			// roll-over adds 100, and the step from 300 to 346 adds 46. Power 250 holds from the
			// third message on.
			Assert.Equal(new[] { "0 10 0", "0 10 100", "250 10 100", "250 10 146" }, Trainer(mTrainer));
			// R-R intervals come from the beat times in 1/1024 s. From 0xFF00 to 0x0300 across the
			// roll-over is 0x0400 = 1024, which is 1000 ms. From 0x0300 to 0x0680 is 0x0380 = 896,
			// which is 875 ms.
			Assert.Equal(new[] { "60 1000", "61 875" }, HeartRate(mHeartRate));
			// Two revolutions in 1 s give 120 rpm. The first message has nothing before it and
			// gives 0. Eleven unchanged messages keep 120, and the twelfth drops it to 0.
			Assert.Equal(new[] { "0", "120" }.Concat(Enumerable.Repeat("120", 11)).Concat(new[] { "0" }), Cadence(mCadence));
		}

		[Fact]
		public void ASensorOutOfRangeIsDroppedAndReconnectBringsItBack()
		{
			Environment.SetEnvironmentVariable("ANT_STANDIN_SENSORS", "trainer,hrm:1,cadence:1");
			Connect();
			// With this sensor setting, the heart rate and cadence sensors must be dropped while
			// the trainer stays present.
			Assert.True(Wait.For(() => Copy(mEvents).Contains("hrm dropped") && Copy(mEvents).Contains("cadence dropped")));
			Assert.True(mEquipment.TrainerPresent);

			// Back in range once their channels gave up searching (10 s): only Reconnect reopens them,
			// and only the one given a handler.
			Assert.False(Wait.For(() => Copy(mEvents).Count > 5, 11000));
			Environment.SetEnvironmentVariable("ANT_STANDIN_SENSORS", "trainer,hrm,cadence");
			int count = Copy(mHeartRate).Count;
			mEquipment.Reconnect(null, OnHeartRate);
			Assert.True(Wait.For(() => Copy(mHeartRate).Count > count + 2));
			// Only the heart rate monitor is detected a second time, and that detection is the
			// last event. Cadence, given no handler, stays dropped.
			Assert.Equal(new[] { "cadence", "cadence dropped", "hrm", "hrm", "hrm dropped", "trainer" }, Copy(mEvents).OrderBy(e => e));
			Assert.Equal("hrm", Copy(mEvents).Last());
		}

		/// <summary>
		/// Each state becomes "power speed distance" text, so a whole sequence compares in one
		/// Assert.Equal.
		/// </summary>
		static List<string> Trainer(List<FitnessEquipment.CurrentState> states)
		{
			return Copy(states).Select(s => string.Format("{0} {1} {2}", s.Power, s.Speed, s.DistanceTraveled)).ToList();
		}

		static List<string> Cadence(List<CadenceSensor.CurrentState> states)
		{
			return Copy(states).Select(s => s.Cadence.ToString()).ToList();
		}

		static List<string> HeartRate(List<HeartRateMonitor.CurrentState> states)
		{
			return Copy(states).Select(s => s.HeartRate + " " + s.RRInterval).ToList();
		}

		static void Add<T>(List<T> list, T item)
		{
			lock (list)
			{
				list.Add(item);
			}
		}

		static List<T> Copy<T>(List<T> list)
		{
			lock (list)
			{
				return list.ToList();
			}
		}

		/// <summary>
		/// Gives null while nothing has arrived, which the ?. checks inside the waits rely on.
		/// </summary>
		static T Last<T>(List<T> list) where T : class
		{
			return Copy(list).LastOrDefault();
		}

		/// <summary>
		/// Used for the times list only after it has entries; Last throws on an empty list.
		/// </summary>
		static long Last(List<long> list)
		{
			return Copy(list).Last();
		}
	}
}
