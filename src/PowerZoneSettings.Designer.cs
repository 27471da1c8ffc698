using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace Ixtezo.Sycle
{
	/// <summary>
	/// Summary description for PowerZoneSettings.
	/// </summary>
	public class PowerZoneSettings : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		internal PowerZoneSetting mZone1;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		internal PowerZoneSetting mZone2;
		internal PowerZoneSetting mZone3;
		internal PowerZoneSetting mZone4;
		internal PowerZoneSetting mZone5;
		internal PowerZoneSetting mZone6;
		internal System.Windows.Forms.Label mValueLabel;
		internal CheckBox mRRInterval;

		public PowerZoneSettings()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		public void SetPowerZones()
		{
			mValueLabel.Text = "Power (W)";
			PowerZoneConfiguration power = PowerZoneConfiguration.GetConfiguration();
			mZone1.SetZone(power.mZones[0], true);
			mZone2.SetZone(power.mZones[1], true);
			mZone3.SetZone(power.mZones[2], true);
			mZone4.SetZone(power.mZones[3], true);
			mZone5.SetZone(power.mZones[4], true);
			mZone6.SetZone(power.mZones[4], power.mZones[5], true);
			mRRInterval.Visible = false;
		}

		public void SetHeartZones()
		{
			mValueLabel.Text = "   BPM";
			HeartRateZoneConfiguration heartRate = HeartRateZoneConfiguration.GetConfiguration();
			mZone1.SetZone(heartRate.mZones[0], false);
			mZone2.SetZone(heartRate.mZones[1], false);
			mZone3.SetZone(heartRate.mZones[2], false);
			mZone4.SetZone(heartRate.mZones[3], false);
			mZone5.SetZone(heartRate.mZones[4], false);
			mZone6.SetZone(heartRate.mZones[4], heartRate.mZones[5], false);
			mRRInterval.Visible = true;
			UIConfiguration ui = UIConfiguration.GetConfiguration();
			mRRInterval.Checked = ui.mShowRRInterval;
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.label2 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.mValueLabel = new System.Windows.Forms.Label();
			this.mZone6 = new Ixtezo.Sycle.PowerZoneSetting();
			this.mZone5 = new Ixtezo.Sycle.PowerZoneSetting();
			this.mZone4 = new Ixtezo.Sycle.PowerZoneSetting();
			this.mZone3 = new Ixtezo.Sycle.PowerZoneSetting();
			this.mZone2 = new Ixtezo.Sycle.PowerZoneSetting();
			this.mZone1 = new Ixtezo.Sycle.PowerZoneSetting();
			this.mRRInterval = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(74, 5);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(86, 17);
			this.label2.TabIndex = 0;
			this.label2.Text = "Max Percent";
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Location = new System.Drawing.Point(271, 5);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(41, 17);
			this.label3.TabIndex = 0;
			this.label3.Text = "Color";
			// 
			// mValueLabel
			// 
			this.mValueLabel.AutoSize = true;
			this.mValueLabel.Location = new System.Drawing.Point(170, 5);
			this.mValueLabel.Name = "mValueLabel";
			this.mValueLabel.Size = new System.Drawing.Size(74, 17);
			this.mValueLabel.TabIndex = 0;
			this.mValueLabel.Text = "Power (W)";
			// 
			// mZone6
			// 
			this.mZone6.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.mZone6.BackColor = System.Drawing.Color.Transparent;
			this.mZone6.Location = new System.Drawing.Point(3, 196);
			this.mZone6.Margin = new System.Windows.Forms.Padding(4);
			this.mZone6.Name = "mZone6";
			this.mZone6.Size = new System.Drawing.Size(336, 36);
			this.mZone6.TabIndex = 1;
			// 
			// mZone5
			// 
			this.mZone5.BackColor = System.Drawing.Color.Transparent;
			this.mZone5.Location = new System.Drawing.Point(3, 161);
			this.mZone5.Margin = new System.Windows.Forms.Padding(4);
			this.mZone5.Name = "mZone5";
			this.mZone5.Size = new System.Drawing.Size(336, 36);
			this.mZone5.TabIndex = 1;
			// 
			// mZone4
			// 
			this.mZone4.BackColor = System.Drawing.Color.Transparent;
			this.mZone4.Location = new System.Drawing.Point(3, 126);
			this.mZone4.Margin = new System.Windows.Forms.Padding(4);
			this.mZone4.Name = "mZone4";
			this.mZone4.Size = new System.Drawing.Size(336, 36);
			this.mZone4.TabIndex = 1;
			// 
			// mZone3
			// 
			this.mZone3.BackColor = System.Drawing.Color.Transparent;
			this.mZone3.Location = new System.Drawing.Point(3, 91);
			this.mZone3.Margin = new System.Windows.Forms.Padding(4);
			this.mZone3.Name = "mZone3";
			this.mZone3.Size = new System.Drawing.Size(336, 36);
			this.mZone3.TabIndex = 1;
			// 
			// mZone2
			// 
			this.mZone2.BackColor = System.Drawing.Color.Transparent;
			this.mZone2.Location = new System.Drawing.Point(3, 56);
			this.mZone2.Margin = new System.Windows.Forms.Padding(4);
			this.mZone2.Name = "mZone2";
			this.mZone2.Size = new System.Drawing.Size(336, 36);
			this.mZone2.TabIndex = 1;
			// 
			// mZone1
			// 
			this.mZone1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.mZone1.BackColor = System.Drawing.Color.Transparent;
			this.mZone1.Location = new System.Drawing.Point(3, 21);
			this.mZone1.Margin = new System.Windows.Forms.Padding(4);
			this.mZone1.Name = "mZone1";
			this.mZone1.Size = new System.Drawing.Size(336, 36);
			this.mZone1.TabIndex = 1;
			// 
			// mRRInterval
			// 
			this.mRRInterval.AutoSize = true;
			this.mRRInterval.Location = new System.Drawing.Point(12, 239);
			this.mRRInterval.Name = "mRRInterval";
			this.mRRInterval.Size = new System.Drawing.Size(138, 21);
			this.mRRInterval.TabIndex = 2;
			this.mRRInterval.Text = "Show RR Interval";
			this.mRRInterval.UseVisualStyleBackColor = true;
			// 
			// PowerZoneSettings
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.mRRInterval);
			this.Controls.Add(this.mZone6);
			this.Controls.Add(this.mZone5);
			this.Controls.Add(this.mZone4);
			this.Controls.Add(this.mZone3);
			this.Controls.Add(this.mZone2);
			this.Controls.Add(this.mZone1);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.mValueLabel);
			this.Controls.Add(this.label2);
			this.Name = "PowerZoneSettings";
			this.Size = new System.Drawing.Size(465, 320);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
