namespace Ixtezo.Sycle
{
    partial class IntervalRampUpDownEditor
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

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.mPercentFtpBegin = new System.Windows.Forms.NumericUpDown();
            this.mBeginUnitsLbl = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.mPercentFtpEnd = new System.Windows.Forms.NumericUpDown();
            this.mEndUnitsLbl = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.mRampTime = new TimeUpDown();
            this.mRampSeconds = new System.Windows.Forms.CheckBox();
            ((System.ComponentModel.ISupportInitialize)(this.mPercentFtpBegin)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.mPercentFtpEnd)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.mRampTime)).BeginInit();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(82, 11);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(37, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Begin:";
            // 
            // mPercentFtpBegin
            // 
            this.mPercentFtpBegin.Location = new System.Drawing.Point(125, 9);
            this.mPercentFtpBegin.Maximum = new decimal(new int[] {
            300,
            0,
            0,
            0});
            this.mPercentFtpBegin.Name = "mPercentFtpBegin";
            this.mPercentFtpBegin.Size = new System.Drawing.Size(77, 20);
            this.mPercentFtpBegin.TabIndex = 1;
            this.mPercentFtpBegin.Value = new decimal(new int[] {
            40,
            0,
            0,
            0});
            // 
            // mBeginUnitsLbl
            // 
            this.mBeginUnitsLbl.AutoSize = true;
            this.mBeginUnitsLbl.Location = new System.Drawing.Point(208, 11);
            this.mBeginUnitsLbl.Name = "mBeginUnitsLbl";
            this.mBeginUnitsLbl.Size = new System.Drawing.Size(40, 13);
            this.mBeginUnitsLbl.TabIndex = 2;
            this.mBeginUnitsLbl.Text = "% FTP";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(90, 37);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(29, 13);
            this.label2.TabIndex = 3;
            this.label2.Text = "End:";
            // 
            // mPercentFtpEnd
            // 
            this.mPercentFtpEnd.Location = new System.Drawing.Point(125, 35);
            this.mPercentFtpEnd.Maximum = new decimal(new int[] {
            300,
            0,
            0,
            0});
            this.mPercentFtpEnd.Name = "mPercentFtpEnd";
            this.mPercentFtpEnd.Size = new System.Drawing.Size(77, 20);
            this.mPercentFtpEnd.TabIndex = 4;
            this.mPercentFtpEnd.Value = new decimal(new int[] {
            80,
            0,
            0,
            0});
            // 
            // mEndUnitsLbl
            // 
            this.mEndUnitsLbl.AutoSize = true;
            this.mEndUnitsLbl.Location = new System.Drawing.Point(208, 37);
            this.mEndUnitsLbl.Name = "mEndUnitsLbl";
            this.mEndUnitsLbl.Size = new System.Drawing.Size(40, 13);
            this.mEndUnitsLbl.TabIndex = 5;
            this.mEndUnitsLbl.Text = "% FTP";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(56, 63);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(63, 13);
            this.label3.TabIndex = 6;
            this.label3.Text = "Ramp Time:";
            // 
            // mRampTime
            // 
            this.mRampTime.DecimalPlaces = 1;
            this.mRampTime.Location = new System.Drawing.Point(125, 61);
            this.mRampTime.Maximum = new decimal(new int[] {
            65535,
            0,
            0,
            0});
            this.mRampTime.Name = "mRampTime";
            this.mRampTime.Size = new System.Drawing.Size(77, 20);
            this.mRampTime.TabIndex = 7;
            this.mRampTime.Value = 30F;
            // 
            // mRampSeconds
            // 
            this.mRampSeconds.AutoSize = true;
            this.mRampSeconds.CheckState = System.Windows.Forms.CheckState.Checked;
            this.mRampSeconds.Checked = true;
            this.mRampSeconds.Location = new System.Drawing.Point(208, 62);
            this.mRampSeconds.Name = "mRampSeconds";
            this.mRampSeconds.Size = new System.Drawing.Size(68, 17);
            this.mRampSeconds.TabIndex = 8;
            this.mRampSeconds.Text = "Seconds";
            this.mRampSeconds.UseVisualStyleBackColor = true;
            // 
            // IntervalRampUpDownEditor
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.label1);
            this.Controls.Add(this.mPercentFtpBegin);
            this.Controls.Add(this.mBeginUnitsLbl);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.mPercentFtpEnd);
            this.Controls.Add(this.mEndUnitsLbl);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.mRampTime);
            this.Controls.Add(this.mRampSeconds);
            this.Name = "IntervalRampUpDownEditor";
            this.Size = new System.Drawing.Size(347, 143);
            ((System.ComponentModel.ISupportInitialize)(this.mPercentFtpBegin)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.mPercentFtpEnd)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.mRampTime)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label label1;
        internal System.Windows.Forms.NumericUpDown mPercentFtpBegin;
        private System.Windows.Forms.Label mBeginUnitsLbl;
        private System.Windows.Forms.Label label2;
        internal System.Windows.Forms.NumericUpDown mPercentFtpEnd;
        private System.Windows.Forms.Label mEndUnitsLbl;
        private System.Windows.Forms.Label label3;
        internal TimeUpDown mRampTime;
        internal System.Windows.Forms.CheckBox mRampSeconds;
    }
}
