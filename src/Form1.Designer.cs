using Ixtezo.Components.SycleLib;

namespace Ixtezo.Sycle {
    partial class Form1 {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
            this.mPairBtn = new System.Windows.Forms.Button();
            this.mWorkoutBtn = new System.Windows.Forms.Button();
            this.mReRideBtn = new System.Windows.Forms.Button();
            this.mConnectBtn = new System.Windows.Forms.Button();
            this.mPanel = new System.Windows.Forms.Panel();
            this.mConfigurationBtn = new System.Windows.Forms.Button();
            this.mFeIndicator = new System.Windows.Forms.PictureBox();
            this.mCadenceIndicator = new System.Windows.Forms.PictureBox();
            this.mHrmIndicator = new System.Windows.Forms.PictureBox();
            this.mControlPanel = new System.Windows.Forms.Panel();
            this.mCalibrate = new System.Windows.Forms.Button();
            this.mMenuButton = new SplitButton();
            ((System.ComponentModel.ISupportInitialize)(this.mFeIndicator)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.mCadenceIndicator)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.mHrmIndicator)).BeginInit();
            this.SuspendLayout();
            // 
            // mPairBtn
            // 
            this.mPairBtn.Enabled = false;
            this.mPairBtn.Location = new System.Drawing.Point(15, 114);
            this.mPairBtn.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.mPairBtn.Name = "mPairBtn";
            this.mPairBtn.Size = new System.Drawing.Size(113, 57);
            this.mPairBtn.TabIndex = 0;
            this.mPairBtn.Text = "Pair";
            this.mPairBtn.UseVisualStyleBackColor = true;
            this.mPairBtn.Click += new System.EventHandler(this.OnPair);
            // 
            // mWorkoutBtn
            // 
            this.mWorkoutBtn.Location = new System.Drawing.Point(15, 306);
            this.mWorkoutBtn.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.mWorkoutBtn.Name = "mWorkoutBtn";
            this.mWorkoutBtn.Size = new System.Drawing.Size(113, 57);
            this.mWorkoutBtn.TabIndex = 0;
            this.mWorkoutBtn.Text = "Workout";
            this.mWorkoutBtn.UseVisualStyleBackColor = true;
            this.mWorkoutBtn.Click += new System.EventHandler(this.OnTraining);
            // 
            // mReRideBtn
            // 
            this.mReRideBtn.Location = new System.Drawing.Point(15, 370);
            this.mReRideBtn.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.mReRideBtn.Name = "mReRideBtn";
            this.mReRideBtn.Size = new System.Drawing.Size(113, 57);
            this.mReRideBtn.TabIndex = 0;
            this.mReRideBtn.Text = "Re-Ride";
            this.mReRideBtn.UseVisualStyleBackColor = true;
            this.mReRideBtn.Click += new System.EventHandler(this.OnReRide);
            // 
            // mConnectBtn
            // 
            this.mConnectBtn.Enabled = false;
            this.mConnectBtn.Location = new System.Drawing.Point(15, 242);
            this.mConnectBtn.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.mConnectBtn.Name = "mConnectBtn";
            this.mConnectBtn.Size = new System.Drawing.Size(113, 57);
            this.mConnectBtn.TabIndex = 2;
            this.mConnectBtn.Text = "Connect";
            this.mConnectBtn.UseVisualStyleBackColor = true;
            this.mConnectBtn.Click += new System.EventHandler(this.OnConnectToAnt);
            // 
            // mPanel
            // 
            this.mPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.mPanel.BackColor = System.Drawing.SystemColors.ButtonShadow;
            this.mPanel.Location = new System.Drawing.Point(137, 15);
            this.mPanel.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.mPanel.Name = "mPanel";
            this.mPanel.Size = new System.Drawing.Size(1312, 736);
            this.mPanel.TabIndex = 3;
            // 
            // mConfigurationBtn
            // 
            this.mConfigurationBtn.Location = new System.Drawing.Point(15, 50);
            this.mConfigurationBtn.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.mConfigurationBtn.Name = "mConfigurationBtn";
            this.mConfigurationBtn.Size = new System.Drawing.Size(113, 57);
            this.mConfigurationBtn.TabIndex = 0;
            this.mConfigurationBtn.Text = "Configuration";
            this.mConfigurationBtn.UseVisualStyleBackColor = true;
            this.mConfigurationBtn.Click += new System.EventHandler(this.OnConfiguration);
            // 
            // mFeIndicator
            // 
            this.mFeIndicator.Image = global::Ixtezo.Sycle.Properties.Resources.FitEqu_Disable_Small;
            this.mFeIndicator.Location = new System.Drawing.Point(15, 434);
            this.mFeIndicator.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.mFeIndicator.Name = "mFeIndicator";
            this.mFeIndicator.Size = new System.Drawing.Size(32, 30);
            this.mFeIndicator.TabIndex = 5;
            this.mFeIndicator.TabStop = false;
            // 
            // mCadenceIndicator
            // 
            this.mCadenceIndicator.Image = global::Ixtezo.Sycle.Properties.Resources.Cadence_Disable_Small;
            this.mCadenceIndicator.Location = new System.Drawing.Point(55, 434);
            this.mCadenceIndicator.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.mCadenceIndicator.Name = "mCadenceIndicator";
            this.mCadenceIndicator.Size = new System.Drawing.Size(32, 30);
            this.mCadenceIndicator.TabIndex = 6;
            this.mCadenceIndicator.TabStop = false;
            // 
            // mHrmIndicator
            // 
            this.mHrmIndicator.Image = global::Ixtezo.Sycle.Properties.Resources.HRM_Disable_Small;
            this.mHrmIndicator.Location = new System.Drawing.Point(95, 434);
            this.mHrmIndicator.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.mHrmIndicator.Name = "mHrmIndicator";
            this.mHrmIndicator.Size = new System.Drawing.Size(32, 30);
            this.mHrmIndicator.TabIndex = 7;
            this.mHrmIndicator.TabStop = false;
            // 
            // mControlPanel
            // 
            this.mControlPanel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)));
            this.mControlPanel.Location = new System.Drawing.Point(15, 471);
            this.mControlPanel.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.mControlPanel.Name = "mControlPanel";
            this.mControlPanel.Size = new System.Drawing.Size(113, 263);
            this.mControlPanel.TabIndex = 8;
            // 
            // mCalibrate
            // 
            this.mCalibrate.Enabled = false;
            this.mCalibrate.Location = new System.Drawing.Point(15, 178);
            this.mCalibrate.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.mCalibrate.Name = "mCalibrate";
            this.mCalibrate.Size = new System.Drawing.Size(113, 57);
            this.mCalibrate.TabIndex = 2;
            this.mCalibrate.Text = "Calibrate";
            this.mCalibrate.UseVisualStyleBackColor = true;
            this.mCalibrate.Click += new System.EventHandler(this.OnCalibrate);
            // 
            // mMenuButton
            // 
            this.mMenuButton.Location = new System.Drawing.Point(16, 15);
            this.mMenuButton.Margin = new System.Windows.Forms.Padding(5);
            this.mMenuButton.Name = "mMenuButton";
            this.mMenuButton.Size = new System.Drawing.Size(112, 28);
            this.mMenuButton.TabIndex = 0;
            this.mMenuButton.Text = "Menu";
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1465, 766);
            this.Controls.Add(this.mMenuButton);
            this.Controls.Add(this.mControlPanel);
            this.Controls.Add(this.mHrmIndicator);
            this.Controls.Add(this.mCadenceIndicator);
            this.Controls.Add(this.mFeIndicator);
            this.Controls.Add(this.mPanel);
            this.Controls.Add(this.mCalibrate);
            this.Controls.Add(this.mConnectBtn);
            this.Controls.Add(this.mReRideBtn);
            this.Controls.Add(this.mWorkoutBtn);
            this.Controls.Add(this.mConfigurationBtn);
            this.Controls.Add(this.mPairBtn);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.Name = "Form1";
            this.Text = "Sycle";
            this.Shown += new System.EventHandler(this.OnFormShown);
            ((System.ComponentModel.ISupportInitialize)(this.mFeIndicator)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.mCadenceIndicator)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.mHrmIndicator)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.Button mPairBtn;
        private System.Windows.Forms.Button mWorkoutBtn;
        private System.Windows.Forms.Button mReRideBtn;
        private System.Windows.Forms.Button mConnectBtn;
        private System.Windows.Forms.Panel mPanel;
        internal System.Windows.Forms.Button mConfigurationBtn;
        private System.Windows.Forms.PictureBox mFeIndicator;
        private System.Windows.Forms.PictureBox mCadenceIndicator;
        private System.Windows.Forms.PictureBox mHrmIndicator;
        private System.Windows.Forms.Panel mControlPanel;
        private System.Windows.Forms.Button mCalibrate;
        private SplitButton mMenuButton;
    }
}
