using System;
using System.Reflection;
using Xunit;

namespace Ixtezo.Sycle.Tests
{
	public class StravaSettingsAndSplineTests
	{
		// Route's own declarations of the native spline.
		static void SetSplineData(double[] x, double[] y, int length, bool cubic) =>
			typeof(Route).GetMethod("SetSplineData", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { x, y, length, cubic });

		static double GetSplineAt(double x) =>
			(double)typeof(Route).GetMethod("GetSplineAt", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { x });

		[Fact]
		public void CubicSplineGoesThroughItsPointsAndIsSmoothBetween()
		{
			double[] x = { 0, 300, 600, 900 };
			double[] y = { 0, 4, -2, 1 };
			SetSplineData(x, y, x.Length, true);
			for (int i = 0; i < x.Length; i++)
			{
				Assert.Equal(y[i], GetSplineAt(x[i]), 9);
			}
			// Same slope from both sides of an inner point, and a curve (not a line) between points.
			double left = (GetSplineAt(300) - GetSplineAt(299.999)) / 0.001;
			double right = (GetSplineAt(300.001) - GetSplineAt(300)) / 0.001;
			Assert.Equal(left, right, 3);
			Assert.NotEqual(2, GetSplineAt(150), 3);
		}

		[Fact]
		public void LinearSplineIsStraightAndCarriesOnBeyondTheEnds()
		{
			SetSplineData(new double[] { 0, 100, 200 }, new double[] { 0, 10, 0 }, 3, false);
			Assert.Equal(5, GetSplineAt(50), 9);
			Assert.Equal(5, GetSplineAt(150), 9);
			Assert.Equal(-5, GetSplineAt(-50), 9);
			Assert.Equal(-5, GetSplineAt(250), 9);
		}

		[Fact]
		public void StravaSettingsFirstStartAndRoundTrip()
		{
			Settings.Reset();
			var strava = StravaConfiguration.GetConfiguration();
			Assert.False(strava.mUseStrava);
			Assert.Equal(string.Empty, strava.mClientId);
			Assert.Equal(string.Empty, strava.mClientSecret);

			strava.mUseStrava = true;
			strava.mAutomaticAuthentication = true;
			strava.mAccessToken = "access";
			strava.mRefreshToken = "refresh";
			strava.LastEpoch = new UnixEpochTime(1700000000);
			strava.Save();

			Settings.Reset(keepFile: true);
			strava = StravaConfiguration.GetConfiguration();
			Assert.True(strava.mUseStrava);
			Assert.True(strava.mAutomaticAuthentication);
			Assert.Equal("access", strava.mAccessToken);
			Assert.Equal("refresh", strava.mRefreshToken);
			Assert.Equal(1700000000, strava.LastEpoch.TotalSeconds);
		}
	}
}
