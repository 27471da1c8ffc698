using System;
using System.Drawing;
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
			Settings.Reset();
		}

		[Fact]
		public void FirstStartCreatesTheFileWithEveryNodeAndDefaults()
		{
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

			Settings.Reset(keepFile: true);
			Assert.True(UserConfiguration.IsValid());
			Assert.Equal(128, UserConfiguration.GetConfiguration().mLTHR);
		}

		[Fact]
		public void UserConfigurationRoundTrip()
		{
			var user = UserConfiguration.GetConfiguration();
			UserConfiguration.mMetric = true;
			user.mUserHeight = 175.5f;
			user.mUserWeight = 72.25f;
			user.mBikeWeight = 8.5f;
			user.mFtp = 260;
			user.mMaxHeartRate = 190;
			user.mLTHR = 170;
			user.mWheelCircumference = 2105f;
			user.Save();

			Settings.Reset(keepFile: true);
			user = UserConfiguration.GetConfiguration();
			Assert.True(UserConfiguration.mMetric);
			Assert.Equal(175.5f, user.mUserHeight);
			Assert.Equal(72.25f, user.mUserWeight);
			Assert.Equal(8.5f, user.mBikeWeight);
			Assert.Equal(260, user.mFtp);
			Assert.Equal(190, user.mMaxHeartRate);
			Assert.Equal(170, user.mLTHR);
			Assert.Equal(2105f, user.mWheelCircumference);
		}

		[Fact]
		public void MissingOrZeroLthrFollowsTheMaximumHeartRate()
		{
			UserConfiguration.GetConfiguration();
			var xml = new XmlDocument();
			xml.Load(Configuration.FileName);
			var user = xml.FirstChild.SelectSingleNode("UserConfiguration");
			user.SelectSingleNode("MaxHeartRate").InnerText = "190";
			user.SelectSingleNode("LTHR").InnerText = "0";
			xml.Save(Configuration.FileName);

			Settings.Reset(keepFile: true);
			Assert.Equal(162, UserConfiguration.GetConfiguration().mLTHR);

			user.RemoveChild(user.SelectSingleNode("LTHR"));
			user.SelectSingleNode("MaxHeartRate").InnerText = "0";
			xml.Save(Configuration.FileName);
			Settings.Reset(keepFile: true);
			Assert.Equal(150, UserConfiguration.GetConfiguration().mMaxHeartRate);
			Assert.Equal(128, UserConfiguration.GetConfiguration().mLTHR);
		}

		[Fact]
		public void ZoneConfigurationsRoundTrip()
		{
			var heart = HeartRateZoneConfiguration.GetConfiguration();
			heart.mZones[(int)Zone.Zone2].mMaximumPercent = 72;
			heart.mZones[(int)Zone.Zone2].mColor = Color.FromArgb(255, 1, 2, 3);
			heart.Save();
			var power = PowerZoneConfiguration.GetConfiguration();
			power.mZones[(int)Zone.Zone4].mMaximumPercent = 104;
			power.Save();

			Settings.Reset(keepFile: true);
			heart = HeartRateZoneConfiguration.GetConfiguration();
			Assert.Equal(72, heart.mZones[(int)Zone.Zone2].mMaximumPercent);
			Assert.Equal(Color.FromArgb(255, 1, 2, 3).ToArgb(), heart.mZones[(int)Zone.Zone2].mColor.ToArgb());
			ushort min, max;
			heart.GetZoneRange(71, out min, out max);
			Assert.Equal(61, min);
			Assert.Equal(72, max);
			Assert.Equal(104, PowerZoneConfiguration.GetConfiguration().mZones[(int)Zone.Zone4].mMaximumPercent);
		}

		[Fact]
		public void ZoneAboveEveryLimitHasNoRangeAndTheTopColour()
		{
			var power = PowerZoneConfiguration.GetConfiguration();
			ushort min, max;
			power.GetZoneRange(500, out min, out max);
			Assert.Equal(0, min);
			Assert.Equal(0, max);
			Assert.Equal(power.mZones[(int)Zone.Zone6].mColor, power.GetColor(500));
		}

		[Fact]
		public void UIConfigurationRoundTrip()
		{
			UIConfiguration.GetConfiguration().mShowRRInterval = true;
			UIConfiguration.GetConfiguration().Save();

			Settings.Reset(keepFile: true);
			Assert.True(UIConfiguration.GetConfiguration().mShowRRInterval);
		}

		[Fact]
		public void LastUsedFoldersAreKeptAndDefaultToDocuments()
		{
			string documents = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
			Assert.Equal(documents, Utils.GetLastFitFileLocation());
			Assert.Equal(Path.Combine(documents, "Rides"), Utils.GetLastSavedRideStoreLocation());

			Utils.SetLastFitFileLocation("/tmp/fit");
			Utils.SetLastTrainingFileLocation("/tmp/training");
			Utils.SetLastSavedLogFileLocation("/tmp/log");
			Assert.Equal("/tmp/fit", Utils.GetLastFitFileLocation());
			Assert.Equal("/tmp/training", Utils.GetLastTrainingFileLocation());
			Assert.Equal("/tmp/log", Utils.GetLastSavedLogFileLocation());
		}

		[Fact]
		public void FormatTimeShowsHoursOnlyFromAnHour()
		{
			Assert.Equal("59:59", Utils.FormatTime(3599));
			Assert.Equal("1:01:05", Utils.FormatTime(3665));
		}

		[Fact]
		public void UnixEpochTimeConversions()
		{
			var time = new UnixEpochTime(new DateTimeOffset(2024, 3, 1, 12, 0, 30, TimeSpan.Zero).LocalDateTime);
			Assert.Equal(1709294430, time.TotalSeconds);
			Assert.Equal(new DateTime(2024, 3, 1, 12, 0, 30), time.DateTime);
			time.AddDays(2);
			Assert.Equal(new DateTime(2024, 3, 3, 12, 0, 30), time.DateTime);
			Assert.Equal(new DateTime(1970, 1, 1), new UnixEpochTime().DateTime);
		}
	}
}
