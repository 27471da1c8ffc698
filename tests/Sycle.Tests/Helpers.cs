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
		/// Closes the window as a user would; it closes once the ANT detection thread has ended.
		/// </summary>
		internal static void Close(Form1 form)
		{
			form.Close();
			Assert.True(Wait.For(() => form.IsDisposed || !form.Visible));
		}
	}
}
