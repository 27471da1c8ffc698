using System.IO;
using System.Reflection;

namespace Ixtezo.Sycle.Tests
{
	/// <summary>
	/// Starts the settings over as a new process would see them: the settings file is removed and
	/// every settings singleton is dropped, so that the next use reads the file again.
	/// </summary>
	static class Settings
	{
		/// <summary>
		/// The test assembly is a program of its own only so that it can be made the entry assembly,
		/// as the program's windows keep their files beside the entry assembly.
		/// </summary>
		static void Main()
		{
		}

		static Settings()
		{
			// Mono's file dialogs open on the desktop folder when given no other, and stop on a message box where it is missing.
			Directory.CreateDirectory(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop, System.Environment.SpecialFolderOption.DoNotVerify));
			if (System.Reflection.Assembly.GetEntryAssembly() == null)
			{
				System.AppDomain.CurrentDomain.ExecuteAssembly(typeof(Settings).Assembly.Location);
			}
		}

		internal static void Reset(bool keepFile = false)
		{
			if (!keepFile)
			{
				File.Delete(Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "Sycle.Configuration.xml"));
			}
			foreach (var type in typeof(Configuration).Assembly.GetTypes())
			{
				foreach (var field in type.GetFields(BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public))
				{
					if (field.FieldType == type && !field.IsInitOnly && !field.IsLiteral)
					{
						field.SetValue(null, null);
					}
				}
			}
		}
	}
}
