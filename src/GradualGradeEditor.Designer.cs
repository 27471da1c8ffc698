namespace Ixtezo.Sycle
{
    partial class GradualGradeEditor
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
            this.label7 = new System.Windows.Forms.Label();
            this.mStartGrade = new System.Windows.Forms.NumericUpDown();
            this.mSegmentLength = new System.Windows.Forms.NumericUpDown();
            this.mNumberOfSegments = new System.Windows.Forms.NumericUpDown();
            this.mEndGrade = new System.Windows.Forms.NumericUpDown();
            this.label11 = new System.Windows.Forms.Label();
            this.label9 = new System.Windows.Forms.Label();
            this.label10 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.mDistanceUnitsLbl = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.mStartGrade)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.mSegmentLength)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.mNumberOfSegments)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.mEndGrade)).BeginInit();
            this.SuspendLayout();
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(55, 11);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(64, 13);
            this.label7.TabIndex = 11;
            this.label7.Text = "Start Grade:";
            // 
            // mStartGrade
            // 
            this.mStartGrade.DecimalPlaces = 1;
            this.mStartGrade.Increment = new decimal(new int[] {
            1,
            0,
            0,
            65536});
            this.mStartGrade.Location = new System.Drawing.Point(125, 9);
            this.mStartGrade.Maximum = new decimal(new int[] {
            20,
            0,
            0,
            0});
            this.mStartGrade.Minimum = new decimal(new int[] {
            20,
            0,
            0,
            -2147483648});
            this.mStartGrade.Name = "mStartGrade";
            this.mStartGrade.Size = new System.Drawing.Size(77, 20);
            this.mStartGrade.TabIndex = 7;
            // 
            // mSegmentLength
            // 
            this.mSegmentLength.DecimalPlaces = 1;
            this.mSegmentLength.Increment = new decimal(new int[] {
            1,
            0,
            0,
            65536});
            this.mSegmentLength.Location = new System.Drawing.Point(125, 61);
            this.mSegmentLength.Maximum = new decimal(new int[] {
            300,
            0,
            0,
            0});
            this.mSegmentLength.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            65536});
            this.mSegmentLength.Name = "mSegmentLength";
            this.mSegmentLength.Size = new System.Drawing.Size(77, 20);
            this.mSegmentLength.TabIndex = 8;
            this.mSegmentLength.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // mNumberOfSegments
            // 
            this.mNumberOfSegments.Location = new System.Drawing.Point(125, 87);
            this.mNumberOfSegments.Maximum = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this.mNumberOfSegments.Minimum = new decimal(new int[] {
            2,
            0,
            0,
            0});
            this.mNumberOfSegments.Name = "mNumberOfSegments";
            this.mNumberOfSegments.Size = new System.Drawing.Size(77, 20);
            this.mNumberOfSegments.TabIndex = 9;
            this.mNumberOfSegments.Value = new decimal(new int[] {
            2,
            0,
            0,
            0});
            // 
            // mEndGrade
            // 
            this.mEndGrade.DecimalPlaces = 1;
            this.mEndGrade.Increment = new decimal(new int[] {
            1,
            0,
            0,
            65536});
            this.mEndGrade.Location = new System.Drawing.Point(125, 35);
            this.mEndGrade.Maximum = new decimal(new int[] {
            20,
            0,
            0,
            0});
            this.mEndGrade.Minimum = new decimal(new int[] {
            20,
            0,
            0,
            -2147483648});
            this.mEndGrade.Name = "mEndGrade";
            this.mEndGrade.Size = new System.Drawing.Size(77, 20);
            this.mEndGrade.TabIndex = 10;
            this.mEndGrade.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // label11
            // 
            this.label11.AutoSize = true;
            this.label11.Location = new System.Drawing.Point(10, 89);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(109, 13);
            this.label11.TabIndex = 12;
            this.label11.Text = "Number of Segments:";
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(10, 63);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(115, 13);
            this.label9.TabIndex = 13;
            this.label9.Text = "Total Segment Length:";
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Location = new System.Drawing.Point(58, 37);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(61, 13);
            this.label10.TabIndex = 14;
            this.label10.Text = "End Grade:";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(208, 11);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(43, 13);
            this.label1.TabIndex = 11;
            this.label1.Text = "percent";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(208, 37);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(43, 13);
            this.label2.TabIndex = 11;
            this.label2.Text = "percent";
            // 
            // mDistanceUnitsLbl
            // 
            this.mDistanceUnitsLbl.AutoSize = true;
            this.mDistanceUnitsLbl.Location = new System.Drawing.Point(208, 63);
            this.mDistanceUnitsLbl.Name = "mDistanceUnitsLbl";
            this.mDistanceUnitsLbl.Size = new System.Drawing.Size(54, 13);
            this.mDistanceUnitsLbl.TabIndex = 11;
            this.mDistanceUnitsLbl.Text = "kilometers";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(10, 121);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(291, 13);
            this.label4.TabIndex = 13;
            this.label4.Text = "Total segment length is the combined length of all segments.";
            // 
            // GradualGradeEditor
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.mDistanceUnitsLbl);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.mStartGrade);
            this.Controls.Add(this.mSegmentLength);
            this.Controls.Add(this.mNumberOfSegments);
            this.Controls.Add(this.mEndGrade);
            this.Controls.Add(this.label11);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label9);
            this.Controls.Add(this.label10);
            this.Name = "GradualGradeEditor";
            this.Size = new System.Drawing.Size(347, 143);
            ((System.ComponentModel.ISupportInitialize)(this.mStartGrade)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.mSegmentLength)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.mNumberOfSegments)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.mEndGrade)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.Label label10;
        internal System.Windows.Forms.NumericUpDown mStartGrade;
        internal System.Windows.Forms.NumericUpDown mSegmentLength;
        internal System.Windows.Forms.NumericUpDown mNumberOfSegments;
        internal System.Windows.Forms.NumericUpDown mEndGrade;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label mDistanceUnitsLbl;
        private System.Windows.Forms.Label label4;
    }
}
