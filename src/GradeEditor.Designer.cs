namespace Ixtezo.Sycle
{
    partial class GradeEditor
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
            this.mGrade = new System.Windows.Forms.NumericUpDown();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.mDistance = new System.Windows.Forms.NumericUpDown();
            this.mDistanceUnitsLbl = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.mGrade)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.mDistance)).BeginInit();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(80, 11);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(39, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Grade:";
            // 
            // mGrade
            // 
            this.mGrade.DecimalPlaces = 1;
            this.mGrade.Increment = new decimal(new int[] {
            1,
            0,
            0,
            65536});
            this.mGrade.Location = new System.Drawing.Point(125, 9);
            this.mGrade.Maximum = new decimal(new int[] {
            20,
            0,
            0,
            0});
            this.mGrade.Minimum = new decimal(new int[] {
            20,
            0,
            0,
            -2147483648});
            this.mGrade.Name = "mGrade";
            this.mGrade.Size = new System.Drawing.Size(77, 20);
            this.mGrade.TabIndex = 1;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(208, 11);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(43, 13);
            this.label2.TabIndex = 2;
            this.label2.Text = "percent";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(67, 37);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(52, 13);
            this.label3.TabIndex = 3;
            this.label3.Text = "Distance:";
            // 
            // mDistance
            // 
            this.mDistance.DecimalPlaces = 1;
            this.mDistance.Increment = new decimal(new int[] {
            1,
            0,
            0,
            65536});
            this.mDistance.Location = new System.Drawing.Point(125, 35);
            this.mDistance.Maximum = new decimal(new int[] {
            300,
            0,
            0,
            0});
            this.mDistance.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            65536});
            this.mDistance.Name = "mDistance";
            this.mDistance.Size = new System.Drawing.Size(77, 20);
            this.mDistance.TabIndex = 4;
            this.mDistance.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // mDistanceUnitsLbl
            // 
            this.mDistanceUnitsLbl.AutoSize = true;
            this.mDistanceUnitsLbl.Location = new System.Drawing.Point(208, 37);
            this.mDistanceUnitsLbl.Name = "mDistanceUnitsLbl";
            this.mDistanceUnitsLbl.Size = new System.Drawing.Size(54, 13);
            this.mDistanceUnitsLbl.TabIndex = 5;
            this.mDistanceUnitsLbl.Text = "kilometers";
            // 
            // GradeEditor
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.label1);
            this.Controls.Add(this.mGrade);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.mDistance);
            this.Controls.Add(this.mDistanceUnitsLbl);
            this.Name = "GradeEditor";
            this.Size = new System.Drawing.Size(347, 143);
            ((System.ComponentModel.ISupportInitialize)(this.mGrade)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.mDistance)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label label1;
        internal System.Windows.Forms.NumericUpDown mGrade;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        internal System.Windows.Forms.NumericUpDown mDistance;
        private System.Windows.Forms.Label mDistanceUnitsLbl;
    }
}
