namespace Ixtezo.Sycle
{
    partial class Calibration
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Calibration));
            this.label1 = new System.Windows.Forms.Label();
            this.mResult = new System.Windows.Forms.Label();
            this.mCalibrateBtn = new System.Windows.Forms.Button();
            this.mCloseBtn = new System.Windows.Forms.Button();
            this.mTimer = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(12, 9);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(336, 42);
            this.label1.TabIndex = 0;
            this.label1.Text = "Press Calibrate and follow the trainer: for the spin-down, pedal up to speed, then stop pedalling and let the wheel run down.";
            // 
            // mResult
            // 
            this.mResult.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.mResult.Location = new System.Drawing.Point(12, 57);
            this.mResult.Name = "mResult";
            this.mResult.Size = new System.Drawing.Size(336, 60);
            this.mResult.TabIndex = 1;
            // 
            // mCalibrateBtn
            // 
            this.mCalibrateBtn.Location = new System.Drawing.Point(192, 128);
            this.mCalibrateBtn.Name = "mCalibrateBtn";
            this.mCalibrateBtn.Size = new System.Drawing.Size(75, 23);
            this.mCalibrateBtn.TabIndex = 2;
            this.mCalibrateBtn.Text = "Calibrate";
            this.mCalibrateBtn.UseVisualStyleBackColor = true;
            this.mCalibrateBtn.Click += new System.EventHandler(this.OnCalibrate);
            // 
            // mCloseBtn
            // 
            this.mCloseBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.mCloseBtn.Location = new System.Drawing.Point(273, 128);
            this.mCloseBtn.Name = "mCloseBtn";
            this.mCloseBtn.Size = new System.Drawing.Size(75, 23);
            this.mCloseBtn.TabIndex = 3;
            this.mCloseBtn.Text = "Close";
            this.mCloseBtn.UseVisualStyleBackColor = true;
            // 
            // mTimer
            // 
            this.mTimer.Interval = 30000;
            this.mTimer.Tick += new System.EventHandler(this.OnTimeout);
            // 
            // Calibration
            // 
            this.AcceptButton = this.mCalibrateBtn;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.mCloseBtn;
            this.ClientSize = new System.Drawing.Size(360, 163);
            this.Controls.Add(this.mCloseBtn);
            this.Controls.Add(this.mCalibrateBtn);
            this.Controls.Add(this.mResult);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Calibration";
            this.ShowInTaskbar = false;
            this.Text = "Calibration";
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label mResult;
        private System.Windows.Forms.Button mCalibrateBtn;
        private System.Windows.Forms.Button mCloseBtn;
        private System.Windows.Forms.Timer mTimer;
    }
}
