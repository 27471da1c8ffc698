/*
 * Drives the settings dialog on screen and checks what each configuration class reads back
 * afterwards. Run changes one value on every page and closes the dialog with OK or Cancel. The
 * tests then read the settings again after Settings.Reset(keepFile: true) and compare them with
 * the new values or the defaults. The constructor resets the settings, so each test starts from
 * the defaults the cancel test lists: FTP 150, minimum grade -20, Zone2 at 75 percent, Zone6
 * purple, workout ratio 1 and Strava off.
 */
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace Ixtezo.Sycle.Tests
{
	public class ConfigurationTests
	{
		public ConfigurationTests()
		{
			Settings.Reset();
		}

		/// <summary>
		/// Opens the dialog as Form1 does, changes a value on each page and closes it with button.
		/// </summary>
		static void Run(bool riding, bool ok)
		{
			using (var dialog = new Configuration() { Riding = riding })
			{
				dialog.Show();
				// Finds the Zone6 row's label by its control name mText and checks that it reads
				// Zone6 before any value is changed.
				Assert.Equal("Zone6", Window.Get<Label>(dialog.mPowerZones.mZone6, "mText").Text);
				dialog.mFtp.Value = 280;
				dialog.mMinimumGrade.Value = -12.5m;
				dialog.mPowerZones.mZone2.mPercent.Value = 77;
				dialog.mHeartZones.mZone6.mColor.BackColor = Color.FromArgb(255, 1, 2, 3);
				dialog.mHeartZones.mRRInterval.Checked = true;
				// The 80 typed into this box is read back as a ratio of 0.8.
				dialog.mWorkout.mDistanceRatio.Value = 80;
				dialog.mStrava.mUseStravaCB.Checked = true;
				dialog.mStrava.mAutomaticAuthentication.Checked = true;
				(ok ? dialog.mOK : dialog.mCancel).PerformClick();
				Assert.Equal(ok ? DialogResult.OK : DialogResult.Cancel, dialog.DialogResult);
			}
		}

		[Fact]
		public void OkSavesEveryPage()
		{
			Run(false, true);

			// The settings are read again with the file kept, so the checks below see what OK
			// saved.
			Settings.Reset(keepFile: true);
			var user = UserConfiguration.GetConfiguration();
			Assert.Equal(280, user.mFtp);
			Assert.Equal(-12.5f, user.mMinimumGrade);
			Assert.Equal(20f, user.mMaximumGrade);
			// Boxes left as shown (in pounds here) keep their exact values.
			Assert.Equal(68f, user.mUserWeight);
			Assert.Equal(2096f, user.mWheelCircumference);
			var power = PowerZoneConfiguration.GetConfiguration();
			Assert.Equal(77, power.mZones[(int)Zone.Zone2].mMaximumPercent);
			// Zone6 was not touched and reads -1, while Zone2 took the 77 typed on the power page.
			Assert.Equal(-1, power.mZones[(int)Zone.Zone6].mMaximumPercent);
			Assert.Equal(Color.FromArgb(255, 1, 2, 3).ToArgb(), HeartRateZoneConfiguration.GetConfiguration().mZones[(int)Zone.Zone6].mColor.ToArgb());
			Assert.True(UIConfiguration.GetConfiguration().mShowRRInterval);
			Assert.Equal(0.8f, WorkoutConfiguration.GetConfiguration().mRatio);
			Assert.True(StravaConfiguration.GetConfiguration().mUseStrava);
			Assert.True(StravaConfiguration.GetConfiguration().mAutomaticAuthentication);
		}

		[Fact]
		public void CancelKeepsEverything()
		{
			// Constructing and disposing a dialog leaves a configuration file for ReadAllText to
			// read. Comparing the file after Run shows that Cancel wrote nothing.
			new Configuration().Dispose();
			string before = File.ReadAllText(Configuration.FileName);

			Run(false, false);

			Assert.Equal(before, File.ReadAllText(Configuration.FileName));
			Assert.Equal(150, UserConfiguration.GetConfiguration().mFtp);
			Assert.Equal(-20f, UserConfiguration.GetConfiguration().mMinimumGrade);
			Assert.Equal(75, PowerZoneConfiguration.GetConfiguration().mZones[(int)Zone.Zone2].mMaximumPercent);
			Assert.Equal(Color.Purple, HeartRateZoneConfiguration.GetConfiguration().mZones[(int)Zone.Zone6].mColor);
			Assert.False(UIConfiguration.GetConfiguration().mShowRRInterval);
			Assert.Equal(1f, WorkoutConfiguration.GetConfiguration().mRatio);
			Assert.False(StravaConfiguration.GetConfiguration().mUseStrava);
		}

		[Fact]
		public void WhileRidingTheRideSettingsAreLockedAndKept()
		{
			// With Riding set, FTP, minimum grade and the workout ratio keep their defaults even
			// though OK was clicked. The Zone2 and Strava changes are still saved.
			Run(true, true);

			Settings.Reset(keepFile: true);
			Assert.Equal(150, UserConfiguration.GetConfiguration().mFtp);
			Assert.Equal(-20f, UserConfiguration.GetConfiguration().mMinimumGrade);
			Assert.Equal(1f, WorkoutConfiguration.GetConfiguration().mRatio);
			Assert.Equal(77, PowerZoneConfiguration.GetConfiguration().mZones[(int)Zone.Zone2].mMaximumPercent);
			Assert.True(StravaConfiguration.GetConfiguration().mUseStrava);
		}

		[Fact]
		public void RiderPageShowsAndTakesTheChosenUnits()
		{
			using (var dialog = new Configuration())
			{
				dialog.Show();
				// A first start is imperial: 68 kg and 2096 mm are shown in pounds and inches.
				Assert.Equal(149.9m, dialog.mWeight.Value);
				Assert.Equal(82.5m, dialog.mWheelCircumference.Value);
				dialog.mWeight.Value = 154.3m;
				dialog.mBikeWeight.Value = 20m;

				// Switching to metric converts the shown values: 154.3 lb / 2.20462 gives 70.0 kg
				// and 20 lb gives 9.1 kg. The wheel shows the stored 2096.0 mm, not 82.5 × 25.4 =
				// 2095.5.
				dialog.mMetric.PerformClick();
				Assert.Equal(70.0m, dialog.mWeight.Value);
				Assert.Equal(9.1m, dialog.mBikeWeight.Value);
				Assert.Equal(2096.0m, dialog.mWheelCircumference.Value);
				dialog.mHeight.Value = 175m;
				dialog.mImperial.PerformClick();
				// 175 cm / 2.54 = 68.897 in, shown as 68.9.
				Assert.Equal(68.9m, dialog.mHeight.Value);
				dialog.mOK.PerformClick();
			}

			Settings.Reset(keepFile: true);
			var user = UserConfiguration.GetConfiguration();
			Assert.False(UserConfiguration.mMetric);
			// The typed 154.3 lb is kept as 69.99 kg and the typed 20 lb as 9.07 kg. Height keeps
			// the exact 175 because its box was left as shown after the switch back. Metric is off
			// because imperial was the last choice.
			Assert.Equal(69.99f, user.mUserWeight);
			Assert.Equal(9.07f, user.mBikeWeight);
			Assert.Equal(175f, user.mUserHeight);
			Assert.Equal(2096f, user.mWheelCircumference);
		}
	}
}
