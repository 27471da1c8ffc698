namespace Ixtezo.Sycle
{
    partial class IntervalPlateauEditor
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
            this.mPlateauPercentFtp = new System.Windows.Forms.NumericUpDown();
            this.mPercentUnitsLbl = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.mPlateauTime = new TimeUpDown();
            this.mPlateauSeconds = new System.Windows.Forms.CheckBox();
            ((System.ComponentModel.ISupportInitialize)(this.mPlateauPercentFtp)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.mPlateauTime)).BeginInit();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(83, 11);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(36, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Level:";
            // 
            // mPlateauPercentFtp
            // 
            this.mPlateauPercentFtp.Location = new System.Drawing.Point(125, 9);
            this.mPlateauPercentFtp.Maximum = new decimal(new int[] {
            300,
            0,
            0,
            0});
            this.mPlateauPercentFtp.Name = "mPlateauPercentFtp";
            this.mPlateauPercentFtp.Size = new System.Drawing.Size(77, 20);
            this.mPlateauPercentFtp.TabIndex = 1;
            this.mPlateauPercentFtp.Value = new decimal(new int[] {
            80,
            0,
            0,
            0});
            // 
            // mPercentUnitsLbl
            // 
            this.mPercentUnitsLbl.AutoSize = true;
            this.mPercentUnitsLbl.Location = new System.Drawing.Point(208, 11);
            this.mPercentUnitsLbl.Name = "mPercentUnitsLbl";
            this.mPercentUnitsLbl.Size = new System.Drawing.Size(40, 13);
            this.mPercentUnitsLbl.TabIndex = 2;
            this.mPercentUnitsLbl.Text = "% FTP";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(86, 37);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(33, 13);
            this.label2.TabIndex = 3;
            this.label2.Text = "Time:";
            // 
            // mPlateauTime
            // 
            this.mPlateauTime.DecimalPlaces = 1;
            this.mPlateauTime.Location = new System.Drawing.Point(125, 35);
            this.mPlateauTime.Maximum = new decimal(new int[] {
            65535,
            0,
            0,
            0});
            this.mPlateauTime.Name = "mPlateauTime";
            this.mPlateauTime.Size = new System.Drawing.Size(77, 20);
            this.mPlateauTime.TabIndex = 4;
            this.mPlateauTime.Value = 30F;
            // 
            // mPlateauSeconds
            // 
            this.mPlateauSeconds.AutoSize = true;
            this.mPlateauSeconds.CheckState = System.Windows.Forms.CheckState.Checked;
            this.mPlateauSeconds.Checked = true;
            this.mPlateauSeconds.Location = new System.Drawing.Point(208, 36);
            this.mPlateauSeconds.Name = "mPlateauSeconds";
            this.mPlateauSeconds.Size = new System.Drawing.Size(68, 17);
            this.mPlateauSeconds.TabIndex = 5;
            this.mPlateauSeconds.Text = "Seconds";
            this.mPlateauSeconds.UseVisualStyleBackColor = true;
            // 
            // IntervalPlateauEditor
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.label1);
            this.Controls.Add(this.mPlateauPercentFtp);
            this.Controls.Add(this.mPercentUnitsLbl);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.mPlateauTime);
            this.Controls.Add(this.mPlateauSeconds);
            this.Name = "IntervalPlateauEditor";
            this.Size = new System.Drawing.Size(347, 143);
            ((System.ComponentModel.ISupportInitialize)(this.mPlateauPercentFtp)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.mPlateauTime)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label label1;
        internal System.Windows.Forms.NumericUpDown mPlateauPercentFtp;
        private System.Windows.Forms.Label mPercentUnitsLbl;
        private System.Windows.Forms.Label label2;
        internal TimeUpDown mPlateauTime;
        internal System.Windows.Forms.CheckBox mPlateauSeconds;
    }
}
