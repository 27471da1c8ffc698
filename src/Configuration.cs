using System;
using System.IO;
using System.Windows.Forms;

namespace Ixtezo.Sycle
{
	/// <summary>
	/// The settings dialog: rider and bike, power zones, heart-rate zones, workout distance ratio
	/// and Strava, one page each. OK saves every page through its own configuration class; Cancel
	/// leaves the settings as they were.
	/// </summary>
	public partial class Configuration : Form
	{
		/// <summary>
		/// The shared settings file in the program's folder. A first use creates it with the empty
		/// root, so that every settings class can add its own node.
		/// </summary>
		public static string FileName
		{
			get
			{
				string fileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Sycle.Configuration.xml");
				if (!File.Exists(fileName))
				{
					File.WriteAllText(fileName, "<Sycle.Configuration />");
				}
				return fileName;
			}
		}

		// From the imperial units shown to the units UserConfiguration keeps: inches to
		// centimetres (height), pounds to kilograms (weights), inches to millimetres (wheel).
		private const decimal CentimetersPerInch = 2.54m;
		private const decimal KilogramsPerPound = 0.45359237m;
		private const decimal MillimetersPerInch = 25.4m;

		private bool mRiding;
		// The units the rider page shows its values in.
		private bool mShownMetric;

		public Configuration()
		{
			InitializeComponent();

			UserConfiguration user = UserConfiguration.GetConfiguration();
			mShownMetric = UserConfiguration.mMetric;
			mMetric.Checked = mShownMetric;
			mImperial.Checked = !mShownMetric;
			ShowRider(user.mUserHeight, user.mUserWeight, user.mBikeWeight, user.mWheelCircumference);
			mFtp.Value = user.mFtp;
			mMaxHeartRate.Value = user.mMaxHeartRate;
			mLTHR.Value = user.mLTHR;
			mMinimumGrade.Value = (decimal)user.mMinimumGrade;
			mMaximumGrade.Value = (decimal)user.mMaximumGrade;

			mPowerZones.SetPowerZones();
			mHeartZones.SetHeartZones();
		}

		/// <summary>
		/// While a ride runs, the rider page and the distance ratio, which the ride reads, are
		/// locked and OK leaves them as they are.
		/// </summary>
		public bool Riding
		{
			get { return mRiding; }
			set
			{
				mRiding = value;
				mRiderPage.Enabled = !value;
				mWorkout.Enabled = !value;
			}
		}

		private void ShowRider(float height, float weight, float bikeWeight, float wheelCircumference)
		{
			ToPage(mHeight, height, CentimetersPerInch);
			ToPage(mWeight, weight, KilogramsPerPound);
			ToPage(mBikeWeight, bikeWeight, KilogramsPerPound);
			ToPage(mWheelCircumference, wheelCircumference, MillimetersPerInch);
			mHeightUnits.Text = mShownMetric ? "cm" : "in";
			mWeightUnits.Text = mShownMetric ? "kg" : "lb";
			mBikeWeightUnits.Text = mWeightUnits.Text;
			mWheelUnits.Text = mShownMetric ? "mm" : "in";
		}

		private decimal ShownValue(NumericUpDown box, float value, decimal factor)
		{
			return Math.Round(mShownMetric ? (decimal)value : (decimal)value / factor, box.DecimalPlaces);
		}

		private void ToPage(NumericUpDown box, float value, decimal factor)
		{
			box.Value = ShownValue(box, value, factor);
			box.Tag = value;
		}

		/// <summary>
		/// A box left as it was shown gives back the exact value it was shown from, so that the
		/// rounding to the page's decimals changes nothing that was not entered.
		/// </summary>
		private float FromPage(NumericUpDown box, decimal factor)
		{
			if (box.Value == ShownValue(box, (float)box.Tag, factor))
			{
				return (float)box.Tag;
			}
			return (float)(mShownMetric ? box.Value : box.Value * factor);
		}

		/// <summary>
		/// Both radio buttons report a change of units; the boxes are converted once.
		/// </summary>
		private void OnUnitsChanged(object sender, EventArgs e)
		{
			if (mMetric.Checked != mShownMetric)
			{
				float height = FromPage(mHeight, CentimetersPerInch);
				float weight = FromPage(mWeight, KilogramsPerPound);
				float bikeWeight = FromPage(mBikeWeight, KilogramsPerPound);
				float wheelCircumference = FromPage(mWheelCircumference, MillimetersPerInch);
				mShownMetric = mMetric.Checked;
				ShowRider(height, weight, bikeWeight, wheelCircumference);
			}
		}

		private static void TakeZones(PowerZoneSettings page, ZoneDefinition[] zones)
		{
			PowerZoneSetting[] rows = { page.mZone1, page.mZone2, page.mZone3, page.mZone4, page.mZone5, page.mZone6 };
			for (int i = 0; i < rows.Length; i++)
			{
				// The open top zone's row holds -1 and keeps it.
				if (rows[i].mPercent.Value >= 0)
				{
					zones[i].mMaximumPercent = (int)rows[i].mPercent.Value;
				}
				zones[i].mColor = rows[i].mColor.BackColor;
			}
		}

		private void OnOk(object sender, EventArgs e)
		{
			if (!mRiding)
			{
				UserConfiguration user = UserConfiguration.GetConfiguration();
				user.mUserHeight = FromPage(mHeight, CentimetersPerInch);
				user.mUserWeight = FromPage(mWeight, KilogramsPerPound);
				user.mBikeWeight = FromPage(mBikeWeight, KilogramsPerPound);
				user.mWheelCircumference = FromPage(mWheelCircumference, MillimetersPerInch);
				UserConfiguration.mMetric = mShownMetric;
				user.mFtp = (ushort)mFtp.Value;
				user.mMaxHeartRate = (byte)mMaxHeartRate.Value;
				user.mLTHR = (byte)mLTHR.Value;
				user.mMinimumGrade = (float)mMinimumGrade.Value;
				user.mMaximumGrade = (float)mMaximumGrade.Value;
				user.Save();

				WorkoutConfiguration workout = WorkoutConfiguration.GetConfiguration();
				workout.mRatio = mWorkout.mDistanceRatio.Value / 100f;
				workout.Save();
			}

			PowerZoneConfiguration power = PowerZoneConfiguration.GetConfiguration();
			TakeZones(mPowerZones, power.mZones);
			power.Save();
			HeartRateZoneConfiguration heartRate = HeartRateZoneConfiguration.GetConfiguration();
			TakeZones(mHeartZones, heartRate.mZones);
			heartRate.Save();
			UIConfiguration ui = UIConfiguration.GetConfiguration();
			ui.mShowRRInterval = mHeartZones.mRRInterval.Checked;
			ui.Save();

			StravaConfiguration strava = StravaConfiguration.GetConfiguration();
			strava.mUseStrava = mStrava.mUseStravaCB.Checked;
			strava.mAutomaticAuthentication = mStrava.mAutomaticAuthentication.Checked;
			strava.Save();
		}
	}
}
