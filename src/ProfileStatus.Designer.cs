using System.Drawing;

namespace Ixtezo.Sycle
{
	/// <summary>
	/// Summary description for ProfileStatus.
	/// </summary>
	public class ProfileStatus : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label5;
		internal System.Windows.Forms.Label mLatitude;
		internal System.Windows.Forms.Label mLongitude;
		internal System.Windows.Forms.Label mAltitude;
		private System.Windows.Forms.Label label3;
		internal System.Windows.Forms.Label mGrade;
		private System.Windows.Forms.Label mDistanceLbl;
		internal System.Windows.Forms.Label mDistance;
		private System.Windows.Forms.Label label4;
		internal System.Windows.Forms.Label mTime;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// The panel follows the cursor over the chart and map. As a pop-up window it never takes the
		/// activation from the main window (under X11 it is not managed by the window manager), whose
		/// deactivation would close the map's context menu when it opens over the route.
		/// </summary>
		protected override System.Windows.Forms.CreateParams CreateParams
		{
			get
			{
				System.Windows.Forms.CreateParams cp = base.CreateParams;
				cp.Style |= unchecked((int)0x80000000);  // WS_POPUP
				return cp;
			}
		}

		public ProfileStatus()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();


		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.mLatitude = new System.Windows.Forms.Label();
			this.mLongitude = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.mAltitude = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.mGrade = new System.Windows.Forms.Label();
			this.mDistanceLbl = new System.Windows.Forms.Label();
			this.mDistance = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.mTime = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(12, 9);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(48, 13);
			this.label1.TabIndex = 0;
			this.label1.Text = "Latitude:";
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(12, 22);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(57, 13);
			this.label2.TabIndex = 1;
			this.label2.Text = "Longitude:";
			// 
			// mLatitude
			// 
			this.mLatitude.Location = new System.Drawing.Point(69, 9);
			this.mLatitude.Name = "mLatitude";
			this.mLatitude.Size = new System.Drawing.Size(68, 13);
			this.mLatitude.TabIndex = 0;
			this.mLatitude.Text = "-999.999d";
			this.mLatitude.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// mLongitude
			// 
			this.mLongitude.Location = new System.Drawing.Point(69, 22);
			this.mLongitude.Name = "mLongitude";
			this.mLongitude.Size = new System.Drawing.Size(68, 13);
			this.mLongitude.TabIndex = 1;
			this.mLongitude.Text = "-999.999d";
			this.mLongitude.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// label5
			// 
			this.label5.AutoSize = true;
			this.label5.Location = new System.Drawing.Point(12, 35);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(54, 13);
			this.label5.TabIndex = 2;
			this.label5.Text = "Elevation:";
			// 
			// mAltitude
			// 
			this.mAltitude.Location = new System.Drawing.Point(69, 35);
			this.mAltitude.Name = "mAltitude";
			this.mAltitude.Size = new System.Drawing.Size(68, 13);
			this.mAltitude.TabIndex = 2;
			this.mAltitude.Text = "1236.0 ft";
			this.mAltitude.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Location = new System.Drawing.Point(12, 48);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(39, 13);
			this.label3.TabIndex = 2;
			this.label3.Text = "Grade:";
			// 
			// mGrade
			// 
			this.mGrade.Location = new System.Drawing.Point(69, 48);
			this.mGrade.Name = "mGrade";
			this.mGrade.Size = new System.Drawing.Size(68, 13);
			this.mGrade.TabIndex = 2;
			this.mGrade.Text = "99.99 %";
			this.mGrade.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// mDistanceLbl
			// 
			this.mDistanceLbl.AutoSize = true;
			this.mDistanceLbl.Location = new System.Drawing.Point(12, 61);
			this.mDistanceLbl.Name = "mDistanceLbl";
			this.mDistanceLbl.Size = new System.Drawing.Size(52, 13);
			this.mDistanceLbl.TabIndex = 2;
			this.mDistanceLbl.Text = "Distance:";
			// 
			// mDistance
			// 
			this.mDistance.Location = new System.Drawing.Point(69, 61);
			this.mDistance.Name = "mDistance";
			this.mDistance.Size = new System.Drawing.Size(68, 13);
			this.mDistance.TabIndex = 2;
			this.mDistance.Text = "1236.00 km";
			this.mDistance.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// label4
			// 
			this.label4.AutoSize = true;
			this.label4.Location = new System.Drawing.Point(12, 74);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(33, 13);
			this.label4.TabIndex = 2;
			this.label4.Text = "Time:";
			// 
			// mTime
			// 
			this.mTime.Location = new System.Drawing.Point(69, 74);
			this.mTime.Name = "mTime";
			this.mTime.Size = new System.Drawing.Size(68, 13);
			this.mTime.TabIndex = 2;
			this.mTime.Text = "1:36:00";
			this.mTime.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// ProfileStatus
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(149, 97);
			this.ControlBox = false;
			this.Controls.Add(this.mTime);
			this.Controls.Add(this.mDistance);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.mGrade);
			this.Controls.Add(this.mDistanceLbl);
			this.Controls.Add(this.mAltitude);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.label5);
			this.Controls.Add(this.mLongitude);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.mLatitude);
			this.Controls.Add(this.label1);
			this.DoubleBuffered = true;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ProfileStatus";
			this.Opacity = 0.8;
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.Text = "Form2";
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
