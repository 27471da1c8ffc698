/*
 * Shows the Strava authorization page in a browser control. Once the page redirects with a code,
 * the form stores that code in mExchangeToken and closes itself.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Microsoft.Win32;

namespace Ixtezo.Sycle
{
	public class StravaAuthorization : Form
	{
		internal	string mExchangeToken;
		private IContainer components;
		private WebBrowser webBrowser1;

		public StravaAuthorization()
		{
			// Runs before InitializeComponent, so the WebBrowser control is created only after the
			// emulation setting has been checked and, if needed, set.
			if (WBEmulator.IsBrowserEmulationSet() == false)
			{
				WBEmulator.SetBrowserEmulationVersion();
			}
			InitializeComponent();
		}


		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			webBrowser1.ScriptErrorsSuppressed = true;
			webBrowser1.Navigate("https://www.strava.com/oauth/authorize?client_id=YOUR_CLIENT_ID&response_type=code&redirect_uri=http://localhost/exchange_token&approval_prompt=force&scope=activity:read_all,activity:write");
		}

		private void OnNavigated(object sender, WebBrowserNavigatedEventArgs e)
		{
			if (e.Url.OriginalString.Contains("exchange_token?") && e.Url.OriginalString.Contains("code="))
			{
				// The URL is split on '&', and the part starting with code= supplies the token;
				// for example, state=x&code=abc yields abc. With no such part the token stays
				// empty.
				var	items = e.Url.OriginalString.Split(new Char[] {'&'});
				mExchangeToken	= String.Empty;
				foreach (var item in items)
				{
					if (item.StartsWith("code="))
					{
						mExchangeToken = item.Replace("code=", "");
					}
				}
				Close();
			}
		}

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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(StravaAuthorization));
			this.webBrowser1 = new System.Windows.Forms.WebBrowser();
			this.SuspendLayout();
			// 
			// webBrowser1
			// 
			this.webBrowser1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.webBrowser1.Location = new System.Drawing.Point(0, 0);
			this.webBrowser1.MinimumSize = new System.Drawing.Size(20, 20);
			this.webBrowser1.Name = "webBrowser1";
			this.webBrowser1.Size = new System.Drawing.Size(800, 450);
			this.webBrowser1.TabIndex = 2;
			this.webBrowser1.Navigated += new System.Windows.Forms.WebBrowserNavigatedEventHandler(this.OnNavigated);
			// 
			// StravaAuthorization
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(800, 450);
			this.Controls.Add(this.webBrowser1);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "StravaAuthorization";
			this.ShowInTaskbar = false;
			this.Text = "StravaAuthorization";
			this.ResumeLayout(false);
		}
	}
}
