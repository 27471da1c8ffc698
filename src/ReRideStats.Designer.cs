using System.Drawing;
using System.Windows.Forms;

namespace Ixtezo.Sycle {
   public partial class ReRideStats {
      private System.ComponentModel.IContainer components = null;

      Label mSpeedLbl;
      PictureBox mSpeedPb;
      Label mCadenceLbl;
      PictureBox mCadencePb;
      Label mHeartRateLbl;
      PictureBox mHeartPb;
      Label mPowerLbl;
      PictureBox mPowerPb;
      Label mGradeLbl;
      PictureBox mGradePb;
      Label mElevationLbl;
      PictureBox mElevationPb;
      Label mElapsedTimeLbl;
      PictureBox mElapsedTimePb;

      Label mPower2Lbl;
      Label mHeartRate2Lbl;
      Label mCadence2Lbl;
      Label mRideTimeLbl;
      Label mTotalClimbLbl;
      Label mDistanceLbl;
      Label mGrade2Lbl;

      protected override void Dispose(bool disposing) {
         if (disposing && (components != null)) {
            components.Dispose();
         }
         base.Dispose(disposing);
      }

      #region Component Designer generated code
      void InitializeComponent () {
         mSpeedLbl = new System.Windows.Forms.Label();
         mSpeedPb = new System.Windows.Forms.PictureBox();
         mCadenceLbl = new System.Windows.Forms.Label();
         mCadencePb = new System.Windows.Forms.PictureBox();
         mHeartRateLbl = new System.Windows.Forms.Label();
         mHeartPb = new System.Windows.Forms.PictureBox();
         mPowerLbl = new System.Windows.Forms.Label();
         mPowerPb = new System.Windows.Forms.PictureBox();
         mGradeLbl = new System.Windows.Forms.Label();
         mGradePb = new System.Windows.Forms.PictureBox();
         mElevationLbl = new System.Windows.Forms.Label();
         mElevationPb = new System.Windows.Forms.PictureBox();
         mElapsedTimeLbl = new System.Windows.Forms.Label();
         mElapsedTimePb = new System.Windows.Forms.PictureBox();
         mPower2Lbl = new System.Windows.Forms.Label();
         mHeartRate2Lbl = new System.Windows.Forms.Label();
         mCadence2Lbl = new System.Windows.Forms.Label();
         mRideTimeLbl = new System.Windows.Forms.Label();
         mTotalClimbLbl = new System.Windows.Forms.Label();
         mDistanceLbl = new System.Windows.Forms.Label();
         mGrade2Lbl = new System.Windows.Forms.Label();
         ((System.ComponentModel.ISupportInitialize)(mSpeedPb)).BeginInit();
         ((System.ComponentModel.ISupportInitialize)(mCadencePb)).BeginInit();
         ((System.ComponentModel.ISupportInitialize)(mHeartPb)).BeginInit();
         ((System.ComponentModel.ISupportInitialize)(mPowerPb)).BeginInit();
         ((System.ComponentModel.ISupportInitialize)(mGradePb)).BeginInit();
         ((System.ComponentModel.ISupportInitialize)(mElevationPb)).BeginInit();
         ((System.ComponentModel.ISupportInitialize)(mElapsedTimePb)).BeginInit();
         this.SuspendLayout();
         // 
         // mSpeedLbl
         // 
         this.mSpeedLbl.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
         this.mSpeedLbl.Font = new System.Drawing.Font("Consolas", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
         this.mSpeedLbl.ForeColor = System.Drawing.SystemColors.ActiveCaption;
         this.mSpeedLbl.Location = new System.Drawing.Point(7, 4);
         this.mSpeedLbl.Name = "mSpeedLbl";
         this.mSpeedLbl.Size = new System.Drawing.Size(133, 23);
         this.mSpeedLbl.TabIndex = 0;
         this.mSpeedLbl.Text = "Speed";
         this.mSpeedLbl.TextAlign = System.Drawing.ContentAlignment.TopRight;
         // 
         // mSpeedPb
         // 
         this.mSpeedPb.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
         this.mSpeedPb.Image = global::Ixtezo.Sycle.Properties.Resources.Speedometer;
         this.mSpeedPb.Location = new System.Drawing.Point(146, 3);
         this.mSpeedPb.Name = "mSpeedPb";
         this.mSpeedPb.Size = new System.Drawing.Size(24, 24);
         this.mSpeedPb.TabIndex = 1;
         this.mSpeedPb.TabStop = false;
         // 
         // mCadenceLbl
         // 
         this.mCadenceLbl.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
         this.mCadenceLbl.Font = new System.Drawing.Font("Consolas", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
         this.mCadenceLbl.ForeColor = System.Drawing.SystemColors.ActiveCaption;
         this.mCadenceLbl.Location = new System.Drawing.Point(7, 32);
         this.mCadenceLbl.Name = "mCadenceLbl";
         this.mCadenceLbl.Size = new System.Drawing.Size(133, 19);
         this.mCadenceLbl.TabIndex = 0;
         this.mCadenceLbl.Text = "Cadence";
         this.mCadenceLbl.TextAlign = System.Drawing.ContentAlignment.TopRight;
         // 
         // mCadencePb
         // 
         this.mCadencePb.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
         this.mCadencePb.Image = global::Ixtezo.Sycle.Properties.Resources.Tachometer;
         this.mCadencePb.Location = new System.Drawing.Point(146, 32);
         this.mCadencePb.Name = "mCadencePb";
         this.mCadencePb.Size = new System.Drawing.Size(24, 24);
         this.mCadencePb.TabIndex = 1;
         this.mCadencePb.TabStop = false;
         // 
         // mHeartRateLbl
         // 
         this.mHeartRateLbl.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
         this.mHeartRateLbl.Font = new System.Drawing.Font("Consolas", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
         this.mHeartRateLbl.ForeColor = System.Drawing.SystemColors.ActiveCaption;
         this.mHeartRateLbl.Location = new System.Drawing.Point(7, 61);
         this.mHeartRateLbl.Name = "mHeartRateLbl";
         this.mHeartRateLbl.Size = new System.Drawing.Size(133, 19);
         this.mHeartRateLbl.TabIndex = 0;
         this.mHeartRateLbl.Text = "Heart";
         this.mHeartRateLbl.TextAlign = System.Drawing.ContentAlignment.TopRight;
         // 
         // mHeartPb
         // 
         this.mHeartPb.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
         this.mHeartPb.Image = global::Ixtezo.Sycle.Properties.Resources.Heart;
         this.mHeartPb.Location = new System.Drawing.Point(146, 61);
         this.mHeartPb.Name = "mHeartPb";
         this.mHeartPb.Size = new System.Drawing.Size(24, 24);
         this.mHeartPb.TabIndex = 1;
         this.mHeartPb.TabStop = false;
         // 
         // mPowerLbl
         // 
         this.mPowerLbl.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
         this.mPowerLbl.Font = new System.Drawing.Font("Consolas", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
         this.mPowerLbl.ForeColor = System.Drawing.SystemColors.ActiveCaption;
         this.mPowerLbl.Location = new System.Drawing.Point(7, 90);
         this.mPowerLbl.Name = "mPowerLbl";
         this.mPowerLbl.Size = new System.Drawing.Size(133, 19);
         this.mPowerLbl.TabIndex = 0;
         this.mPowerLbl.Text = "Power";
         this.mPowerLbl.TextAlign = System.Drawing.ContentAlignment.TopRight;
         // 
         // mPowerPb
         // 
         this.mPowerPb.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
         this.mPowerPb.Image = global::Ixtezo.Sycle.Properties.Resources.Lightning;
         this.mPowerPb.Location = new System.Drawing.Point(146, 90);
         this.mPowerPb.Name = "mPowerPb";
         this.mPowerPb.Size = new System.Drawing.Size(24, 24);
         this.mPowerPb.TabIndex = 1;
         this.mPowerPb.TabStop = false;
         // 
         // mGradeLbl
         // 
         this.mGradeLbl.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
         this.mGradeLbl.Font = new System.Drawing.Font("Consolas", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
         this.mGradeLbl.ForeColor = System.Drawing.SystemColors.ActiveCaption;
         this.mGradeLbl.Location = new System.Drawing.Point(7, 119);
         this.mGradeLbl.Name = "mGradeLbl";
         this.mGradeLbl.Size = new System.Drawing.Size(133, 19);
         this.mGradeLbl.TabIndex = 0;
         this.mGradeLbl.Text = "Grade";
         this.mGradeLbl.TextAlign = System.Drawing.ContentAlignment.TopRight;
         // 
         // mGradePb
         // 
         this.mGradePb.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
         this.mGradePb.Image = global::Ixtezo.Sycle.Properties.Resources.Grade;
         this.mGradePb.Location = new System.Drawing.Point(146, 119);
         this.mGradePb.Name = "mGradePb";
         this.mGradePb.Size = new System.Drawing.Size(24, 24);
         this.mGradePb.TabIndex = 1;
         this.mGradePb.TabStop = false;
         // 
         // mElevationLbl
         // 
         this.mElevationLbl.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
         this.mElevationLbl.Font = new System.Drawing.Font("Consolas", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
         this.mElevationLbl.ForeColor = System.Drawing.SystemColors.ActiveCaption;
         this.mElevationLbl.Location = new System.Drawing.Point(7, 148);
         this.mElevationLbl.Name = "mElevationLbl";
         this.mElevationLbl.Size = new System.Drawing.Size(133, 19);
         this.mElevationLbl.TabIndex = 0;
         this.mElevationLbl.Text = "Elevation";
         this.mElevationLbl.TextAlign = System.Drawing.ContentAlignment.TopRight;
         // 
         // mElevationPb
         // 
         this.mElevationPb.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
         this.mElevationPb.Image = global::Ixtezo.Sycle.Properties.Resources.Grade;
         this.mElevationPb.Location = new System.Drawing.Point(146, 148);
         this.mElevationPb.Name = "mElevationPb";
         this.mElevationPb.Size = new System.Drawing.Size(24, 24);
         this.mElevationPb.TabIndex = 1;
         this.mElevationPb.TabStop = false;
         // 
         // mElapsedTimeLbl
         // 
         this.mElapsedTimeLbl.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
         this.mElapsedTimeLbl.Font = new System.Drawing.Font("Consolas", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
         this.mElapsedTimeLbl.ForeColor = System.Drawing.SystemColors.ActiveCaption;
         this.mElapsedTimeLbl.Location = new System.Drawing.Point(7, 177);
         this.mElapsedTimeLbl.Name = "mElapsedTimeLbl";
         this.mElapsedTimeLbl.Size = new System.Drawing.Size(133, 19);
         this.mElapsedTimeLbl.TabIndex = 0;
         this.mElapsedTimeLbl.Text = "Time";
         this.mElapsedTimeLbl.TextAlign = System.Drawing.ContentAlignment.TopRight;
         // 
         // mElapsedTimePb
         // 
         this.mElapsedTimePb.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
         this.mElapsedTimePb.Image = global::Ixtezo.Sycle.Properties.Resources.Clock;
         this.mElapsedTimePb.Location = new System.Drawing.Point(146, 177);
         this.mElapsedTimePb.Name = "mElapsedTimePb";
         this.mElapsedTimePb.Size = new System.Drawing.Size(24, 24);
         this.mElapsedTimePb.TabIndex = 1;
         this.mElapsedTimePb.TabStop = false;
         // 
         // mPower2Lbl
         // 
         this.mPower2Lbl.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
         this.mPower2Lbl.Font = new System.Drawing.Font("Consolas", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
         this.mPower2Lbl.ForeColor = System.Drawing.Color.White;
         this.mPower2Lbl.Location = new System.Drawing.Point(6, 360);
         this.mPower2Lbl.Name = "mPower2Lbl";
         this.mPower2Lbl.Size = new System.Drawing.Size(167, 19);
         this.mPower2Lbl.TabIndex = 0;
         this.mPower2Lbl.Text = "Power";
         this.mPower2Lbl.TextAlign = System.Drawing.ContentAlignment.TopRight;
         // 
         // mHeartRate2Lbl
         // 
         this.mHeartRate2Lbl.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
         this.mHeartRate2Lbl.Font = new System.Drawing.Font("Consolas", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
         this.mHeartRate2Lbl.ForeColor = System.Drawing.Color.White;
         this.mHeartRate2Lbl.Location = new System.Drawing.Point(6, 341);
         this.mHeartRate2Lbl.Name = "mHeartRate2Lbl";
         this.mHeartRate2Lbl.Size = new System.Drawing.Size(167, 19);
         this.mHeartRate2Lbl.TabIndex = 0;
         this.mHeartRate2Lbl.Text = "Heart Rate";
         this.mHeartRate2Lbl.TextAlign = System.Drawing.ContentAlignment.TopRight;
         // 
         // mCadence2Lbl
         // 
         this.mCadence2Lbl.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
         this.mCadence2Lbl.Font = new System.Drawing.Font("Consolas", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
         this.mCadence2Lbl.ForeColor = System.Drawing.Color.White;
         this.mCadence2Lbl.Location = new System.Drawing.Point(6, 322);
         this.mCadence2Lbl.Name = "mCadence2Lbl";
         this.mCadence2Lbl.Size = new System.Drawing.Size(167, 19);
         this.mCadence2Lbl.TabIndex = 0;
         this.mCadence2Lbl.Text = "Cadence";
         this.mCadence2Lbl.TextAlign = System.Drawing.ContentAlignment.TopRight;
         // 
         // mRideTimeLbl
         // 
         this.mRideTimeLbl.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
         this.mRideTimeLbl.Font = new System.Drawing.Font("Consolas", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
         this.mRideTimeLbl.ForeColor = System.Drawing.Color.White;
         this.mRideTimeLbl.Location = new System.Drawing.Point(6, 303);
         this.mRideTimeLbl.Name = "mRideTimeLbl";
         this.mRideTimeLbl.Size = new System.Drawing.Size(167, 19);
         this.mRideTimeLbl.TabIndex = 0;
         this.mRideTimeLbl.Text = "RideTime";
         this.mRideTimeLbl.TextAlign = System.Drawing.ContentAlignment.TopRight;
         // 
         // mTotalClimbLbl
         // 
         this.mTotalClimbLbl.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
         this.mTotalClimbLbl.Font = new System.Drawing.Font("Consolas", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
         this.mTotalClimbLbl.ForeColor = System.Drawing.Color.White;
         this.mTotalClimbLbl.Location = new System.Drawing.Point(6, 284);
         this.mTotalClimbLbl.Name = "mTotalClimbLbl";
         this.mTotalClimbLbl.Size = new System.Drawing.Size(167, 19);
         this.mTotalClimbLbl.TabIndex = 0;
         this.mTotalClimbLbl.Text = "TotalClimb";
         this.mTotalClimbLbl.TextAlign = System.Drawing.ContentAlignment.TopRight;
         // 
         // mDistanceLbl
         // 
         this.mDistanceLbl.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
         this.mDistanceLbl.Font = new System.Drawing.Font("Consolas", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
         this.mDistanceLbl.ForeColor = System.Drawing.Color.White;
         this.mDistanceLbl.Location = new System.Drawing.Point(6, 265);
         this.mDistanceLbl.Name = "mDistanceLbl";
         this.mDistanceLbl.Size = new System.Drawing.Size(167, 19);
         this.mDistanceLbl.TabIndex = 0;
         this.mDistanceLbl.Text = "Distance";
         this.mDistanceLbl.TextAlign = System.Drawing.ContentAlignment.TopRight;
         // 
         // mGrade2Lbl
         // 
         this.mGrade2Lbl.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
         this.mGrade2Lbl.Font = new System.Drawing.Font("Consolas", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
         this.mGrade2Lbl.ForeColor = System.Drawing.Color.White;
         this.mGrade2Lbl.Location = new System.Drawing.Point(6, 379);
         this.mGrade2Lbl.Name = "mGrade2Lbl";
         this.mGrade2Lbl.Size = new System.Drawing.Size(167, 19);
         this.mGrade2Lbl.TabIndex = 0;
         this.mGrade2Lbl.Text = "Grade";
         this.mGrade2Lbl.TextAlign = System.Drawing.ContentAlignment.TopRight;
         // 
         // ReRideStats
         // 
         this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
         this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
         this.BackColor = System.Drawing.Color.Black;
         this.Controls.Add(this.mElapsedTimePb);
         this.Controls.Add(this.mElevationPb);
         this.Controls.Add(this.mDistanceLbl);
         this.Controls.Add(this.mTotalClimbLbl);
         this.Controls.Add(this.mRideTimeLbl);
         this.Controls.Add(this.mCadence2Lbl);
         this.Controls.Add(this.mHeartRate2Lbl);
         this.Controls.Add(this.mGrade2Lbl);
         this.Controls.Add(this.mPower2Lbl);
         this.Controls.Add(this.mElapsedTimeLbl);
         this.Controls.Add(this.mGradePb);
         this.Controls.Add(this.mElevationLbl);
         this.Controls.Add(this.mPowerPb);
         this.Controls.Add(this.mGradeLbl);
         this.Controls.Add(this.mHeartPb);
         this.Controls.Add(this.mPowerLbl);
         this.Controls.Add(this.mHeartRateLbl);
         this.Controls.Add(this.mCadencePb);
         this.Controls.Add(this.mCadenceLbl);
         this.Controls.Add(this.mSpeedPb);
         this.Controls.Add(this.mSpeedLbl);
         this.Name = "ReRideStats";
         this.Size = new System.Drawing.Size(173, 398);
         ((System.ComponentModel.ISupportInitialize)(mSpeedPb)).EndInit();
         ((System.ComponentModel.ISupportInitialize)(mCadencePb)).EndInit();
         ((System.ComponentModel.ISupportInitialize)(mHeartPb)).EndInit();
         ((System.ComponentModel.ISupportInitialize)(mPowerPb)).EndInit();
         ((System.ComponentModel.ISupportInitialize)(mGradePb)).EndInit();
         ((System.ComponentModel.ISupportInitialize)(mElevationPb)).EndInit();
         ((System.ComponentModel.ISupportInitialize)(mElapsedTimePb)).EndInit();
         this.ResumeLayout(false);
      }
      #endregion
   }
}
