/*
 * Shows one training zone as a row: its upper limit in percent, the absolute value that percent
 * gives against FTP or maximum heart rate, and a colour swatch the user can change through a
 * dialog. Passing two different zones to SetZone builds an open-ended top row. That row shows a ">
 * percent" label instead of the spin box, and its value is one above the lower zone's limit.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Ixtezo.Sycle
{
	public partial class PowerZoneSetting : UserControl
	{
		private bool mPower=true;

		public PowerZoneSetting()
		{
			InitializeComponent();
		}

		internal void SetZone(ZoneDefinition zone1, ZoneDefinition zone2, bool power)
		{
			mText.Text = zone2.mZone.ToString();
			mPercent.Value = zone1.mMaximumPercent;
			if (zone1 == zone2)
			{
				mColor.BackColor = zone1.mColor;
			}
			else
			{
				mColor.BackColor = zone2.mColor;
			}

			UserConfiguration config = UserConfiguration.GetConfiguration();
			// The assignment stores the flag that OnValueChanged reads later, then branches on it.
			if (mPower = power)
			{
				// 120 percent of an FTP of 250 gives 300, and an open-ended row shows 301.
				double maximum = (double)((decimal)(zone1.mMaximumPercent * config.mFtp) / 100);
				if (zone1 != zone2)
					maximum += 1;
				mValue.Text = maximum.ToString("0");
			}
			else
			{
				double maximum = (double)((decimal)(zone1.mMaximumPercent * config.mMaxHeartRate) / 100);
				if (zone1 != zone2)
					maximum += 1;
				mValue.Text = maximum.ToString("0");
			}

			if (zone1 != zone2)
			{
				Label label = new Label();
				label.Text = String.Format("> {0}", zone1.mMaximumPercent);
				Point pos = mPercent.Location;
				pos.X += 10;
				pos.Y += 2;
				label.Location = pos;
				mPercent.Visible = false;
				mPercent.Minimum = -1;
				// Setting Value to -1 raises OnValueChanged, which skips negatives, so the +1
				// figure stays on the label.
				mPercent.Value = -1;
				this.Controls.Add(label);
			}
		}

		internal void SetZone(ZoneDefinition zone, bool power)
		{
			SetZone(zone, zone, power);
		}

		private void OnChangeColor(object sender, EventArgs e)
		{
			ColorDialog dialog = new ColorDialog();
			dialog.Color = mColor.BackColor;
			if (dialog.ShowDialog()==DialogResult.OK)
				mColor.BackColor = dialog.Color;
		}

		private void OnValueChanged(object sender, EventArgs e)
		{
			if (mPercent.Value >= 0)
			{
				UserConfiguration config = UserConfiguration.GetConfiguration();

				if (mPower)
				{
					double maximum = (double)(mPercent.Value * config.mFtp / 100);
					mValue.Text = maximum.ToString("0");
				}
				else
				{
					double maximum = (double)(mPercent.Value * config.mMaxHeartRate / 100);
					mValue.Text = maximum.ToString("0");
				}
			}
		}
	}
}
