namespace Ixtezo.Sycle
{
    partial class IntervalPairEditor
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
            this.mPercentFtpFirst = new System.Windows.Forms.NumericUpDown();
            this.mFirstUnitsLbl = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.mFirstIntervalTime = new System.Windows.Forms.NumericUpDown();
            this.mFirstIntervalSeconds = new System.Windows.Forms.CheckBox();
            this.label3 = new System.Windows.Forms.Label();
            this.mPercentFtpSecond = new System.Windows.Forms.NumericUpDown();
            this.mSecondUnitsLbl = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.mSecondIntervalTime = new System.Windows.Forms.NumericUpDown();
            this.mSecondIntervalSeconds = new System.Windows.Forms.CheckBox();
            this.label5 = new System.Windows.Forms.Label();
            this.mIterations = new System.Windows.Forms.NumericUpDown();
            ((System.ComponentModel.ISupportInitialize)(this.mPercentFtpFirst)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.mFirstIntervalTime)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.mPercentFtpSecond)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.mSecondIntervalTime)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.mIterations)).BeginInit();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(44, 11);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(75, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "First Interval:";
            // 
            // mPercentFtpFirst
            // 
            this.mPercentFtpFirst.Location = new System.Drawing.Point(125, 9);
            this.mPercentFtpFirst.Maximum = new decimal(new int[] {
            300,
            0,
            0,
            0});
            this.mPercentFtpFirst.Name = "mPercentFtpFirst";
            this.mPercentFtpFirst.Size = new System.Drawing.Size(77, 20);
            this.mPercentFtpFirst.TabIndex = 1;
            this.mPercentFtpFirst.Value = new decimal(new int[] {
            90,
            0,
            0,
            0});
            // 
            // mFirstUnitsLbl
            // 
            this.mFirstUnitsLbl.AutoSize = true;
            this.mFirstUnitsLbl.Location = new System.Drawing.Point(208, 11);
            this.mFirstUnitsLbl.Name = "mFirstUnitsLbl";
            this.mFirstUnitsLbl.Size = new System.Drawing.Size(40, 13);
            this.mFirstUnitsLbl.TabIndex = 2;
            this.mFirstUnitsLbl.Text = "% FTP";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(58, 37);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(61, 13);
            this.label2.TabIndex = 3;
            this.label2.Text = "First Time:";
            // 
            // mFirstIntervalTime
            // 
            this.mFirstIntervalTime.DecimalPlaces = 1;
            this.mFirstIntervalTime.Location = new System.Drawing.Point(125, 35);
            this.mFirstIntervalTime.Maximum = new decimal(new int[] {
            65535,
            0,
            0,
            0});
            this.mFirstIntervalTime.Name = "mFirstIntervalTime";
            this.mFirstIntervalTime.Size = new System.Drawing.Size(77, 20);
            this.mFirstIntervalTime.TabIndex = 4;
            this.mFirstIntervalTime.Value = new decimal(new int[] {
            60,
            0,
            0,
            0});
            // 
            // mFirstIntervalSeconds
            // 
            this.mFirstIntervalSeconds.AutoSize = true;
            this.mFirstIntervalSeconds.CheckState = System.Windows.Forms.CheckState.Checked;
            this.mFirstIntervalSeconds.Checked = true;
            this.mFirstIntervalSeconds.Location = new System.Drawing.Point(208, 36);
            this.mFirstIntervalSeconds.Name = "mFirstIntervalSeconds";
            this.mFirstIntervalSeconds.Size = new System.Drawing.Size(68, 17);
            this.mFirstIntervalSeconds.TabIndex = 5;
            this.mFirstIntervalSeconds.Text = "Seconds";
            this.mFirstIntervalSeconds.UseVisualStyleBackColor = true;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(31, 63);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(88, 13);
            this.label3.TabIndex = 6;
            this.label3.Text = "Second Interval:";
            // 
            // mPercentFtpSecond
            // 
            this.mPercentFtpSecond.Location = new System.Drawing.Point(125, 61);
            this.mPercentFtpSecond.Maximum = new decimal(new int[] {
            300,
            0,
            0,
            0});
            this.mPercentFtpSecond.Name = "mPercentFtpSecond";
            this.mPercentFtpSecond.Size = new System.Drawing.Size(77, 20);
            this.mPercentFtpSecond.TabIndex = 7;
            this.mPercentFtpSecond.Value = new decimal(new int[] {
            60,
            0,
            0,
            0});
            // 
            // mSecondUnitsLbl
            // 
            this.mSecondUnitsLbl.AutoSize = true;
            this.mSecondUnitsLbl.Location = new System.Drawing.Point(208, 63);
            this.mSecondUnitsLbl.Name = "mSecondUnitsLbl";
            this.mSecondUnitsLbl.Size = new System.Drawing.Size(40, 13);
            this.mSecondUnitsLbl.TabIndex = 8;
            this.mSecondUnitsLbl.Text = "% FTP";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(45, 89);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(74, 13);
            this.label4.TabIndex = 9;
            this.label4.Text = "Second Time:";
            // 
            // mSecondIntervalTime
            // 
            this.mSecondIntervalTime.DecimalPlaces = 1;
            this.mSecondIntervalTime.Location = new System.Drawing.Point(125, 87);
            this.mSecondIntervalTime.Maximum = new decimal(new int[] {
            65535,
            0,
            0,
            0});
            this.mSecondIntervalTime.Name = "mSecondIntervalTime";
            this.mSecondIntervalTime.Size = new System.Drawing.Size(77, 20);
            this.mSecondIntervalTime.TabIndex = 10;
            this.mSecondIntervalTime.Value = new decimal(new int[] {
            60,
            0,
            0,
            0});
            // 
            // mSecondIntervalSeconds
            // 
            this.mSecondIntervalSeconds.AutoSize = true;
            this.mSecondIntervalSeconds.CheckState = System.Windows.Forms.CheckState.Checked;
            this.mSecondIntervalSeconds.Checked = true;
            this.mSecondIntervalSeconds.Location = new System.Drawing.Point(208, 88);
            this.mSecondIntervalSeconds.Name = "mSecondIntervalSeconds";
            this.mSecondIntervalSeconds.Size = new System.Drawing.Size(68, 17);
            this.mSecondIntervalSeconds.TabIndex = 11;
            this.mSecondIntervalSeconds.Text = "Seconds";
            this.mSecondIntervalSeconds.UseVisualStyleBackColor = true;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(63, 115);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(56, 13);
            this.label5.TabIndex = 12;
            this.label5.Text = "Iterations:";
            // 
            // mIterations
            // 
            this.mIterations.Location = new System.Drawing.Point(125, 113);
            this.mIterations.Maximum = new decimal(new int[] {
            100,
            0,
            0,
            0});
            this.mIterations.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.mIterations.Name = "mIterations";
            this.mIterations.Size = new System.Drawing.Size(77, 20);
            this.mIterations.TabIndex = 13;
            this.mIterations.Value = new decimal(new int[] {
            4,
            0,
            0,
            0});
            // 
            // IntervalPairEditor
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.label1);
            this.Controls.Add(this.mPercentFtpFirst);
            this.Controls.Add(this.mFirstUnitsLbl);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.mFirstIntervalTime);
            this.Controls.Add(this.mFirstIntervalSeconds);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.mPercentFtpSecond);
            this.Controls.Add(this.mSecondUnitsLbl);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.mSecondIntervalTime);
            this.Controls.Add(this.mSecondIntervalSeconds);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.mIterations);
            this.Name = "IntervalPairEditor";
            this.Size = new System.Drawing.Size(347, 143);
            ((System.ComponentModel.ISupportInitialize)(this.mPercentFtpFirst)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.mFirstIntervalTime)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.mPercentFtpSecond)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.mSecondIntervalTime)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.mIterations)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label label1;
        internal System.Windows.Forms.NumericUpDown mPercentFtpFirst;
        private System.Windows.Forms.Label mFirstUnitsLbl;
        private System.Windows.Forms.Label label2;
        internal System.Windows.Forms.NumericUpDown mFirstIntervalTime;
        internal System.Windows.Forms.CheckBox mFirstIntervalSeconds;
        private System.Windows.Forms.Label label3;
        internal System.Windows.Forms.NumericUpDown mPercentFtpSecond;
        private System.Windows.Forms.Label mSecondUnitsLbl;
        private System.Windows.Forms.Label label4;
        internal System.Windows.Forms.NumericUpDown mSecondIntervalTime;
        internal System.Windows.Forms.CheckBox mSecondIntervalSeconds;
        private System.Windows.Forms.Label label5;
        internal System.Windows.Forms.NumericUpDown mIterations;
    }
}
