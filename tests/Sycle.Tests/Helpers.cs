using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace Ixtezo.Sycle.Tests
{
	static class Wait
	{
		/// <summary>
		/// Handles the thread's messages until condition holds or milliseconds have passed.
		/// </summary>
		internal static bool For(Func<bool> condition, int milliseconds = 10000)
		{
			var watch = Stopwatch.StartNew();
			while (watch.ElapsedMilliseconds < milliseconds)
			{
				Application.DoEvents();
				if (condition())
				{
					return true;
				}
				Thread.Sleep(20);
			}
			return false;
		}
	}

	/// <summary>
	/// What the tests of the main window reach in it: its fields, its split buttons' menus, and its close.
	/// </summary>
	static class Window
	{
		internal static T Get<T>(object o, string name)
		{
			for (Type type = o.GetType(); type != null; type = type.BaseType)
			{
				FieldInfo field = type.GetField(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public);
				if (field != null)
					return (T)field.GetValue(o);
			}
			throw new MissingFieldException(o.GetType().Name, name);
		}

		internal static MenuItem Menu(SplitButton button, string text)
		{
			return Get<ContextMenu>(button, "mMenu").MenuItems.Cast<MenuItem>().Single(m => m.Text == text);
		}

		/// <summary>
		/// Runs open while a timer hands each form that shows up next (file dialog, message box, also one of a
		/// worker thread) to the next answer, until all have been given.
		/// </summary>
		internal static void Answer(Action open, params Action<Form>[] answers)
		{
			var seen = Application.OpenForms.Cast<Form>().ToList();
			int next = 0;
			Exception failure = null;
			using (var timer = new System.Windows.Forms.Timer { Interval = 50 })
			{
				timer.Tick += (s, e) =>
				{
					var form = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && !seen.Contains(f) && !(f is Form1));
					if (form != null && next < answers.Length)
					{
						seen.Add(form);
						try { answers[next++](form); } catch (Exception x) { failure = failure ?? x; Click(form, "Cancel"); }
					}
				};
				timer.Start();
				open();
				Assert.True(Wait.For(() => next == answers.Length || failure != null, 30000), "timed out");
			}
			if (failure != null)
				System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(failure).Throw();
		}

		internal static void Click(Form form, string text) =>
			form.Invoke(new Action(() => form.Controls.OfType<Button>().First(b => b.Text.Replace("&", "") == text).PerformClick()));

		/// <summary>
		/// The file dialog's answer: the file name typed, then Open or Save.
		/// </summary>
		internal static Action<Form> Choose(string fileName) => dialog =>
		{
			dialog.Controls.OfType<ComboBox>().First(c => c.GetType() == typeof(ComboBox) && c.DropDownStyle == ComboBoxStyle.DropDown).Text = fileName;
			Click(dialog, dialog.Text == "Open" ? "Open" : "Save");
		};

		/// <summary>
		/// Closes the window as a user would; it closes once the ANT detection thread has ended.
		/// </summary>
		internal static void Close(Form1 form)
		{
			form.Close();
			Assert.True(Wait.For(() => form.IsDisposed || !form.Visible));
		}
	}
}
