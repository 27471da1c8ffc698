/*
 * Settings panel with a check box for using Strava and two radio buttons for the authentication
 * mode, which stay disabled unless the box is checked. Outside the designer, the constructor loads
 * the stored configuration into these controls.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Ixtezo.Sycle
{
	public class Strava : UserControl
	{
		private IContainer components;
		internal CheckBox mUseStravaCB;
		internal RadioButton mManualAuthentication;
		internal RadioButton mAutomaticAuthentication;
		private Label label1;

		public Strava()
		{
			InitializeComponent();
			if (LicenseManager.UsageMode != LicenseUsageMode.Designtime)
			{
				var	strava	= StravaConfiguration.GetConfiguration();
				// Checking the box raises OnUseStrava, which enables both options and picks
				// manual. The stored mode is applied afterwards, so it overrides that default.
				mUseStravaCB.Checked			= strava.mUseStrava;
				if (strava.mUseStrava)
				{
					mManualAuthentication.Checked	= !strava.mAutomaticAuthentication;
					mAutomaticAuthentication.Checked	= strava.mAutomaticAuthentication;
				}
			}
		}

		private void OnUseStrava(object sender, EventArgs e)
		{
			mManualAuthentication.Enabled		= mUseStravaCB.Checked;
			mAutomaticAuthentication.Enabled	= mUseStravaCB.Checked;
			if (mUseStravaCB.Checked)
			{
				mManualAuthentication.Checked		= true;
			}
			else
			{
				mManualAuthentication.Checked		= false;
				mAutomaticAuthentication.Checked	= false;
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Strava));
			this.mUseStravaCB = new System.Windows.Forms.CheckBox();
			this.mManualAuthentication = new System.Windows.Forms.RadioButton();
			this.mAutomaticAuthentication = new System.Windows.Forms.RadioButton();
			this.label1 = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// mUseStravaCB
			// 
			this.mUseStravaCB.AutoSize = true;
			this.mUseStravaCB.Location = new System.Drawing.Point(35, 161);
			this.mUseStravaCB.Name = "mUseStravaCB";
			this.mUseStravaCB.Size = new System.Drawing.Size(79, 17);
			this.mUseStravaCB.TabIndex = 0;
			this.mUseStravaCB.Text = "Use Strava";
			this.mUseStravaCB.UseVisualStyleBackColor = true;
			this.mUseStravaCB.CheckedChanged += new System.EventHandler(this.OnUseStrava);
			// 
			// mManualAuthentication
			// 
			this.mManualAuthentication.AutoSize = true;
			this.mManualAuthentication.Enabled = false;
			this.mManualAuthentication.Location = new System.Drawing.Point(35, 184);
			this.mManualAuthentication.Name = "mManualAuthentication";
			this.mManualAuthentication.Size = new System.Drawing.Size(139, 17);
			this.mManualAuthentication.TabIndex = 1;
			this.mManualAuthentication.TabStop = true;
			this.mManualAuthentication.Text = "Authenticate Each Time";
			this.mManualAuthentication.UseVisualStyleBackColor = true;
			// 
			// mAutomaticAuthentication
			// 
			this.mAutomaticAuthentication.AutoSize = true;
			this.mAutomaticAuthentication.Enabled = false;
			this.mAutomaticAuthentication.Location = new System.Drawing.Point(35, 207);
			this.mAutomaticAuthentication.Name = "mAutomaticAuthentication";
			this.mAutomaticAuthentication.Size = new System.Drawing.Size(143, 17);
			this.mAutomaticAuthentication.TabIndex = 2;
			this.mAutomaticAuthentication.TabStop = true;
			this.mAutomaticAuthentication.Text = "Automatic Authentication";
			this.mAutomaticAuthentication.UseVisualStyleBackColor = true;
			// 
			// label1
			// 
			this.label1.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.label1.Location = new System.Drawing.Point(3, 2);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(262, 158);
			this.label1.TabIndex = 3;
			this.label1.Text = resources.GetString("label1.Text");
			// 
			// Strava
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.label1);
			this.Controls.Add(this.mAutomaticAuthentication);
			this.Controls.Add(this.mManualAuthentication);
			this.Controls.Add(this.mUseStravaCB);
			this.Name = "Strava";
			this.Size = new System.Drawing.Size(268, 238);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
