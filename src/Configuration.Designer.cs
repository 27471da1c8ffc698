namespace Ixtezo.Sycle
{
	partial class Configuration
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Configuration));
			this.mPages = new System.Windows.Forms.TabControl();
			this.mRiderPage = new System.Windows.Forms.TabPage();
			this.mPowerZonesPage = new System.Windows.Forms.TabPage();
			this.mHeartZonesPage = new System.Windows.Forms.TabPage();
			this.mWorkoutPage = new System.Windows.Forms.TabPage();
			this.mStravaPage = new System.Windows.Forms.TabPage();
			this.label1 = new System.Windows.Forms.Label();
			this.mMetric = new System.Windows.Forms.RadioButton();
			this.mImperial = new System.Windows.Forms.RadioButton();
			this.label2 = new System.Windows.Forms.Label();
			this.mHeight = new System.Windows.Forms.NumericUpDown();
			this.mHeightUnits = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.mWeight = new System.Windows.Forms.NumericUpDown();
			this.mWeightUnits = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.mBikeWeight = new System.Windows.Forms.NumericUpDown();
			this.mBikeWeightUnits = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.mFtp = new System.Windows.Forms.NumericUpDown();
			this.label6 = new System.Windows.Forms.Label();
			this.mMaxHeartRate = new System.Windows.Forms.NumericUpDown();
			this.label7 = new System.Windows.Forms.Label();
			this.mLTHR = new System.Windows.Forms.NumericUpDown();
			this.label8 = new System.Windows.Forms.Label();
			this.mWheelCircumference = new System.Windows.Forms.NumericUpDown();
			this.mWheelUnits = new System.Windows.Forms.Label();
			this.label9 = new System.Windows.Forms.Label();
			this.mMinimumGrade = new System.Windows.Forms.NumericUpDown();
			this.label10 = new System.Windows.Forms.Label();
			this.mMaximumGrade = new System.Windows.Forms.NumericUpDown();
			this.mPowerZones = new Ixtezo.Sycle.PowerZoneSettings();
			this.mHeartZones = new Ixtezo.Sycle.PowerZoneSettings();
			this.mWorkout = new Ixtezo.Sycle.Workout();
			this.mStrava = new Ixtezo.Sycle.Strava();
			this.mOK = new System.Windows.Forms.Button();
			this.mCancel = new System.Windows.Forms.Button();
			this.mPages.SuspendLayout();
			this.mRiderPage.SuspendLayout();
			this.mPowerZonesPage.SuspendLayout();
			this.mHeartZonesPage.SuspendLayout();
			this.mWorkoutPage.SuspendLayout();
			this.mStravaPage.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.mHeight)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.mWeight)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.mBikeWeight)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.mFtp)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.mMaxHeartRate)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.mLTHR)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.mWheelCircumference)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.mMinimumGrade)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.mMaximumGrade)).BeginInit();
			this.SuspendLayout();
			// 
			// mPages
			// 
			this.mPages.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
			| System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.mPages.Controls.Add(this.mRiderPage);
			this.mPages.Controls.Add(this.mPowerZonesPage);
			this.mPages.Controls.Add(this.mHeartZonesPage);
			this.mPages.Controls.Add(this.mWorkoutPage);
			this.mPages.Controls.Add(this.mStravaPage);
			this.mPages.Location = new System.Drawing.Point(12, 12);
			this.mPages.Name = "mPages";
			this.mPages.SelectedIndex = 0;
			this.mPages.Size = new System.Drawing.Size(400, 330);
			this.mPages.TabIndex = 0;
			// 
			// mRiderPage
			// 
			this.mRiderPage.Controls.Add(this.label1);
			this.mRiderPage.Controls.Add(this.mMetric);
			this.mRiderPage.Controls.Add(this.mImperial);
			this.mRiderPage.Controls.Add(this.label2);
			this.mRiderPage.Controls.Add(this.mHeight);
			this.mRiderPage.Controls.Add(this.mHeightUnits);
			this.mRiderPage.Controls.Add(this.label3);
			this.mRiderPage.Controls.Add(this.mWeight);
			this.mRiderPage.Controls.Add(this.mWeightUnits);
			this.mRiderPage.Controls.Add(this.label4);
			this.mRiderPage.Controls.Add(this.mBikeWeight);
			this.mRiderPage.Controls.Add(this.mBikeWeightUnits);
			this.mRiderPage.Controls.Add(this.label5);
			this.mRiderPage.Controls.Add(this.mFtp);
			this.mRiderPage.Controls.Add(this.label6);
			this.mRiderPage.Controls.Add(this.mMaxHeartRate);
			this.mRiderPage.Controls.Add(this.label7);
			this.mRiderPage.Controls.Add(this.mLTHR);
			this.mRiderPage.Controls.Add(this.label8);
			this.mRiderPage.Controls.Add(this.mWheelCircumference);
			this.mRiderPage.Controls.Add(this.mWheelUnits);
			this.mRiderPage.Controls.Add(this.label9);
			this.mRiderPage.Controls.Add(this.mMinimumGrade);
			this.mRiderPage.Controls.Add(this.label10);
			this.mRiderPage.Controls.Add(this.mMaximumGrade);
			this.mRiderPage.Location = new System.Drawing.Point(4, 22);
			this.mRiderPage.Name = "mRiderPage";
			this.mRiderPage.Padding = new System.Windows.Forms.Padding(3);
			this.mRiderPage.Size = new System.Drawing.Size(392, 304);
			this.mRiderPage.TabIndex = 0;
			this.mRiderPage.Text = "Rider";
			this.mRiderPage.UseVisualStyleBackColor = true;
			// 
			// mPowerZonesPage
			// 
			this.mPowerZonesPage.Controls.Add(this.mPowerZones);
			this.mPowerZonesPage.Location = new System.Drawing.Point(4, 22);
			this.mPowerZonesPage.Name = "mPowerZonesPage";
			this.mPowerZonesPage.Padding = new System.Windows.Forms.Padding(3);
			this.mPowerZonesPage.Size = new System.Drawing.Size(392, 304);
			this.mPowerZonesPage.TabIndex = 1;
			this.mPowerZonesPage.Text = "Power Zones";
			this.mPowerZonesPage.UseVisualStyleBackColor = true;
			// 
			// mHeartZonesPage
			// 
			this.mHeartZonesPage.Controls.Add(this.mHeartZones);
			this.mHeartZonesPage.Location = new System.Drawing.Point(4, 22);
			this.mHeartZonesPage.Name = "mHeartZonesPage";
			this.mHeartZonesPage.Padding = new System.Windows.Forms.Padding(3);
			this.mHeartZonesPage.Size = new System.Drawing.Size(392, 304);
			this.mHeartZonesPage.TabIndex = 2;
			this.mHeartZonesPage.Text = "Heart Rate Zones";
			this.mHeartZonesPage.UseVisualStyleBackColor = true;
			// 
			// mWorkoutPage
			// 
			this.mWorkoutPage.Controls.Add(this.mWorkout);
			this.mWorkoutPage.Location = new System.Drawing.Point(4, 22);
			this.mWorkoutPage.Name = "mWorkoutPage";
			this.mWorkoutPage.Padding = new System.Windows.Forms.Padding(3);
			this.mWorkoutPage.Size = new System.Drawing.Size(392, 304);
			this.mWorkoutPage.TabIndex = 3;
			this.mWorkoutPage.Text = "Workout";
			this.mWorkoutPage.UseVisualStyleBackColor = true;
			// 
			// mStravaPage
			// 
			this.mStravaPage.Controls.Add(this.mStrava);
			this.mStravaPage.Location = new System.Drawing.Point(4, 22);
			this.mStravaPage.Name = "mStravaPage";
			this.mStravaPage.Padding = new System.Windows.Forms.Padding(3);
			this.mStravaPage.Size = new System.Drawing.Size(392, 304);
			this.mStravaPage.TabIndex = 4;
			this.mStravaPage.Text = "Strava";
			this.mStravaPage.UseVisualStyleBackColor = true;
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(12, 16);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(35, 13);
			this.label1.TabIndex = 0;
			this.label1.Text = "Units";
			// 
			// mMetric
			// 
			this.mMetric.AutoSize = true;
			this.mMetric.Location = new System.Drawing.Point(180, 14);
			this.mMetric.Name = "mMetric";
			this.mMetric.Size = new System.Drawing.Size(60, 17);
			this.mMetric.TabIndex = 1;
			this.mMetric.TabStop = true;
			this.mMetric.Text = "Metric";
			this.mMetric.UseVisualStyleBackColor = true;
			this.mMetric.CheckedChanged += new System.EventHandler(this.OnUnitsChanged);
			// 
			// mImperial
			// 
			this.mImperial.AutoSize = true;
			this.mImperial.Location = new System.Drawing.Point(250, 14);
			this.mImperial.Name = "mImperial";
			this.mImperial.Size = new System.Drawing.Size(60, 17);
			this.mImperial.TabIndex = 2;
			this.mImperial.TabStop = true;
			this.mImperial.Text = "Imperial";
			this.mImperial.UseVisualStyleBackColor = true;
			this.mImperial.CheckedChanged += new System.EventHandler(this.OnUnitsChanged);
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(12, 48);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(42, 13);
			this.label2.TabIndex = 3;
			this.label2.Text = "Height";
			// 
			// mHeight
			// 
			this.mHeight.DecimalPlaces = 1;
			this.mHeight.Location = new System.Drawing.Point(180, 46);
			this.mHeight.Maximum = new decimal(new int[] {
			300,
			0,
			0,
			0});
			this.mHeight.Name = "mHeight";
			this.mHeight.Size = new System.Drawing.Size(80, 20);
			this.mHeight.TabIndex = 4;
			// 
			// mHeightUnits
			// 
			this.mHeightUnits.AutoSize = true;
			this.mHeightUnits.Location = new System.Drawing.Point(266, 48);
			this.mHeightUnits.Name = "mHeightUnits";
			this.mHeightUnits.Size = new System.Drawing.Size(15, 13);
			this.mHeightUnits.TabIndex = 5;
			this.mHeightUnits.Text = "cm";
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Location = new System.Drawing.Point(12, 76);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(42, 13);
			this.label3.TabIndex = 6;
			this.label3.Text = "Weight";
			// 
			// mWeight
			// 
			this.mWeight.DecimalPlaces = 1;
			this.mWeight.Location = new System.Drawing.Point(180, 74);
			this.mWeight.Maximum = new decimal(new int[] {
			1000,
			0,
			0,
			0});
			this.mWeight.Name = "mWeight";
			this.mWeight.Size = new System.Drawing.Size(80, 20);
			this.mWeight.TabIndex = 7;
			// 
			// mWeightUnits
			// 
			this.mWeightUnits.AutoSize = true;
			this.mWeightUnits.Location = new System.Drawing.Point(266, 76);
			this.mWeightUnits.Name = "mWeightUnits";
			this.mWeightUnits.Size = new System.Drawing.Size(15, 13);
			this.mWeightUnits.TabIndex = 8;
			this.mWeightUnits.Text = "cm";
			// 
			// label4
			// 
			this.label4.AutoSize = true;
			this.label4.Location = new System.Drawing.Point(12, 104);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(77, 13);
			this.label4.TabIndex = 9;
			this.label4.Text = "Bike weight";
			// 
			// mBikeWeight
			// 
			this.mBikeWeight.DecimalPlaces = 1;
			this.mBikeWeight.Location = new System.Drawing.Point(180, 102);
			this.mBikeWeight.Maximum = new decimal(new int[] {
			250,
			0,
			0,
			0});
			this.mBikeWeight.Name = "mBikeWeight";
			this.mBikeWeight.Size = new System.Drawing.Size(80, 20);
			this.mBikeWeight.TabIndex = 10;
			// 
			// mBikeWeightUnits
			// 
			this.mBikeWeightUnits.AutoSize = true;
			this.mBikeWeightUnits.Location = new System.Drawing.Point(266, 104);
			this.mBikeWeightUnits.Name = "mBikeWeightUnits";
			this.mBikeWeightUnits.Size = new System.Drawing.Size(15, 13);
			this.mBikeWeightUnits.TabIndex = 11;
			this.mBikeWeightUnits.Text = "cm";
			// 
			// label5
			// 
			this.label5.AutoSize = true;
			this.label5.Location = new System.Drawing.Point(12, 132);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(49, 13);
			this.label5.TabIndex = 12;
			this.label5.Text = "FTP (W)";
			// 
			// mFtp
			// 
			this.mFtp.Location = new System.Drawing.Point(180, 130);
			this.mFtp.Maximum = new decimal(new int[] {
			2000,
			0,
			0,
			0});
			this.mFtp.Minimum = new decimal(new int[] {
			1,
			0,
			0,
			0});
			this.mFtp.Name = "mFtp";
			this.mFtp.Size = new System.Drawing.Size(80, 20);
			this.mFtp.TabIndex = 13;
			// 
			// label6
			// 
			this.label6.AutoSize = true;
			this.label6.Location = new System.Drawing.Point(12, 160);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(168, 13);
			this.label6.TabIndex = 14;
			this.label6.Text = "Maximum heart rate (bpm)";
			// 
			// mMaxHeartRate
			// 
			this.mMaxHeartRate.Location = new System.Drawing.Point(180, 158);
			this.mMaxHeartRate.Maximum = new decimal(new int[] {
			255,
			0,
			0,
			0});
			this.mMaxHeartRate.Minimum = new decimal(new int[] {
			1,
			0,
			0,
			0});
			this.mMaxHeartRate.Name = "mMaxHeartRate";
			this.mMaxHeartRate.Size = new System.Drawing.Size(80, 20);
			this.mMaxHeartRate.TabIndex = 15;
			// 
			// label7
			// 
			this.label7.AutoSize = true;
			this.label7.Location = new System.Drawing.Point(12, 188);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(70, 13);
			this.label7.TabIndex = 16;
			this.label7.Text = "LTHR (bpm)";
			// 
			// mLTHR
			// 
			this.mLTHR.Location = new System.Drawing.Point(180, 186);
			this.mLTHR.Maximum = new decimal(new int[] {
			255,
			0,
			0,
			0});
			this.mLTHR.Minimum = new decimal(new int[] {
			1,
			0,
			0,
			0});
			this.mLTHR.Name = "mLTHR";
			this.mLTHR.Size = new System.Drawing.Size(80, 20);
			this.mLTHR.TabIndex = 17;
			// 
			// label8
			// 
			this.label8.AutoSize = true;
			this.label8.Location = new System.Drawing.Point(12, 216);
			this.label8.Name = "label8";
			this.label8.Size = new System.Drawing.Size(133, 13);
			this.label8.TabIndex = 18;
			this.label8.Text = "Wheel circumference";
			// 
			// mWheelCircumference
			// 
			this.mWheelCircumference.DecimalPlaces = 1;
			this.mWheelCircumference.Location = new System.Drawing.Point(180, 214);
			this.mWheelCircumference.Maximum = new decimal(new int[] {
			4000,
			0,
			0,
			0});
			this.mWheelCircumference.Name = "mWheelCircumference";
			this.mWheelCircumference.Size = new System.Drawing.Size(80, 20);
			this.mWheelCircumference.TabIndex = 19;
			// 
			// mWheelUnits
			// 
			this.mWheelUnits.AutoSize = true;
			this.mWheelUnits.Location = new System.Drawing.Point(266, 216);
			this.mWheelUnits.Name = "mWheelUnits";
			this.mWheelUnits.Size = new System.Drawing.Size(15, 13);
			this.mWheelUnits.TabIndex = 20;
			this.mWheelUnits.Text = "cm";
			// 
			// label9
			// 
			this.label9.AutoSize = true;
			this.label9.Location = new System.Drawing.Point(12, 244);
			this.label9.Name = "label9";
			this.label9.Size = new System.Drawing.Size(119, 13);
			this.label9.TabIndex = 21;
			this.label9.Text = "Minimum grade (%)";
			// 
			// mMinimumGrade
			// 
			this.mMinimumGrade.DecimalPlaces = 1;
			this.mMinimumGrade.Location = new System.Drawing.Point(180, 242);
			this.mMinimumGrade.Maximum = new decimal(new int[] {
			100,
			0,
			0,
			0});
			this.mMinimumGrade.Minimum = new decimal(new int[] {
			100,
			0,
			0,
			-2147483648});
			this.mMinimumGrade.Name = "mMinimumGrade";
			this.mMinimumGrade.Size = new System.Drawing.Size(80, 20);
			this.mMinimumGrade.TabIndex = 22;
			// 
			// label10
			// 
			this.label10.AutoSize = true;
			this.label10.Location = new System.Drawing.Point(12, 272);
			this.label10.Name = "label10";
			this.label10.Size = new System.Drawing.Size(119, 13);
			this.label10.TabIndex = 23;
			this.label10.Text = "Maximum grade (%)";
			// 
			// mMaximumGrade
			// 
			this.mMaximumGrade.DecimalPlaces = 1;
			this.mMaximumGrade.Location = new System.Drawing.Point(180, 270);
			this.mMaximumGrade.Maximum = new decimal(new int[] {
			100,
			0,
			0,
			0});
			this.mMaximumGrade.Minimum = new decimal(new int[] {
			100,
			0,
			0,
			-2147483648});
			this.mMaximumGrade.Name = "mMaximumGrade";
			this.mMaximumGrade.Size = new System.Drawing.Size(80, 20);
			this.mMaximumGrade.TabIndex = 24;
			// 
			// mPowerZones
			// 
			this.mPowerZones.Location = new System.Drawing.Point(3, 3);
			this.mPowerZones.Name = "mPowerZones";
			this.mPowerZones.Size = new System.Drawing.Size(380, 290);
			this.mPowerZones.TabIndex = 0;
			// 
			// mHeartZones
			// 
			this.mHeartZones.Location = new System.Drawing.Point(3, 3);
			this.mHeartZones.Name = "mHeartZones";
			this.mHeartZones.Size = new System.Drawing.Size(380, 290);
			this.mHeartZones.TabIndex = 0;
			// 
			// mWorkout
			// 
			this.mWorkout.Location = new System.Drawing.Point(3, 3);
			this.mWorkout.Name = "mWorkout";
			this.mWorkout.Size = new System.Drawing.Size(360, 290);
			this.mWorkout.TabIndex = 0;
			// 
			// mStrava
			// 
			this.mStrava.Location = new System.Drawing.Point(3, 3);
			this.mStrava.Name = "mStrava";
			this.mStrava.Size = new System.Drawing.Size(268, 238);
			this.mStrava.TabIndex = 0;
			// 
			// mOK
			// 
			this.mOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.mOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.mOK.Location = new System.Drawing.Point(256, 354);
			this.mOK.Name = "mOK";
			this.mOK.Size = new System.Drawing.Size(75, 23);
			this.mOK.TabIndex = 1;
			this.mOK.Text = "OK";
			this.mOK.UseVisualStyleBackColor = true;
			this.mOK.Click += new System.EventHandler(this.OnOk);
			// 
			// mCancel
			// 
			this.mCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.mCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.mCancel.Location = new System.Drawing.Point(337, 354);
			this.mCancel.Name = "mCancel";
			this.mCancel.Size = new System.Drawing.Size(75, 23);
			this.mCancel.TabIndex = 1;
			this.mCancel.Text = "Cancel";
			this.mCancel.UseVisualStyleBackColor = true;
			// 
			// Configuration
			// 
			this.AcceptButton = this.mOK;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.mCancel;
			this.ClientSize = new System.Drawing.Size(424, 389);
			this.Controls.Add(this.mCancel);
			this.Controls.Add(this.mOK);
			this.Controls.Add(this.mPages);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "Configuration";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Configuration";
			this.mPages.ResumeLayout(false);
			this.mRiderPage.ResumeLayout(false);
			this.mRiderPage.PerformLayout();
			this.mPowerZonesPage.ResumeLayout(false);
			this.mHeartZonesPage.ResumeLayout(false);
			this.mWorkoutPage.ResumeLayout(false);
			this.mStravaPage.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.mHeight)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.mWeight)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.mBikeWeight)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.mFtp)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.mMaxHeartRate)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.mLTHR)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.mWheelCircumference)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.mMinimumGrade)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.mMaximumGrade)).EndInit();
			this.ResumeLayout(false);
		}

		#endregion

		private System.Windows.Forms.TabControl mPages;
		private System.Windows.Forms.TabPage mRiderPage;
		private System.Windows.Forms.TabPage mPowerZonesPage;
		private System.Windows.Forms.TabPage mHeartZonesPage;
		private System.Windows.Forms.TabPage mWorkoutPage;
		private System.Windows.Forms.TabPage mStravaPage;
		private System.Windows.Forms.Label label1;
		internal System.Windows.Forms.RadioButton mMetric;
		internal System.Windows.Forms.RadioButton mImperial;
		private System.Windows.Forms.Label label2;
		internal System.Windows.Forms.NumericUpDown mHeight;
		private System.Windows.Forms.Label mHeightUnits;
		private System.Windows.Forms.Label label3;
		internal System.Windows.Forms.NumericUpDown mWeight;
		private System.Windows.Forms.Label mWeightUnits;
		private System.Windows.Forms.Label label4;
		internal System.Windows.Forms.NumericUpDown mBikeWeight;
		private System.Windows.Forms.Label mBikeWeightUnits;
		private System.Windows.Forms.Label label5;
		internal System.Windows.Forms.NumericUpDown mFtp;
		private System.Windows.Forms.Label label6;
		internal System.Windows.Forms.NumericUpDown mMaxHeartRate;
		private System.Windows.Forms.Label label7;
		internal System.Windows.Forms.NumericUpDown mLTHR;
		private System.Windows.Forms.Label label8;
		internal System.Windows.Forms.NumericUpDown mWheelCircumference;
		private System.Windows.Forms.Label mWheelUnits;
		private System.Windows.Forms.Label label9;
		internal System.Windows.Forms.NumericUpDown mMinimumGrade;
		private System.Windows.Forms.Label label10;
		internal System.Windows.Forms.NumericUpDown mMaximumGrade;
		internal Ixtezo.Sycle.PowerZoneSettings mPowerZones;
		internal Ixtezo.Sycle.PowerZoneSettings mHeartZones;
		internal Ixtezo.Sycle.Workout mWorkout;
		internal Ixtezo.Sycle.Strava mStrava;
		internal System.Windows.Forms.Button mOK;
		internal System.Windows.Forms.Button mCancel;
	}
}
