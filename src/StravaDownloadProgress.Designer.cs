namespace Ixtezo.Sycle
{
	partial class StravaDownloadProgress
	{
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(StravaDownloadProgress));
			this.mText = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// mText
			// 
			this.mText.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.mText.Location = new System.Drawing.Point(22, 24);
			this.mText.Name = "mText";
			this.mText.Size = new System.Drawing.Size(385, 44);
			this.mText.TabIndex = 0;
			this.mText.Text = "label1";
			// 
			// StravaDownloadProgress
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(428, 79);
			this.Controls.Add(this.mText);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "StravaDownloadProgress";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Strava Download Progress";
			this.ResumeLayout(false);
		}

		private System.Windows.Forms.Label mText;
	}
}
