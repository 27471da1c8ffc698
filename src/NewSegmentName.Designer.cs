using System;
using System.Windows.Forms;

namespace Ixtezo.Sycle
{
	/// <summary>
	/// Summary description for NewSegmentName.
	/// </summary>
	public class NewSegmentName : Form
	{
		private System.Windows.Forms.Button mOKBtn;
		private System.Windows.Forms.Label label1;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		private Button mCancelBtn;
		internal TextBox mSegmentName;
		private Panel mPanel;

		public NewSegmentName()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			ActiveControl = mSegmentName;
		}

		protected override void OnSizeChanged(EventArgs e)
		{
			base.OnSizeChanged(e);
			mPanel.Location = new System.Drawing.Point((Width-mPanel.Width)/2, (Height-mPanel.Height)/2);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.mOKBtn = new System.Windows.Forms.Button();
			this.mSegmentName = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.mCancelBtn = new System.Windows.Forms.Button();
			this.mPanel = new System.Windows.Forms.Panel();
			this.mPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// mOKBtn
			// 
			this.mOKBtn.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.mOKBtn.Location = new System.Drawing.Point(6, 42);
			this.mOKBtn.Name = "mOKBtn";
			this.mOKBtn.Size = new System.Drawing.Size(75, 23);
			this.mOKBtn.TabIndex = 0;
			this.mOKBtn.Text = "OK";
			this.mOKBtn.UseVisualStyleBackColor = true;
			// 
			// mSegmentName
			// 
			this.mSegmentName.Location = new System.Drawing.Point(6, 16);
			this.mSegmentName.Name = "mSegmentName";
			this.mSegmentName.Size = new System.Drawing.Size(276, 20);
			this.mSegmentName.TabIndex = 1;
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(3, 0);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(80, 13);
			this.label1.TabIndex = 2;
			this.label1.Text = "Segment Name";
			// 
			// mCancelBtn
			// 
			this.mCancelBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.mCancelBtn.Location = new System.Drawing.Point(87, 42);
			this.mCancelBtn.Name = "mCancelBtn";
			this.mCancelBtn.Size = new System.Drawing.Size(75, 23);
			this.mCancelBtn.TabIndex = 0;
			this.mCancelBtn.Text = "Cancel";
			this.mCancelBtn.UseVisualStyleBackColor = true;
			// 
			// mPanel
			// 
			this.mPanel.Controls.Add(this.label1);
			this.mPanel.Controls.Add(this.mOKBtn);
			this.mPanel.Controls.Add(this.mSegmentName);
			this.mPanel.Controls.Add(this.mCancelBtn);
			this.mPanel.Location = new System.Drawing.Point(223, 163);
			this.mPanel.Name = "mPanel";
			this.mPanel.Size = new System.Drawing.Size(285, 74);
			this.mPanel.TabIndex = 3;
			// 
			// NewSegmentName
			// 
			this.AcceptButton = this.mOKBtn;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.mCancelBtn;
			this.ClientSize = new System.Drawing.Size(800, 450);
			this.Controls.Add(this.mPanel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "NewSegmentName";
			this.Opacity = 0.9D;
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "NewSegmentName";
			this.mPanel.ResumeLayout(false);
			this.mPanel.PerformLayout();
			this.ResumeLayout(false);

		}
		#endregion
	}
}
