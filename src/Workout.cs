/*
 * Shows a distance-ratio slider from 0 to 100 percent, initialised from the WorkoutConfiguration
 * singleton. That object reads Workout/Ratio from the shared configuration file on first use, and
 * creates the node when it is missing.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

using Ixtezo.Components.SycleLib;


namespace Ixtezo.Sycle
{
	public partial class Workout : UserControl
	{
		public Workout()
		{
			InitializeComponent();

			// In the designer the configuration file is not touched.
			if (LicenseManager.UsageMode != LicenseUsageMode.Designtime)
			{
				WorkoutConfiguration config = WorkoutConfiguration.GetConfiguration();

				// A stored ratio of 0.75 sets the slider to 75, and the label then reads 75 %.
				mDistanceRatio.Value = (int)(config.mRatio * 100);
				OnRatioChanged(this, null);
			}

		}

		private void OnRatioChanged(object sender, EventArgs e)
		{
			mRatio.Text = mDistanceRatio.Value.ToString() + " %";
		}
	}

	internal class WorkoutConfiguration
	{
		internal float mRatio;
		static WorkoutConfiguration mWorkoutConfiguration;

		private WorkoutConfiguration()
		{
			mRatio = 1;
			Read();
		}

		internal static WorkoutConfiguration GetConfiguration()
		{
			if (mWorkoutConfiguration == null)
			{
				mWorkoutConfiguration = new WorkoutConfiguration();
			}
			return mWorkoutConfiguration;
		}

		private void Read()
		{
			System.Xml.XmlDocument doc = new System.Xml.XmlDocument();

			try
			{
				doc.Load(Configuration.FileName);

				System.Xml.XmlNode node = doc.FirstChild.SelectSingleNode("Workout");
				if (node == null)
				{
					throw new System.Xml.XmlException("No node found.");
				}

				System.Xml.XmlNode ratioNode = node.SelectSingleNode("Ratio");
				mRatio = float.Parse(ratioNode.InnerText);
			}
			catch (System.Xml.XmlException)
			{
				// A malformed file or a missing Workout node lands here. The node is added under
				// the first child, or under a new root when the document is empty, and Save then
				// writes the current ratio, 1 by default.
				System.Xml.XmlNode workoutNode = doc.CreateElement("Workout");
				(doc.FirstChild ?? doc.AppendChild(doc.CreateElement("Sycle.Configuration"))).AppendChild(workoutNode);
				doc.Save(Configuration.FileName);
				Save();
			}
			catch (System.Exception)
			{
				// Nothing to do - just take what we have.
			}
			// Out-of-range values fall back to 1, so 1.4 becomes 1 and -0.2 also becomes 1.
			if (mRatio > 1)
				mRatio = 1;
			if (mRatio < 0)
				mRatio = 1;
		}

		internal void Save()
		{
			System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
			doc.Load(Configuration.FileName);

			System.Xml.XmlNode node = doc.FirstChild.SelectSingleNode("Workout");
			// Save requires the Workout node to exist already. RemoveAll clears its old children
			// before Ratio is rewritten.
			node.RemoveAll();

			System.Xml.XmlNode ratioNode = doc.CreateElement("Ratio");
			node.AppendChild(ratioNode);
			ratioNode.InnerText = mRatio.ToString();

			doc.Save(Configuration.FileName);
		}

	}
}
