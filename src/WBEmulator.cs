using System.IO;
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
		/// Sets the emulation of Internet Explorer 11 (11000).
		/// </summary>
		public static void SetBrowserEmulationVersion()
		{
			using (RegistryKey key = Registry.CurrentUser.CreateSubKey(Key))
			{
				key.SetValue(ProgramName, 11000, RegistryValueKind.DWord);
			}
		}
	}
}
