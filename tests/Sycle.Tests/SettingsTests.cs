/*
 * Checks how the configuration file is created, read back and recovered, and how UnixEpochTime
 * converts. Each fact starts from Settings.Reset, which deletes the file and drops every cached
 * configuration singleton. Reset(keepFile: true) then drops only the singletons, so the next
 * getter reads what an earlier step wrote, as after a restart. Every fact shares one settings file
 * beside the entry assembly, so the assembly attribute turns off parallel test runs.
 */
using System;
using System.IO;
using System.Xml;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Ixtezo.Sycle.Tests
{
	public class SettingsTests
	{
		public SettingsTests()
		{
			// xUnit builds a new instance for each fact, so every fact begins with no file and no
			// cached section.
			Settings.Reset();
		}

		[Fact]
		public void FirstStartCreatesTheFileWithEveryNodeAndDefaults()
		{
			// With the file deleted IsValid reports false; once the getters below have written the
			// file and the singletons are dropped, it reports true.
			Assert.False(UserConfiguration.IsValid());
			UIConfiguration.GetConfiguration();
			HeartRateZoneConfiguration.GetConfiguration();
			PowerZoneConfiguration.GetConfiguration();

			var xml = new XmlDocument();
			xml.Load(Configuration.FileName);
			Assert.Equal("Sycle.Configuration", xml.FirstChild.Name);
			Assert.Equal("150", xml.FirstChild.SelectSingleNode("UserConfiguration/Ftp").InnerText);
			Assert.Equal("False", xml.FirstChild.SelectSingleNode("UIConfiguration/ShowRRInterval").InnerText);
			Assert.Equal(6, xml.FirstChild.SelectNodes("HeartRateZones/Zone").Count);
			Assert.Equal(6, xml.FirstChild.SelectNodes("PowerZones/Zone").Count);

			// The singletons are dropped but the file stays, so 128 below comes from disk and not
			// from a cached object.
			Settings.Reset(keepFile: true);
			Assert.True(UserConfiguration.IsValid());
			Assert.Equal(128, UserConfiguration.GetConfiguration().mLTHR);
		}

		[Fact]
		public void ADamagedFileStartsEachPartOverFromItsDefaults()
		{
			const string damaged = "<Sycle.Configuration><UserConfiguration><Ftp>250";
			// For each section, the unclosed XML is written again and only that section's getter
			// runs; the file must then load and hold that node, so each getter recovers the file
			// by itself.
			foreach (var part in new (string node, Func<object> read)[] { ("Strava", StravaConfiguration.GetConfiguration),
				("UserConfiguration", UserConfiguration.GetConfiguration), ("UIConfiguration", UIConfiguration.GetConfiguration),
				("HeartRateZones", HeartRateZoneConfiguration.GetConfiguration), ("PowerZones", PowerZoneConfiguration.GetConfiguration),
				("Workout", WorkoutConfiguration.GetConfiguration) })
			{
				File.WriteAllText(Configuration.FileName, damaged);
				part.read();
				var xml = new XmlDocument();
				xml.Load(Configuration.FileName);
				Assert.NotNull(xml.FirstChild.SelectSingleNode(part.node));
			}
			// The 250 in the damaged text is not kept; Ftp is back at its default of 150.
			Assert.Equal(150, UserConfiguration.GetConfiguration().mFtp);

			// Nothing is paired yet, as in a new process.
			PairDevices.mCadencePairingInfo = PairDevices.mHrmPairingInfo = PairDevices.mFitnessEquipPairingInfo = null;
			// TypeInitializer is null when there is no static constructor, hence the
			// null-conditional call.
			typeof(PairDevices).TypeInitializer?.Invoke(null, null);
			File.WriteAllText(Configuration.FileName, damaged);
			// Reading pairings from the damaged file reports failure.
			Assert.False(PairDevices.ReadPairingData());
		}

		[Fact]
		public void MissingOrZeroLthrFollowsTheMaximumHeartRate()
		{
			// Writes the defaults so the nodes below exist to edit.
			UserConfiguration.GetConfiguration();
			var xml = new XmlDocument();
			xml.Load(Configuration.FileName);
			var user = xml.FirstChild.SelectSingleNode("UserConfiguration");
			user.SelectSingleNode("MaxHeartRate").InnerText = "190";
			user.SelectSingleNode("LTHR").InnerText = "0";
			xml.Save(Configuration.FileName);

			// A zero LTHR is replaced by a value taken from MaxHeartRate 190, here 162.
			Settings.Reset(keepFile: true);
			Assert.Equal(162, UserConfiguration.GetConfiguration().mLTHR);

			// With LTHR missing and MaxHeartRate zero, both fall back to the same 150 and 128 seen
			// on first start.
			user.RemoveChild(user.SelectSingleNode("LTHR"));
			user.SelectSingleNode("MaxHeartRate").InnerText = "0";
			xml.Save(Configuration.FileName);
			Settings.Reset(keepFile: true);
			Assert.Equal(150, UserConfiguration.GetConfiguration().mMaxHeartRate);
			Assert.Equal(128, UserConfiguration.GetConfiguration().mLTHR);
		}

		[Fact]
		public void ZoneAboveEveryLimitHasNoRangeAndTheTopColour()
		{
			var power = PowerZoneConfiguration.GetConfiguration();
			ushort min, max;
			// 500 lies above every zone limit, so the range comes out 0 to 0 and the colour is
			// Zone6's.
			power.GetZoneRange(500, out min, out max);
			Assert.Equal(0, min);
			Assert.Equal(0, max);
			Assert.Equal(power.mZones[(int)Zone.Zone6].mColor, power.GetColor(500));
		}

		[Fact]
		public void StravaSettingsFirstStartAndTokensRoundTrip()
		{
			var strava = StravaConfiguration.GetConfiguration();
			Assert.False(strava.mUseStrava);
			Assert.Equal(string.Empty, strava.mClientId);
			Assert.Equal(string.Empty, strava.mClientSecret);

			strava.mAccessToken = "access";
			strava.mRefreshToken = "refresh";
			// Saved, then reread from disk after the reset.
			strava.LastEpoch = new UnixEpochTime(1700000000);
			strava.Save();

			Settings.Reset(keepFile: true);
			strava = StravaConfiguration.GetConfiguration();
			Assert.Equal("access", strava.mAccessToken);
			Assert.Equal("refresh", strava.mRefreshToken);
			Assert.Equal(1700000000, strava.LastEpoch.TotalSeconds);
		}

		[Fact]
		public void UnixEpochTimeConversions()
		{
			// Built from the local time of a UTC instant, so the seconds do not depend on the
			// machine's time zone; DateTime gives back the UTC clock time.
			var time = new UnixEpochTime(new DateTimeOffset(2024, 3, 1, 12, 0, 30, TimeSpan.Zero).LocalDateTime);
			Assert.Equal(1709294430, time.TotalSeconds);
			Assert.Equal(new DateTime(2024, 3, 1, 12, 0, 30), time.DateTime);
			// AddDays changes the instance itself; its return value is not used.
			time.AddDays(2);
			Assert.Equal(new DateTime(2024, 3, 3, 12, 0, 30), time.DateTime);
			// The default value is the Unix epoch.
			Assert.Equal(new DateTime(1970, 1, 1), new UnixEpochTime().DateTime);
		}
	}
}
