namespace Ixtezo.Sycle
{
	partial class PowerZoneSetting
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
			this.mColor = new System.Windows.Forms.Panel();
			this.button1 = new System.Windows.Forms.Button();
			this.mPercent = new System.Windows.Forms.NumericUpDown();
			this.mText = new System.Windows.Forms.Label();
			this.mValue = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.mPercent)).BeginInit();
			this.SuspendLayout();
			// 
			// mColor
			// 
			this.mColor.BackColor = System.Drawing.SystemColors.ActiveCaption;
			this.mColor.Location = new System.Drawing.Point(293, 4);
			this.mColor.Margin = new System.Windows.Forms.Padding(4);
			this.mColor.Name = "mColor";
			this.mColor.Size = new System.Drawing.Size(37, 28);
			this.mColor.TabIndex = 7;
			// 
			// button1
			// 
			this.button1.Location = new System.Drawing.Point(248, 4);
			this.button1.Margin = new System.Windows.Forms.Padding(4);
			this.button1.Name = "button1";
			this.button1.Size = new System.Drawing.Size(37, 28);
			this.button1.TabIndex = 6;
			this.button1.Text = "...";
			this.button1.UseVisualStyleBackColor = true;
			this.button1.Click += new System.EventHandler(this.OnChangeColor);
			// 
			// mPercent
			// 
			this.mPercent.Location = new System.Drawing.Point(71, 5);
			this.mPercent.Margin = new System.Windows.Forms.Padding(4);
			this.mPercent.Maximum = new decimal(new int[] {
			1000,
			0,
			0,
			0});
			this.mPercent.Name = "mPercent";
			this.mPercent.Size = new System.Drawing.Size(85, 22);
			this.mPercent.TabIndex = 5;
			this.mPercent.ValueChanged += new System.EventHandler(this.OnValueChanged);
			// 
			// mText
			// 
			this.mText.AutoSize = true;
			this.mText.Location = new System.Drawing.Point(8, 7);
			this.mText.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.mText.Name = "mText";
			this.mText.Size = new System.Drawing.Size(53, 17);
			this.mText.TabIndex = 4;
			this.mText.Text = "Zone 1";
			// 
			// mValue
			// 
			this.mValue.Location = new System.Drawing.Point(183, 7);
			this.mValue.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.mValue.Name = "mValue";
			this.mValue.Size = new System.Drawing.Size(39, 16);
			this.mValue.TabIndex = 8;
			this.mValue.Text = "150";
			this.mValue.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// PowerZoneSetting
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.Transparent;
			this.Controls.Add(this.mValue);
			this.Controls.Add(this.mColor);
			this.Controls.Add(this.button1);
			this.Controls.Add(this.mPercent);
			this.Controls.Add(this.mText);
			this.Margin = new System.Windows.Forms.Padding(4);
			this.Name = "PowerZoneSetting";
			this.Size = new System.Drawing.Size(342, 37);
			((System.ComponentModel.ISupportInitialize)(this.mPercent)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		private System.Windows.Forms.Button button1;
		private System.Windows.Forms.Label mText;
		internal System.Windows.Forms.Panel mColor;
		internal System.Windows.Forms.NumericUpDown mPercent;
		internal System.Windows.Forms.Label mValue;
	}
}
