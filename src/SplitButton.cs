/*
 * Acts as a split button. A click on its rightmost 12 pixels, or anywhere when DefaultHandler has
 * no subscriber, opens a context menu under the button; any other click raises DefaultHandler.
 * AddMenuItem and AddSeparator fill the menu, and Text reads and writes the inner button's text.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Ixtezo.Sycle.Properties;

namespace Ixtezo.Sycle
{
	public class SplitButton : UserControl
	{
		private IContainer components;
		private Button button1;
		private	ContextMenu mMenu;

		public event EventHandler<EventArgs>  DefaultHandler;

		public SplitButton()
		{
			InitializeComponent();
			mMenu = new ContextMenu();
			Bitmap	image	= (Bitmap)button1.Image;
			// Takes the colour at pixel (11, 17) of the arrow image as its transparent colour.
			image.MakeTransparent(image.GetPixel(11,17)); 
			button1.UseVisualStyleBackColor = true;
		}
		
		[Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), Bindable(true), EditorBrowsable(EditorBrowsableState.Always)]
		public override string Text
		{
			set {
				button1.Text = value;
			}
			get {
				return	button1.Text;
			}
		}

		public MenuItem AddMenuItem(string text, EventHandler handler)
		{
			var menuItem = new MenuItem(text, handler);
			mMenu.MenuItems.Add(menuItem);
			return	menuItem;
		}

		public void AddSeparator()
		{
			mMenu.MenuItems.Add("-");
		}
	
		private void OnMouseClick(object sender, MouseEventArgs e)
		{
			if (e.Location.X >= (Width-12))
			{
				// The click position is relative to the inner button, which fills the control, so
				// Width marks its right edge.
				mMenu.Show(button1, new Point(button1.Left, button1.Height));
			}
			else
			{
				if(DefaultHandler != null)
				{
					DefaultHandler(sender, e);
				}
				else
				{
					mMenu.Show(button1, new Point(button1.Left, button1.Height));
				}
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			if (disposing)
			{
				mMenu.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.button1 = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// button1
			// 
			this.button1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.button1.Image = Resources.Down;
			this.button1.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.button1.Location = new System.Drawing.Point(0, 0);
			this.button1.Name = "button1";
			this.button1.Size = new System.Drawing.Size(75, 23);
			this.button1.TabIndex = 0;
			this.button1.Text = "Save    ";
			this.button1.UseVisualStyleBackColor = true;
			// 
			// SplitButton
			// 
			this.button1.MouseClick += new MouseEventHandler(this.OnMouseClick);
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.button1);
			this.Name = "SplitButton";
			this.Size = new System.Drawing.Size(75, 23);
			this.ResumeLayout(false);
		}
	}
}
