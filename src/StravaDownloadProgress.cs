/*
 * Shows a small window with one status label while it authenticates with Strava through the main
 * form and downloads new rides. Download is called after the window is shown. Each step writes its
 * text to the label, and each ride in the returned activity list is fetched in detail and saved to
 * a file.
 */
using System.Windows.Forms;

namespace Ixtezo.Sycle
{
	public partial class StravaDownloadProgress : Form
	{
		public StravaDownloadProgress(Form1 form)
		{
			InitializeComponent();
			mForm = form;
		}

		/// <summary>
		/// Continues only when AuthenticateStrava returns false. The activity list is walked twice:
		/// the first pass counts rides for the total, and the second fetches and saves each ride.
		/// The status then reads, for example, "Processing ride 2 of 5".
		/// </summary>
		internal void Download()
		{
			UpdateStatus("Authenticating...");
			bool failed = mForm.AuthenticateStrava();
			UpdateStatus("Authenticating...done.");
			if (!failed)
			{
				StravaConfiguration strava = StravaConfiguration.GetConfiguration();
				// Get Summary data
				UpdateStatus("Requesting summary data...");
				global::Strava.NET.Api.ActivitiesApi api = new global::Strava.NET.Api.ActivitiesApi();
				// The stored LastEpoch seconds are cast to int for the query; LastEpoch itself is
				// not changed here.
				var data = api.GetLoggedInAthleteActivitiesEx(null, (int)strava.LastEpoch.TotalSeconds, null, 10);
				var activities = mForm.SplitJsonText(data);
				UpdateStatus("Requesting summary data...done.");
				// Parse activities, download relevant rides
				int size = 0;
				foreach (string activityJson in activities)
				{
					Activity act = new Activity(activityJson);
					if (act.Ride)
					{
						size += 1;
					}
				}
				UpdateStatus(string.Format("{0} rides found.", size));
				int count = 0;
				foreach (string activityJson in activities)
				{
					Activity act = new Activity(activityJson);
					if (act.Ride)
					{
						count += 1;
						UpdateStatus(string.Format("Processing ride {0} of {1}\r\nFile name: {2}", count, size, act.mFileName));
						act.GetDetails();
						act.SaveFile();
					}
				}
			}
		}

		private Form1 mForm;

		/// <summary>
		/// Update forces an immediate repaint, so the new text shows while the long calls in
		/// Download are still running.
		/// </summary>
		private void UpdateStatus(string text)
		{
			mText.Text = text;
			mText.Update();
		}
	}
}
