/*
 * Builds the narrow column of ride controls and hands every click or zoom change straight to a
 * handler on the ReRide passed to the constructor, so it keeps no logic of its own. When Strava
 * use is configured, a split button takes the save button's place and offers saving with or
 * without Strava.
 */
namespace Ixtezo.Sycle
{
    using GMap.NET;
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    internal class ReRideControls : UserControl
    {
        internal Button mPauseBtn;
        internal Button mStartBtn;
        internal Button mOpenBtn;
        internal Button mSaveBtn;
        internal NumericUpDown mZoomLevel;
        private Label label1;
        internal Button mSegmentsBtn;
        internal Button mZoomBtn;
        internal SplitButton mSaveSplitBtn;
        private ReRide mReRide;
        private IContainer components;

        internal ReRideControls(ReRide reRide)
        {
            this.InitializeComponent();

            // Every pixel matching the image's top-left colour becomes transparent, so the
            // bitmap's background does not show on the button.
            Bitmap icon = (Bitmap) mZoomBtn.Image;
            icon.MakeTransparent(icon.GetPixel(0, 0));

            this.mReRide = reRide;

            this.mStartBtn.Click += new EventHandler(this.mReRide.OnStart);
            this.mPauseBtn.Click += new EventHandler(this.mReRide.OnPause);
            this.mOpenBtn.Click += new EventHandler(this.mReRide.OnOpen);

            this.mSaveBtn.Click += new EventHandler(this.mReRide.OnSave);

            this.mZoomLevel.ValueChanged += new EventHandler(this.mReRide.OnZoomLevel);
            mZoomBtn.Click += new EventHandler(mReRide.OnZoomMap100Percent);

            mSegmentsBtn.Click += new EventHandler(this.mReRide.OnSegments);

            // The split button is always created, but it is added to the control only when Strava
            // is configured; otherwise it stays detached and the plain save button is used.
            mSaveSplitBtn = new SplitButton();
            this.mSaveSplitBtn.Enabled = false;

            if (StravaConfiguration.GetConfiguration().mUseStrava)
            {
                // Copying the save button's size and location relies on InitializeComponent having
                // already placed that button.
                mSaveSplitBtn.Size = mSaveBtn.Size;
                mSaveSplitBtn.Location = mSaveBtn.Location;
                this.mSaveBtn.Visible = false;
                Controls.Add(mSaveSplitBtn);
                mSaveSplitBtn.AddMenuItem("Save...", new EventHandler(mReRide.OnSave));
                mSaveSplitBtn.AddMenuItem("Save (no Strava)...", new EventHandler(mReRide.OnSaveNoStrava));
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.mPauseBtn = new System.Windows.Forms.Button();
            this.mStartBtn = new System.Windows.Forms.Button();
            this.mOpenBtn = new System.Windows.Forms.Button();
            this.mSaveBtn = new System.Windows.Forms.Button();
            this.mZoomLevel = new System.Windows.Forms.NumericUpDown();
            this.label1 = new System.Windows.Forms.Label();
            this.mSegmentsBtn = new System.Windows.Forms.Button();
            this.mZoomBtn = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.mZoomLevel)).BeginInit();
            this.SuspendLayout();
            // 
            // mPauseBtn
            // 
            this.mPauseBtn.Enabled = false;
            this.mPauseBtn.Location = new System.Drawing.Point(0, 58);
            this.mPauseBtn.Name = "mPauseBtn";
            this.mPauseBtn.Size = new System.Drawing.Size(85, 23);
            this.mPauseBtn.TabIndex = 7;
            this.mPauseBtn.Text = "Pause";
            this.mPauseBtn.UseVisualStyleBackColor = true;
            // 
            // mStartBtn
            // 
            this.mStartBtn.Enabled = false;
            this.mStartBtn.Location = new System.Drawing.Point(0, 29);
            this.mStartBtn.Name = "mStartBtn";
            this.mStartBtn.Size = new System.Drawing.Size(85, 23);
            this.mStartBtn.TabIndex = 8;
            this.mStartBtn.Text = "Start";
            this.mStartBtn.UseVisualStyleBackColor = true;
            // 
            // mOpenBtn
            // 
            this.mOpenBtn.Location = new System.Drawing.Point(0, 0);
            this.mOpenBtn.Name = "mOpenBtn";
            this.mOpenBtn.Size = new System.Drawing.Size(85, 23);
            this.mOpenBtn.TabIndex = 9;
            this.mOpenBtn.Text = "Open...";
            this.mOpenBtn.UseVisualStyleBackColor = true;
            // 
            // mSaveBtn
            // 
            this.mSaveBtn.Enabled = false;
            this.mSaveBtn.Location = new System.Drawing.Point(0, 87);
            this.mSaveBtn.Name = "mSaveBtn";
            this.mSaveBtn.Size = new System.Drawing.Size(85, 23);
            this.mSaveBtn.TabIndex = 10;
            this.mSaveBtn.Text = "Save...";
            this.mSaveBtn.UseVisualStyleBackColor = true;
            // 
            // mZoomLevel
            // 
            this.mZoomLevel.Location = new System.Drawing.Point(3, 140);
            this.mZoomLevel.Maximum = new decimal(new int[] {
            17,
            0,
            0,
            0});
            this.mZoomLevel.Name = "mZoomLevel";
            this.mZoomLevel.Size = new System.Drawing.Size(47, 20);
            this.mZoomLevel.TabIndex = 15;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(3, 124);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(66, 13);
            this.label1.TabIndex = 16;
            this.label1.Text = "Zoom Level:";
            // 
            // mSegmentsBtn
            // 
            this.mSegmentsBtn.Enabled = false;
            this.mSegmentsBtn.Location = new System.Drawing.Point(0, 166);
            this.mSegmentsBtn.Name = "mSegmentsBtn";
            this.mSegmentsBtn.Size = new System.Drawing.Size(85, 23);
            this.mSegmentsBtn.TabIndex = 10;
            this.mSegmentsBtn.Text = "Segments";
            this.mSegmentsBtn.UseVisualStyleBackColor = true;
            // 
            // mZoomBtn
            // 
            this.mZoomBtn.Image = global::Ixtezo.Sycle.Properties.Resources.ZoomMap;
            this.mZoomBtn.Location = new System.Drawing.Point(59, 137);
            this.mZoomBtn.Name = "mZoomBtn";
            this.mZoomBtn.Size = new System.Drawing.Size(23, 23);
            this.mZoomBtn.TabIndex = 17;
            this.mZoomBtn.UseVisualStyleBackColor = true;
            // 
            // ReRideControls
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.mZoomBtn);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.mZoomLevel);
            this.Controls.Add(this.mOpenBtn);
            this.Controls.Add(this.mSegmentsBtn);
            this.Controls.Add(this.mSaveBtn);
            this.Controls.Add(this.mPauseBtn);
            this.Controls.Add(this.mStartBtn);
            this.Name = "ReRideControls";
            this.Size = new System.Drawing.Size(85, 266);
            ((System.ComponentModel.ISupportInitialize)(this.mZoomLevel)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

    }
}
