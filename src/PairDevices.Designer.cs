namespace Ixtezo.Sycle
{
    partial class PairDevices
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PairDevices));
            this.mCancelBtn = new System.Windows.Forms.Button();
            this.mOkBtn = new System.Windows.Forms.Button();
            this.mRetryBtn = new System.Windows.Forms.Button();
            this.mStatus = new System.Windows.Forms.TextBox();
            this.mHrmPicture = new System.Windows.Forms.PictureBox();
            this.mCadencePicture = new System.Windows.Forms.PictureBox();
            this.mFitnessPicture = new System.Windows.Forms.PictureBox();
            this.mCadenceLbl = new System.Windows.Forms.Label();
            this.mHrmLbl = new System.Windows.Forms.Label();
            this.mPowerLbl = new System.Windows.Forms.Label();
            this.mSpeedLbl = new System.Windows.Forms.Label();
            this.mAntDeviceDetails = new System.Windows.Forms.TextBox();
            ((System.ComponentModel.ISupportInitialize)(this.mHrmPicture)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.mCadencePicture)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.mFitnessPicture)).BeginInit();
            this.SuspendLayout();
            // 
            // mCancelBtn
            // 
            this.mCancelBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.mCancelBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.mCancelBtn.Location = new System.Drawing.Point(249, 285);
            this.mCancelBtn.Name = "mCancelBtn";
            this.mCancelBtn.Size = new System.Drawing.Size(75, 23);
            this.mCancelBtn.TabIndex = 1;
            this.mCancelBtn.Text = "Cancel";
            this.mCancelBtn.UseVisualStyleBackColor = true;
            this.mCancelBtn.Click += new System.EventHandler(this.OnCancel);
            // 
            // mOkBtn
            // 
            this.mOkBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.mOkBtn.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.mOkBtn.Location = new System.Drawing.Point(87, 285);
            this.mOkBtn.Name = "mOkBtn";
            this.mOkBtn.Size = new System.Drawing.Size(75, 23);
            this.mOkBtn.TabIndex = 1;
            this.mOkBtn.Text = "OK";
            this.mOkBtn.UseVisualStyleBackColor = true;
            this.mOkBtn.Click += new System.EventHandler(this.OnOk);
            // 
            // mRetryBtn
            // 
            this.mRetryBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.mRetryBtn.Location = new System.Drawing.Point(168, 285);
            this.mRetryBtn.Name = "mRetryBtn";
            this.mRetryBtn.Size = new System.Drawing.Size(75, 23);
            this.mRetryBtn.TabIndex = 1;
            this.mRetryBtn.Text = "Retry";
            this.mRetryBtn.UseVisualStyleBackColor = true;
            this.mRetryBtn.Click += new System.EventHandler(this.OnRetry);
            // 
            // mStatus
            // 
            this.mStatus.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.mStatus.BackColor = System.Drawing.SystemColors.Info;
            this.mStatus.Location = new System.Drawing.Point(12, 221);
            this.mStatus.Multiline = true;
            this.mStatus.Name = "mStatus";
            this.mStatus.ReadOnly = true;
            this.mStatus.Size = new System.Drawing.Size(312, 58);
            this.mStatus.TabIndex = 2;
            // 
            // mHrmPicture
            // 
            this.mHrmPicture.Enabled = false;
            this.mHrmPicture.Image = global::Ixtezo.Sycle.Properties.Resources.HRM_Disable;
            this.mHrmPicture.Location = new System.Drawing.Point(224, 12);
            this.mHrmPicture.Name = "mHrmPicture";
            this.mHrmPicture.Size = new System.Drawing.Size(100, 100);
            this.mHrmPicture.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.mHrmPicture.TabIndex = 0;
            this.mHrmPicture.TabStop = false;
            // 
            // mCadencePicture
            // 
            this.mCadencePicture.Enabled = false;
            this.mCadencePicture.Image = global::Ixtezo.Sycle.Properties.Resources.Cadence_Disable;
            this.mCadencePicture.Location = new System.Drawing.Point(118, 12);
            this.mCadencePicture.Name = "mCadencePicture";
            this.mCadencePicture.Size = new System.Drawing.Size(100, 100);
            this.mCadencePicture.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.mCadencePicture.TabIndex = 0;
            this.mCadencePicture.TabStop = false;
            // 
            // mFitnessPicture
            // 
            this.mFitnessPicture.Enabled = false;
            this.mFitnessPicture.Image = global::Ixtezo.Sycle.Properties.Resources.FitEqu_Disable;
            this.mFitnessPicture.Location = new System.Drawing.Point(12, 12);
            this.mFitnessPicture.Name = "mFitnessPicture";
            this.mFitnessPicture.Size = new System.Drawing.Size(100, 100);
            this.mFitnessPicture.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.mFitnessPicture.TabIndex = 0;
            this.mFitnessPicture.TabStop = false;
            // 
            // mCadenceLbl
            // 
            this.mCadenceLbl.AutoSize = true;
            this.mCadenceLbl.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.mCadenceLbl.Location = new System.Drawing.Point(115, 115);
            this.mCadenceLbl.Name = "mCadenceLbl";
            this.mCadenceLbl.Size = new System.Drawing.Size(72, 20);
            this.mCadenceLbl.TabIndex = 3;
            this.mCadenceLbl.Text = "88 RPM";
            // 
            // mHrmLbl
            // 
            this.mHrmLbl.AutoSize = true;
            this.mHrmLbl.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.mHrmLbl.Location = new System.Drawing.Point(220, 115);
            this.mHrmLbl.Name = "mHrmLbl";
            this.mHrmLbl.Size = new System.Drawing.Size(71, 20);
            this.mHrmLbl.TabIndex = 3;
            this.mHrmLbl.Text = "88 BPM";
            // 
            // mPowerLbl
            // 
            this.mPowerLbl.AutoSize = true;
            this.mPowerLbl.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.mPowerLbl.Location = new System.Drawing.Point(12, 115);
            this.mPowerLbl.Name = "mPowerLbl";
            this.mPowerLbl.Size = new System.Drawing.Size(81, 20);
            this.mPowerLbl.TabIndex = 3;
            this.mPowerLbl.Text = "88 Watts";
            // 
            // mSpeedLbl
            // 
            this.mSpeedLbl.AutoSize = true;
            this.mSpeedLbl.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.mSpeedLbl.Location = new System.Drawing.Point(12, 135);
            this.mSpeedLbl.Name = "mSpeedLbl";
            this.mSpeedLbl.Size = new System.Drawing.Size(72, 20);
            this.mSpeedLbl.TabIndex = 3;
            this.mSpeedLbl.Text = "88 MPH";
            // 
            // mAntDeviceDetails
            // 
            this.mAntDeviceDetails.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.mAntDeviceDetails.BackColor = System.Drawing.SystemColors.Info;
            this.mAntDeviceDetails.Location = new System.Drawing.Point(12, 158);
            this.mAntDeviceDetails.Multiline = true;
            this.mAntDeviceDetails.Name = "mAntDeviceDetails";
            this.mAntDeviceDetails.ReadOnly = true;
            this.mAntDeviceDetails.Size = new System.Drawing.Size(312, 57);
            this.mAntDeviceDetails.TabIndex = 2;
            // 
            // PairDevices
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(336, 320);
            this.Controls.Add(this.mHrmLbl);
            this.Controls.Add(this.mSpeedLbl);
            this.Controls.Add(this.mPowerLbl);
            this.Controls.Add(this.mCadenceLbl);
            this.Controls.Add(this.mAntDeviceDetails);
            this.Controls.Add(this.mStatus);
            this.Controls.Add(this.mRetryBtn);
            this.Controls.Add(this.mOkBtn);
            this.Controls.Add(this.mCancelBtn);
            this.Controls.Add(this.mHrmPicture);
            this.Controls.Add(this.mCadencePicture);
            this.Controls.Add(this.mFitnessPicture);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PairDevices";
            this.ShowInTaskbar = false;
            this.Text = "PairDevices";
            ((System.ComponentModel.ISupportInitialize)(this.mHrmPicture)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.mCadencePicture)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.mFitnessPicture)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.PictureBox mFitnessPicture;
        private System.Windows.Forms.PictureBox mCadencePicture;
        private System.Windows.Forms.PictureBox mHrmPicture;
        private System.Windows.Forms.Button mCancelBtn;
        private System.Windows.Forms.Button mOkBtn;
        private System.Windows.Forms.Button mRetryBtn;
        private System.Windows.Forms.TextBox mStatus;
        private System.Windows.Forms.Label mCadenceLbl;
        private System.Windows.Forms.Label mHrmLbl;
        private System.Windows.Forms.Label mPowerLbl;
        private System.Windows.Forms.Label mSpeedLbl;
        private System.Windows.Forms.TextBox mAntDeviceDetails;
    }
}
