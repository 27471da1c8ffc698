using System;
using System.Collections.Generic;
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
		const string Ready = "Your activity is ready.";
		static readonly string Gpx = "<?xml version=\"1.0\"?><gpx version=\"1.1\" xmlns=\"http://www.topografix.com/GPX/1/1\" xmlns:gpxtpx=\"http://www.garmin.com/xmlschemas/TrackPointExtension/v1\"><trk><name>In the file</name><trkseg>"
			+ Point(59.3, 0, 10, 200, 120, 80) + Point(59.3001, 1, 11, 210, 121, 81) + Point(59.3003, 3, 12, 220, 122, 82) + "</trkseg></trk></gpx>";
		readonly string mFolder = Path.Combine(Path.GetTempPath(), "StravaStandInTests");

		static string Point(double lat, int second, int ele, int power, int hr, int cad)
		{
			return string.Format(System.Globalization.CultureInfo.InvariantCulture, "<trkpt lat=\"{0}\" lon=\"18.05\"><ele>{1}</ele><time>2021-03-02T17:00:0{2}Z</time>"
				+ "<extensions><power>{3}</power><gpxtpx:TrackPointExtension><gpxtpx:hr>{4}</gpxtpx:hr><gpxtpx:cad>{5}</gpxtpx:cad></gpxtpx:TrackPointExtension></extensions></trkpt>",
				lat, ele, second, power, hr, cad);
		}

		public StravaTests()
		{
			Environment.SetEnvironmentVariable("STRAVA_STANDIN_DIR", mFolder);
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
			for (int tries = 0; tries < 15 && upload.Status != Ready && !upload.Status.Contains("error"); tries++)
			{
				upload = uploadApi.GetUploadById(upload.Id);
			}
			return upload;
		}

		[Fact]
		public void DownloadedActivitiesAreSavedAsFitFilesOfTheUploadedPoints()
		{
			Settings.Reset();
			string store = Path.Combine(mFolder, "Rides");
			var xml = new System.Xml.XmlDocument();
			xml.Load(Configuration.FileName);
			xml.FirstChild.AppendChild(xml.CreateElement("Folders")).AppendChild(xml.CreateElement("RideStore")).InnerText = store;
			xml.Save(Configuration.FileName);
			ApiConfiguration.ApiKey.Add("access_token", "token");

			Assert.Equal(Ready, Upload(Gpx, "gpx").Status);
			var fit = new FitFileData();
			DateTime start = new DateTime(2021, 4, 5, 6, 0, 0, DateTimeKind.Utc);
			fit.AddRecord(start, new PositionHelper.Position(PositionHelper.FromDegreesToSemiCircle(59.3), PositionHelper.FromDegreesToSemiCircle(18.05)), 0, 5, 90, 130, 250, 20);
			fit.AddRecord(start.AddSeconds(2), new PositionHelper.Position(PositionHelper.FromDegreesToSemiCircle(59.3001), PositionHelper.FromDegreesToSemiCircle(18.05)), 11.1f, 5.5f, 91, 131, 251, 21);
			string fitFile = Path.Combine(mFolder, "ride.fit");
			Directory.CreateDirectory(mFolder);
			fit.SaveActivity(fitFile, start, start.AddSeconds(2));
			Assert.Equal(Ready, Upload(File.ReadAllText(fitFile, Encoding.GetEncoding(28591)), "fit", "Trainer ride", "1").Status);

			// As StravaDownloadProgress.Download: the activities after the last epoch, 10 a page.
			int after = (int)new DateTimeOffset(2021, 3, 2, 17, 0, 0, TimeSpan.Zero).ToUnixTimeSeconds() - 1;
			string data = new ActivitiesApi().GetLoggedInAthleteActivitiesEx(null, after, null, 10);
			var saved = new List<string>();
			foreach (var element in JArray.Parse(data))
			{
				var activity = new Activity(element.ToString(Newtonsoft.Json.Formatting.None));
				Assert.True(activity.Ride);
				activity.GetDetails();
				saved.Add(activity.SaveFile());
			}
			Assert.Equal(new[] { "2021-03-02 - Hill.fit", "2021-04-05 - Trainer ride.fit" }, saved);

			var gpxPoints = FitFileDataReader.ProcessFile(Path.Combine(store, "RealRides", "2021", "03 Mar", saved[0]));
			Assert.Equal(new[] { 120, 121, 122 }, gpxPoints.Select(p => (int)p.HeartRate));
			Assert.Equal(new[] { 200, 210, 220 }, gpxPoints.Select(p => (int)p.Power));
			Assert.Equal(59.3003, PositionHelper.FromSemiCircleToDegrees(gpxPoints[2].Latitude), 4);
			var fitPoints = FitFileDataReader.ProcessFile(Path.Combine(store, "TrainerRides", "2021", "04 Apr", saved[1]));
			Assert.Equal(new[] { 90, 91 }, fitPoints.Select(p => (int)p.Cadence));
			Assert.Equal(21, fitPoints[1].Altitude, 1);
			Assert.Equal(11.1, fitPoints[1].Distance, 1);
			// The last download time is the end of the last ride saved.
			Assert.Equal(new DateTimeOffset(start.AddSeconds(2)).ToUnixTimeSeconds(), StravaConfiguration.GetConfiguration().LastEpoch.TotalSeconds);
		}

		// The settings an earlier sign-in left: Strava on, automatic authentication, tokens valid for an hour.
		static void SignedIn(string rideStore, long lastEpoch)
		{
			Settings.Reset();
			File.WriteAllText(Configuration.FileName, string.Format("<Sycle.Configuration><Strava><UseStrava>True</UseStrava><AutomaticAuthentication>True</AutomaticAuthentication>"
				+ "<AccessToken>access</AccessToken><RefreshToken>refresh</RefreshToken><ExpiresIn>3600</ExpiresIn><ExpiresAt>{0}</ExpiresAt><LastEpoch>{1}</LastEpoch></Strava>"
				+ "<Folders><RideStore>{2}</RideStore></Folders></Sycle.Configuration>", DateTimeOffset.UtcNow.ToUnixTimeSeconds() + 3600, lastEpoch, rideStore));
		}

		// A minute's ride saved as the program saves one, outdoors (with positions) or on the trainer.
		string Ride(string name, DateTime start, bool outdoors)
		{
			var fit = new FitFileData();
			for (int i = 0; i <= 60; i += 5)
			{
				fit.AddRecord(start.AddSeconds(i), outdoors ? new PositionHelper.Position(PositionHelper.FromDegreesToSemiCircle(59.3 + i * 0.0001), PositionHelper.FromDegreesToSemiCircle(18.05)) : null, i * 8, 8, 90, 130, 200, 20);
			}
			string file = Path.Combine(Directory.CreateDirectory(mFolder).FullName, name + ".fit");
			fit.SaveActivity(file, start, start.AddSeconds(60));
			return file;
		}

		[Fact]
		public void EachUploadTypeInOneSessionBecomesItsActivityAndItsGpxIsRemoved()
		{
			SignedIn(mFolder, 0);
			var types = new[] { StravaConfiguration.Type.ReRideActivity, StravaConfiguration.Type.SimulatedGradeActivity, StravaConfiguration.Type.Workout, StravaConfiguration.Type.Ride };
			var upload = typeof(Form1).GetMethod("UploadToStrava", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
			using (var form = new Form1())
			{
				// As the menu entries, Training and ReRide call it after a ride is saved.
				for (int i = 0; i < types.Length; i++)
				{
					upload.Invoke(form, new object[] { types[i], Ride(types[i].ToString(), new DateTime(2021, 5, 1 + i, 12, 0, 0, DateTimeKind.Utc), i != 2) });
				}
				// In simulation nothing is uploaded.
				Utils.Simulation = true;
				upload.Invoke(form, new object[] { StravaConfiguration.Type.Ride, Ride("Simulated", new DateTime(2021, 5, 9, 12, 0, 0, DateTimeKind.Utc), true) });
				Utils.Simulation = false;
			}
			var activities = JArray.Parse(new ActivitiesApi().GetLoggedInAthleteActivitiesEx(null, 0, null, 10));
			Assert.Equal(new[] { "ReRideActivity VirtualRide", "SimulatedGradeActivity VirtualRide", "Workout Workout", "Ride Ride" }, activities.Select(a => a["name"] + " " + a["type"]));
			var dataTypes = Directory.GetFiles(Path.Combine(mFolder, "uploads"), "*.json").OrderBy(f => f).Select(f => (string)JObject.Parse(File.ReadAllText(f))["data_type"]);
			Assert.Equal(new[] { "fit", "gpx", "gpx", "fit" }, dataTypes);
			Assert.Empty(Directory.GetFiles(mFolder, "*.gpx"));
		}

		[Fact]
		public void GetLatestRidesSavesTheRidesAfterTheLastDownloadAndTheNextRunNone()
		{
			string store = Path.Combine(mFolder, "Rides");
			SignedIn(store, new DateTimeOffset(2021, 6, 1, 12, 0, 0, TimeSpan.Zero).ToUnixTimeSeconds());
			ApiConfiguration.ApiKey["access_token"] = "token";
			DateTime trainerStart = new DateTime(2021, 6, 3, 12, 0, 0, DateTimeKind.Utc);
			Upload(File.ReadAllText(Ride("before", new DateTime(2021, 5, 31, 12, 0, 0, DateTimeKind.Utc), true), Encoding.GetEncoding(28591)), "fit", "Before");
			Upload(File.ReadAllText(Ride("hill", new DateTime(2021, 6, 2, 12, 0, 0, DateTimeKind.Utc), true), Encoding.GetEncoding(28591)), "fit", "Hill {repeats}");
			Upload(File.ReadAllText(Ride("trainer", trainerStart, false), Encoding.GetEncoding(28591)), "fit", "Trainer", "1");
			// A file of that name is there already: it is kept.
			Directory.CreateDirectory(Path.Combine(store, "TrainerRides", "2021", "06 Jun"));
			File.WriteAllText(Path.Combine(store, "TrainerRides", "2021", "06 Jun", "2021-06-03 - Trainer.fit"), "");
			using (var form = new Form1())
			{
				form.OnGetLatestActivities(null, EventArgs.Empty);
				form.OnGetLatestActivities(null, EventArgs.Empty);
			}
			var files = Directory.GetFiles(store, "*.fit", SearchOption.AllDirectories).Select(f => f.Substring(store.Length + 1)).OrderBy(f => f);
			Assert.Equal(new[] { "RealRides/2021/06 Jun/2021-06-02 - Hill {repeats}.fit", "TrainerRides/2021/06 Jun/2021-06-03 - Trainer - Copy (1).fit",
				"TrainerRides/2021/06 Jun/2021-06-03 - Trainer.fit" }, files);
			Settings.Reset(keepFile: true);
			Assert.Equal(new DateTimeOffset(trainerStart.AddSeconds(60)).ToUnixTimeSeconds(), StravaConfiguration.GetConfiguration().LastEpoch.TotalSeconds);
		}

		[Fact]
		public void SplitJsonTextKeepsBracesAndQuotesInNamesAndActivitiesNameTheirFiles()
		{
			// The activity list as the service writes it, names escaped.
			var names = new[] { "Tyre 28\" {new}", "2021-03-02 - Up/Down \"{\" }", "Core \\" };
			var list = new JArray(names.Select((n, i) => new JObject { ["resource_state"] = 2, ["name"] = n, ["athlete"] = new JObject { ["id"] = 7 },
				["type"] = i == 2 ? "Workout" : "VirtualRide", ["id"] = i + 1, ["start_date_local"] = "2021-03-02T17:00:00Z", ["trainer"] = true }));
			string[] elements;
			using (var form = new Form1())
			{
				elements = form.SplitJsonText(list.ToString(Newtonsoft.Json.Formatting.None));
			}
			Assert.Equal(names, elements.Select(e => (string)JObject.Parse(e)["name"]));
			var activities = elements.Select(e => new Activity(e)).ToArray();
			// The date is put before a name that doesn't start with it; what can't be in a file name becomes '_'.
			Assert.Equal(new[] { "2021-03-02 - Tyre 28_ {new}.fit", "2021-03-02 - Up_Down _{_ }.fit", "2021-03-02 - Core __.fit" }, activities.Select(a => a.mFileName));
			Assert.Equal(new[] { true, true, false }, activities.Select(a => a.Ride));
		}

		[Fact]
		public void CallsWithoutAccessTokenAndFilesNeitherGpxNorFitFail()
		{
			var refused = Assert.Throws<ApiException>(() => Upload(Gpx, "gpx"));
			Assert.Equal(401, refused.ErrorCode);
			ApiConfiguration.ApiKey.Add("access_token", "");
			Assert.Equal(401, Assert.Throws<ApiException>(() => new ActivitiesApi().GetLoggedInAthleteActivitiesEx(null, 0, null, 10)).ErrorCode);

			ApiConfiguration.ApiKey["access_token"] = "token";
			Assert.Equal("There was an error processing your activity.", Upload("Ride notes", "txt").Status);
			Assert.Equal("There was an error processing your activity.", Upload("Ride notes", "fit").Status);
			Assert.Equal("[]", new ActivitiesApi().GetLoggedInAthleteActivitiesEx(null, 0, null, 10));
		}

		[Fact]
		public void BrowserEmulationIsSetForThisProgram()
		{
			string program = Path.GetFileName(Application.ExecutablePath);
			using (RegistryKey key = Registry.CurrentUser.CreateSubKey(WBEmulator.Key))
			{
				key.DeleteValue(program, false);
			}
			Assert.False(WBEmulator.IsBrowserEmulationSet());
			Assert.True(WBEmulator.SetBrowserEmulationVersion());
			Assert.True(WBEmulator.IsBrowserEmulationSet());
			using (RegistryKey key = Registry.CurrentUser.OpenSubKey(WBEmulator.Key, true))
			{
				Assert.Equal(11000, key.GetValue(program));
				key.DeleteValue(program);
			}
		}
	}
}
