/*
 * Exercises the program's Strava work end to end: uploads of saved rides, download of recent
 * activities into the ride store, splitting and naming of the activity list, and the
 * browser-emulation registry value. The constructor points STRAVA_STANDIN_DIR at a temp folder and
 * clears the static API key table. Dispose undoes both and deletes the folder, so each test starts
 * with no token and no leftover files. SignedIn writes a settings file with a token valid for an
 * hour, and Ride writes a FIT file into the folder. Upload posts text and polls until the upload
 * is ready or failed.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using Strava.NET.Api;
using Strava.NET.Client;
using Strava.NET.Model;
using Ixtezo.Components.SycleLib;
using Xunit;
using ApiConfiguration = Strava.NET.Client.Configuration;

namespace Ixtezo.Sycle.Tests
{
	public class StravaTests : IDisposable
	{
		/// <summary>
		/// Status text that ends the polling in Upload; any status containing "error" ends it too.
		/// </summary>
		const string Ready = "Your activity is ready.";
		/// <summary>
		/// Ride writes its files here, and the upload records are read back from its uploads
		/// subfolder.
		/// </summary>
		readonly string mFolder = Path.Combine(Path.GetTempPath(), "StravaStandInTests");

		public StravaTests()
		{
			Environment.SetEnvironmentVariable("STRAVA_STANDIN_DIR", mFolder);
			// ApiKey is static, so a token set by one test (GetLatestRides sets access_token)
			// would otherwise carry into the next.
			ApiConfiguration.ApiKey.Clear();
		}

		public void Dispose()
		{
			ApiConfiguration.ApiKey.Clear();
			Environment.SetEnvironmentVariable("STRAVA_STANDIN_DIR", null);
			if (Directory.Exists(mFolder))
			{
				Directory.Delete(mFolder, true);
			}
		}

		// As Form1.UploadFile: upload, then poll until the activity is ready.
		static Upload Upload(string text, string dataType, string name = "Hill", string trainer = "0")
		{
			var uploadApi = new UploadsApi();
			var upload = uploadApi.CreateUpload(new MemoryStream(Encoding.GetEncoding(28591).GetBytes(text)), name, "", trainer, "0", dataType, "virtualride", "12345");
			// At most 15 polls after the first response; if the status is neither ready nor an
			// error by then, the last upload is returned as is and the caller's asserts decide.
			for (int tries = 0; tries < 15 && upload.Status != Ready && !upload.Status.Contains("error"); tries++)
			{
				upload = uploadApi.GetUploadById(upload.Id);
			}
			return upload;
		}

		// The settings an earlier sign-in left: Strava on, automatic authentication, tokens valid for an hour.
		static void SignedIn(string rideStore, long lastEpoch)
		{
			Settings.Reset();
			// ExpiresAt is now plus 3600 s, matching ExpiresIn, so the token reads as unexpired;
			// LastEpoch is in Unix seconds, and RideStore is where downloads are saved.
			File.WriteAllText(Configuration.FileName, string.Format("<Sycle.Configuration><Strava><UseStrava>True</UseStrava><AutomaticAuthentication>True</AutomaticAuthentication>"
				+ "<AccessToken>access</AccessToken><RefreshToken>refresh</RefreshToken><ExpiresIn>3600</ExpiresIn><ExpiresAt>{0}</ExpiresAt><LastEpoch>{1}</LastEpoch></Strava>"
				+ "<Folders><RideStore>{2}</RideStore></Folders></Sycle.Configuration>", DateTimeOffset.UtcNow.ToUnixTimeSeconds() + 3600, lastEpoch, rideStore));
		}

		// A minute's ride saved as the program saves one, outdoors (with positions) or on the trainer.
		string Ride(string name, DateTime start, bool outdoors)
		{
			var fit = new FitFileData();
			// Records every 5 s from 0 to 60 s inclusive, 13 in all; outdoors the latitude rises
			// 0.0001 degree a record at a fixed longitude, and the value after the position grows
			// by 40 a record (i * 8).
			for (int i = 0; i <= 60; i += 5)
			{
				fit.AddRecord(start.AddSeconds(i), outdoors ? new PositionHelper.Position(PositionHelper.FromDegreesToSemiCircle(59.3 + i * 0.0001), PositionHelper.FromDegreesToSemiCircle(18.05)) : null, i * 8, 8, 90, 130, 200, 20);
			}
			// CreateDirectory returns the folder whether or not it already exists, so repeated
			// calls are harmless.
			string file = Path.Combine(Directory.CreateDirectory(mFolder).FullName, name + ".fit");
			fit.SaveActivity(file, start, start.AddSeconds(60));
			return file;
		}

		[Fact]
		public void EachUploadTypeInOneSessionBecomesItsActivityAndItsGpxIsRemoved()
		{
			SignedIn(mFolder, 0);
			var types = new[] { StravaConfiguration.Type.ReRideActivity, StravaConfiguration.Type.SimulatedGradeActivity, StravaConfiguration.Type.Workout, StravaConfiguration.Type.Ride };
			// UploadToStrava is private, so it is reached by reflection with the form as the
			// instance.
			var upload = typeof(Form1).GetMethod("UploadToStrava", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
			using (var form = new Form1())
			{
				// As the menu entries, Training and ReRide call it after a ride is saved.
				for (int i = 0; i < types.Length; i++)
				{
					// Each ride starts on its own day, named after its upload type; only the
					// third, the Workout, is built without positions (i != 2).
					upload.Invoke(form, new object[] { types[i], Ride(types[i].ToString(), new DateTime(2021, 5, 1 + i, 12, 0, 0, DateTimeKind.Utc), i != 2) });
				}
				// In simulation nothing is uploaded.
				Utils.Simulation = true;
				// With the static Utils.Simulation flag set, this call must add no activity, which
				// the four-name list below confirms; the flag is cleared at once.
				upload.Invoke(form, new object[] { StravaConfiguration.Type.Ride, Ride("Simulated", new DateTime(2021, 5, 9, 12, 0, 0, DateTimeKind.Utc), true) });
				Utils.Simulation = false;
			}
			// Reads up to 10 of the athlete's activities as raw JSON; each expected entry is the
			// ride's name followed by the activity type its upload type maps to.
			var activities = JArray.Parse(new ActivitiesApi().GetLoggedInAthleteActivitiesEx(null, 0, null, 10));
			Assert.Equal(new[] { "ReRideActivity VirtualRide", "SimulatedGradeActivity VirtualRide", "Workout Workout", "Ride Ride" }, activities.Select(a => a["name"] + " " + a["type"]));
			var dataTypes = Directory.GetFiles(Path.Combine(mFolder, "uploads"), "*.json").OrderBy(f => f).Select(f => (string)JObject.Parse(File.ReadAllText(f))["data_type"]);
			// Two of the four uploads went up as GPX, and the GPX files written for them must be
			// gone from the folder afterwards.
			Assert.Equal(new[] { "fit", "gpx", "gpx", "fit" }, dataTypes);
			Assert.Empty(Directory.GetFiles(mFolder, "*.gpx"));
		}

		[Fact]
		public void GetLatestRidesSavesTheRidesAfterTheLastDownloadAndTheNextRunNone()
		{
			string store = Path.Combine(mFolder, "Rides");
			// LastEpoch falls between the "before" ride and the later ones, so only rides that end
			// after it are expected to be saved.
			SignedIn(store, new DateTimeOffset(2021, 6, 1, 12, 0, 0, TimeSpan.Zero).ToUnixTimeSeconds());
			// Upload calls the API directly rather than through the form, so the token is set on
			// the client configuration here.
			ApiConfiguration.ApiKey["access_token"] = "token";
			DateTime trainerStart = new DateTime(2021, 6, 3, 12, 0, 0, DateTimeKind.Utc);
			Upload(File.ReadAllText(Ride("before", new DateTime(2021, 5, 31, 12, 0, 0, DateTimeKind.Utc), true), Encoding.GetEncoding(28591)), "fit", "Before");
			Upload(File.ReadAllText(Ride("hill", new DateTime(2021, 6, 2, 12, 0, 0, DateTimeKind.Utc), true), Encoding.GetEncoding(28591)), "fit", "Hill {repeats}");
			// Indoors without a speed sensor: the service keeps no distance or speed streams.
			Upload("<gpx><trk><trkseg><trkpt><time>2021-06-02T18:00:00Z</time><hr>120</hr></trkpt><trkpt><time>2021-06-02T18:01:00Z</time><hr>130</hr></trkpt></trkseg></trk></gpx>", "gpx", "Heart", "1");
			// Trainer uploads ("1") are expected under TrainerRides and outdoor ones under
			// RealRides, each in a year and month folder.
			Upload(File.ReadAllText(Ride("trainer", trainerStart, false), Encoding.GetEncoding(28591)), "fit", "Trainer", "1");
			// A file of that name is there already: it is kept.
			Directory.CreateDirectory(Path.Combine(store, "TrainerRides", "2021", "06 Jun"));
			// An empty file under the name the Trainer activity would get makes the download save
			// it as " - Copy (1)" and leave the existing file alone.
			File.WriteAllText(Path.Combine(store, "TrainerRides", "2021", "06 Jun", "2021-06-03 - Trainer.fit"), "");
			using (var form = new Form1())
			{
				form.OnGetLatestActivities(null, EventArgs.Empty);
				// The second run must find nothing after the advanced LastEpoch, so no further
				// copies appear in the listing.
				form.OnGetLatestActivities(null, EventArgs.Empty);
			}
			// Paths relative to the store, sorted; Before is absent because it ended before
			// LastEpoch.
			var files = Directory.GetFiles(store, "*.fit", SearchOption.AllDirectories).Select(f => f.Substring(store.Length + 1)).OrderBy(f => f);
			Assert.Equal(new[] { "RealRides/2021/06 Jun/2021-06-02 - Hill {repeats}.fit", "TrainerRides/2021/06 Jun/2021-06-02 - Heart.fit",
				"TrainerRides/2021/06 Jun/2021-06-03 - Trainer - Copy (1).fit", "TrainerRides/2021/06 Jun/2021-06-03 - Trainer.fit" }, files);
			// Reloads settings from the saved file, so the assert sees the LastEpoch the download
			// wrote: the trainer ride's start plus its 60 s.
			Settings.Reset(keepFile: true);
			Assert.Equal(new DateTimeOffset(trainerStart.AddSeconds(60)).ToUnixTimeSeconds(), StravaConfiguration.GetConfiguration().LastEpoch.TotalSeconds);
		}

		[Fact]
		public void SplitJsonTextKeepsBracesAndQuotesInNamesAndActivitiesNameTheirFiles()
		{
			// The activity list as the service writes it, names escaped.
			var names = new[] { "Tyre 28\" {new}", "2021-03-02 - Up/Down \"{\" }", "Core \\" };
			// Three activities whose names hold quotes, braces and a backslash, which the split
			// must not take as JSON structure; the third is a Workout, all are marked trainer.
			var list = new JArray(names.Select((n, i) => new JObject { ["resource_state"] = 2, ["name"] = n, ["athlete"] = new JObject { ["id"] = 7 },
				["type"] = i == 2 ? "Workout" : "VirtualRide", ["id"] = i + 1, ["start_date_local"] = "2021-03-02T17:00:00Z", ["trainer"] = true }));
			string[] elements;
			using (var form = new Form1())
			{
				elements = form.SplitJsonText(list.ToString(Newtonsoft.Json.Formatting.None));
			}
			// Each element parses on its own and keeps its name unchanged.
			Assert.Equal(names, elements.Select(e => (string)JObject.Parse(e)["name"]));
			var activities = elements.Select(e => new Activity(e)).ToArray();
			// The date is put before a name that doesn't start with it; what can't be in a file name becomes '_'.
			Assert.Equal(new[] { "2021-03-02 - Tyre 28_ {new}.fit", "2021-03-02 - Up_Down _{_ }.fit", "2021-03-02 - Core __.fit" }, activities.Select(a => a.mFileName));
			// Ride is true for the VirtualRide entries and false for the Workout.
			Assert.Equal(new[] { true, true, false }, activities.Select(a => a.Ride));
		}

		[Fact]
		public void BrowserEmulationIsSetForThisProgram()
		{
			string program = Path.GetFileName(Application.ExecutablePath);
			using (RegistryKey key = Registry.CurrentUser.CreateSubKey(WBEmulator.Key))
			{
				// The value for this executable is removed first so the check starts from unset;
				// passing false makes DeleteValue not throw when the value is absent.
				key.DeleteValue(program, false);
			}
			Assert.False(WBEmulator.IsBrowserEmulationSet());
			WBEmulator.SetBrowserEmulationVersion();
			Assert.True(WBEmulator.IsBrowserEmulationSet());
			using (RegistryKey key = Registry.CurrentUser.OpenSubKey(WBEmulator.Key, true))
			{
				// The stored value must be 11000, and it is deleted again so the user's registry
				// is left without it.
				Assert.Equal(11000, key.GetValue(program));
				key.DeleteValue(program);
			}
		}
	}
}
