/*
 * A WinForms user control with Load, New and Save split buttons, Start and Pause buttons, and a
 * percentage offset spinner. It does no work of its own: the constructor wires every button click,
 * menu item and spinner change to handler methods on the Training object it is given. The only
 * state it keeps is that Training reference.
 */
using System.Windows.Forms;

namespace Ixtezo.Sycle
{
    class TrainingControls : System.Windows.Forms.UserControl
    {
        private Training mTraining;

        internal TrainingControls(Training training)
        {
            // Must run before any handler is attached, because the buttons and the spinner are
            // created inside InitializeComponent and are null until then.
            InitializeComponent();
            mTraining = training;

            // The spinner's range is -20 to 20, set in InitializeComponent, and it is labelled
            // with a percent sign. Training receives every change.
            mPowerOffset.ValueChanged += mTraining.OnOffsetChanged;

            mStartBtn.Click += mTraining.OnStart;
            mPauseBtn.Click += mTraining.OnPause;

            // Each menu entry's text is passed with the handler that Training runs when the entry
            // is chosen.
            mLoadBtn.AddMenuItem("Load Interval Training...", mTraining.OnOpenIntervalTraining);
            mLoadBtn.AddMenuItem("Load Grade Training...", mTraining.OnOpenGradeTraining);
            mLoadBtn.AddMenuItem("Measure Heart Rate Maximum", mTraining.OnMeasureHeartRateMaximum);

            mNewBtn.AddMenuItem("New Power Interval Training", mTraining.OnNewPowerIntervalTraining);
            mNewBtn.AddMenuItem("New Heart Rate Interval Training", mTraining.OnNewHeartRateIntervalTraining);
            mNewBtn.AddMenuItem("New Grade Training", mTraining.OnNewGradeTraining);

            mSaveBtn.AddMenuItem("Save Training...", mTraining.OnSaveTraining);
            mSaveBtn.AddMenuItem("Save Ride Results...", mTraining.OnSaveRideResults);
        }

        protected override void Dispose( bool disposing)
        {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private System.ComponentModel.IContainer components = null;

        #region Component Designer generated code
        internal SplitButton mLoadBtn;

        internal SplitButton mNewBtn;
		internal SplitButton mSaveBtn;
		internal System.Windows.Forms.Button mStartBtn;
		internal System.Windows.Forms.Button mPauseBtn;

		/// <summary>
		/// The Minimum decimal's last int is the sign bit, so the range is -20 to +20.
		/// </summary>
		internal System.Windows.Forms.NumericUpDown mPowerOffset;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;

		private void InitializeComponent()
		{
            this.mStartBtn = new System.Windows.Forms.Button();
            this.mPauseBtn = new System.Windows.Forms.Button();
            this.mPowerOffset = new System.Windows.Forms.NumericUpDown();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.mSaveBtn = new Ixtezo.Sycle.SplitButton();
            this.mNewBtn = new Ixtezo.Sycle.SplitButton();
            this.mLoadBtn = new Ixtezo.Sycle.SplitButton();
            ((System.ComponentModel.ISupportInitialize)(this.mPowerOffset)).BeginInit();
            this.SuspendLayout();
            // 
            // mStartBtn
            // 
            this.mStartBtn.Location = new System.Drawing.Point(0, 58);
            this.mStartBtn.Name = "mStartBtn";
            this.mStartBtn.Size = new System.Drawing.Size(85, 23);
            this.mStartBtn.TabIndex = 1;
            this.mStartBtn.Text = "Start";
            this.mStartBtn.UseVisualStyleBackColor = true;
            // 
            // mPauseBtn
            // 
            this.mPauseBtn.Location = new System.Drawing.Point(0, 87);
            this.mPauseBtn.Name = "mPauseBtn";
            this.mPauseBtn.Size = new System.Drawing.Size(85, 23);
            this.mPauseBtn.TabIndex = 1;
            this.mPauseBtn.Text = "Pause";
            this.mPauseBtn.UseVisualStyleBackColor = true;
            // 
            // mPowerOffset
            // 
            this.mPowerOffset.Location = new System.Drawing.Point(3, 140);
            this.mPowerOffset.Maximum = new decimal(new int[] {
            20,
            0,
            0,
            0});
            this.mPowerOffset.Minimum = new decimal(new int[] {
            20,
            0,
            0,
            -2147483648});
            this.mPowerOffset.Name = "numericUpDown1";
            this.mPowerOffset.Size = new System.Drawing.Size(56, 20);
            this.mPowerOffset.TabIndex = 2;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(3, 124);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(35, 13);
            this.label1.TabIndex = 3;
            this.label1.Text = "Offset";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(65, 142);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(15, 13);
            this.label2.TabIndex = 3;
            this.label2.Text = "%";
            // 
            // mSaveBtn
            // 
            this.mSaveBtn.Location = new System.Drawing.Point(0, 174);
            this.mSaveBtn.Name = "mSaveBtn";
            this.mSaveBtn.Size = new System.Drawing.Size(85, 23);
            this.mSaveBtn.TabIndex = 0;
            this.mSaveBtn.Text = "Save  ";
            // 
            // mNewBtn
            // 
            this.mNewBtn.Location = new System.Drawing.Point(0, 29);
            this.mNewBtn.Name = "mNewBtn";
            this.mNewBtn.Size = new System.Drawing.Size(85, 23);
            this.mNewBtn.TabIndex = 0;
            this.mNewBtn.Text = "New  ";
            // 
            // mLoadBtn
            // 
            this.mLoadBtn.Location = new System.Drawing.Point(0, 0);
            this.mLoadBtn.Name = "mLoadBtn";
            this.mLoadBtn.Size = new System.Drawing.Size(85, 23);
            this.mLoadBtn.TabIndex = 0;
            this.mLoadBtn.Text = "Load  ";
            // 
            // TrainingControls
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.mPowerOffset);
            this.Controls.Add(this.mPauseBtn);
            this.Controls.Add(this.mStartBtn);
            this.Controls.Add(this.mSaveBtn);
            this.Controls.Add(this.mNewBtn);
            this.Controls.Add(this.mLoadBtn);
            this.Name = "TrainingControls";
            this.Size = new System.Drawing.Size(85, 251);
            ((System.ComponentModel.ISupportInitialize)(this.mPowerOffset)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
