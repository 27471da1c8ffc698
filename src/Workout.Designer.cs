namespace Ixtezo.Sycle
{
	partial class Workout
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

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Workout));
			this.label1 = new System.Windows.Forms.Label();
			this.mDistanceRatio = new System.Windows.Forms.TrackBar();
			this.mRatio = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.mDistanceRatio)).BeginInit();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.label1.Location = new System.Drawing.Point(4, 2);
			this.label1.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(349, 228);
			this.label1.TabIndex = 3;
			this.label1.Text = resources.GetString("label1.Text");
			// 
			// mDistanceRatio
			// 
			this.mDistanceRatio.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.mDistanceRatio.LargeChange = 10;
			this.mDistanceRatio.Location = new System.Drawing.Point(4, 263);
			this.mDistanceRatio.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
			this.mDistanceRatio.Maximum = 100;
			this.mDistanceRatio.Name = "mDistanceRatio";
			this.mDistanceRatio.Size = new System.Drawing.Size(345, 56);
			this.mDistanceRatio.TabIndex = 4;
			this.mDistanceRatio.TickFrequency = 10;
			this.mDistanceRatio.Value = 100;
			this.mDistanceRatio.Scroll += new System.EventHandler(this.OnRatioChanged);
			// 
			// mRatio
			// 
			this.mRatio.AutoSize = true;
			this.mRatio.Location = new System.Drawing.Point(4, 244);
			this.mRatio.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.mRatio.Name = "mRatio";
			this.mRatio.Size = new System.Drawing.Size(46, 17);
			this.mRatio.TabIndex = 5;
			this.mRatio.Text = "label2";
			// 
			// Workout
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.mRatio);
			this.Controls.Add(this.mDistanceRatio);
			this.Controls.Add(this.label1);
			this.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
			this.Name = "Workout";
			this.Size = new System.Drawing.Size(357, 322);
			((System.ComponentModel.ISupportInitialize)(this.mDistanceRatio)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		private System.Windows.Forms.Label label1;
		internal System.Windows.Forms.TrackBar mDistanceRatio;
		private System.Windows.Forms.Label mRatio;
	}
}
