// Stand-in for the outside MessageBoxManager helper: while registered, the message boxes that are
// shown get the button captions set here. Done with plain WinForms (a timer on the UI thread that
// finds the Yes, No and Cancel buttons of the forms opened since Register by their captions), so
// it works under Mono too, whose message boxes are forms.
using System.Collections.Generic;

namespace System.Windows.Forms
{
	public static class MessageBoxManager
	{
		public static string Yes = "&Yes";
		public static string No = "&No";
		public static string Cancel = "Cancel";

		static Timer mTimer;
		static List<Form> mFormsBefore;

		public static void Register()
		{
			Unregister();
			mFormsBefore = new List<Form>();
			foreach (Form form in Application.OpenForms)
			{
				mFormsBefore.Add(form);
			}
			mTimer = new Timer { Interval = 10 };
			mTimer.Tick += OnTick;
			mTimer.Start();
		}

		public static void Unregister()
		{
			if (mTimer != null)
			{
				mTimer.Dispose();
				mTimer = null;
			}
		}

		static void OnTick(object sender, EventArgs e)
		{
			foreach (Form form in Application.OpenForms)
			{
				if (mFormsBefore.Contains(form))
				{
					continue;
				}
				foreach (Control control in form.Controls)
				{
					var button = control as Button;
					string text = button == null ? null : Caption(button.Text.Replace("&", ""));
					if (text != null && button.Text != text)
					{
						button.Text = text;
					}
				}
			}
		}

		static string Caption(string text)
		{
			switch (text)
			{
				case "Yes": return Yes;
				case "No": return No;
				case "Cancel": return Cancel;
				default: return null;
			}
		}
	}
}
