using Xunit;

namespace Ixtezo.Sycle.Tests
{
	public class StravaSettingsAndSplineTests
	{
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
