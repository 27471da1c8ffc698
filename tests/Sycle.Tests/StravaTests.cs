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
		static Upload Upload(string text, string dataType)
		{
			var uploadApi = new UploadsApi();
			var upload = uploadApi.CreateUpload(new MemoryStream(Encoding.UTF8.GetBytes(text)), "Hill", "", "0", "0", dataType, "virtualride", "12345");
			for (int tries = 0; tries < 15 && upload.Status != Ready && !upload.Status.Contains("error"); tries++)
			{
				upload = uploadApi.GetUploadById(upload.Id);
			}
			return upload;
		}

		[Fact]
		public void UploadedGpxIsListedAfterAnEpochWithItsStreams()
		{
			ApiConfiguration.ApiKey.Add("access_token", "token");
			Assert.Equal(Ready, Upload(Gpx, "gpx").Status);

			// As StravaDownloadProgress.Download: the activities after the last epoch, 10 a page.
			int start = (int)new DateTimeOffset(2021, 3, 2, 17, 0, 0, TimeSpan.Zero).ToUnixTimeSeconds();
			var api = new ActivitiesApi();
			string data = api.GetLoggedInAthleteActivitiesEx(null, start - 1, null, 10);
			Assert.StartsWith("[{\"resource_state\"", data);
			var activity = (JObject)JArray.Parse(data).Single();
			Assert.Equal("Hill", (string)activity["name"]);
			Assert.Equal("VirtualRide", (string)activity["type"]);
			Assert.Contains("\"start_date\":\"2021-03-02T17:00:00Z\"", data);
			Assert.False((bool)activity["trainer"]);
			Assert.Equal(33.4, (double)activity["distance"], 0);
			Assert.Equal("[]", api.GetLoggedInAthleteActivitiesEx(null, start, null, 10));

			var types = new List<string> { "time", "latlng", "distance", "velocity_smooth", "cadence", "heartrate", "watts", "altitude" };
			StreamSet streams = new StreamsApi((ApiClient)null).GetActivityStreams((long)activity["id"], types, true);
			Assert.Equal(new int?[] { 0, 1, 3 }, streams.Time.Data);
			Assert.Equal(59.3001f, streams.Latlng.Data[1][0]);
			Assert.Equal(18.05f, streams.Latlng.Data[1][1]);
			Assert.Equal(new float?[] { 0, 11.1f, 33.4f }, streams.Distance.Data.Select(d => (float?)Math.Round(d.Value, 1)));
			Assert.Equal(11.1f, streams.VelocitySmooth.Data[2].Value, 1);
			Assert.Equal(new float?[] { 10, 11, 12 }, streams.Altitude.Data);
			Assert.Equal(new int?[] { 120, 121, 122 }, streams.Heartrate.Data);
			Assert.Equal(new int?[] { 80, 81, 82 }, streams.Cadence.Data);
			Assert.Equal(new int?[] { 200, 210, 220 }, streams.Watts.Data);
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
