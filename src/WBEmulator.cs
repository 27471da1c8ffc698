using System;
using System.IO;
using System.Security;
using System.Windows.Forms;
using Microsoft.Win32;

namespace Ixtezo.Sycle
{
	/// <summary>
	/// The WebBrowser control shows pages as Internet Explorer 7 unless the browser emulation value
	/// for the program's exe name is set under the current user's FEATURE_BROWSER_EMULATION key.
	/// </summary>
	public static class WBEmulator
	{
		internal const string Key = @"Software\Microsoft\Internet Explorer\Main\FeatureControl\FEATURE_BROWSER_EMULATION";

		static string ProgramName
		{
			get { return Path.GetFileName(Application.ExecutablePath); }
		}

		public static bool IsBrowserEmulationSet()
		{
			using (RegistryKey key = Registry.CurrentUser.OpenSubKey(Key))
			{
				return key != null && key.GetValue(ProgramName) != null;
			}
		}

		/// <summary>
		/// Sets the emulation of the installed Internet Explorer (11 when none is found), e.g. 11000
		/// for IE 11. Returns false when the key may not be written.
		/// </summary>
		public static bool SetBrowserEmulationVersion()
		{
			int version = 11;
			using (RegistryKey ie = Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\Internet Explorer"))
			{
				string installed = ie == null ? null : (string)(ie.GetValue("svcVersion") ?? ie.GetValue("Version"));
				if (installed != null)
				{
					version = int.Parse(installed.Split('.')[0]);
				}
			}
			try
			{
				using (RegistryKey key = Registry.CurrentUser.CreateSubKey(Key))
				{
					key.SetValue(ProgramName, version * 1000, RegistryValueKind.DWord);
				}
				return true;
			}
			catch (Exception ex) when (ex is SecurityException || ex is UnauthorizedAccessException)
			{
				return false;
			}
		}
	}
}
