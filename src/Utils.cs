using System;
using System.Xml;

namespace Ixtezo.Sycle
{
	/// <summary>
	/// Program-wide helpers: the simulation switch, time formatting and the folders last used by
	/// the file dialogs, kept in the Folders node of the shared settings file.
	/// </summary>
	public static class Utils
	{
		/// <summary>
		/// True when the program was started with /simulation.
		/// </summary>
		public static bool Simulation { get; internal set; } =
			Array.Exists(Environment.GetCommandLineArgs(), a => a.Equals("/simulation", StringComparison.OrdinalIgnoreCase));

		/// <summary>
		/// h:mm:ss, or m:ss under an hour.
		/// </summary>
		public static string FormatTime(int seconds)
		{
			TimeSpan time = TimeSpan.FromSeconds(seconds);
			if (time.TotalHours >= 1)
			{
				return string.Format("{0}:{1:D2}:{2:D2}", (int)time.TotalHours, time.Minutes, time.Seconds);
			}
			return string.Format("{0}:{1:D2}", time.Minutes, time.Seconds);
		}

		public static string GetLastFitFileLocation()
		{
			return GetLocation("FitFiles", Documents);
		}

		public static void SetLastFitFileLocation(string path)
		{
			SetLocation("FitFiles", path);
		}

		public static string GetLastTrainingFileLocation()
		{
			return GetLocation("TrainingFiles", Documents);
		}

		public static void SetLastTrainingFileLocation(string path)
		{
			SetLocation("TrainingFiles", path);
		}

		public static string GetLastSavedLogFileLocation()
		{
			return GetLocation("LogFiles", Documents);
		}

		public static void SetLastSavedLogFileLocation(string path)
		{
			SetLocation("LogFiles", path);
		}

		/// <summary>
		/// Root folder for the rides downloaded from Strava.
		/// </summary>
		public static string GetLastSavedRideStoreLocation()
		{
			return GetLocation("RideStore", System.IO.Path.Combine(Documents, "Rides"));
		}

		static string Documents
		{
			get { return Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments); }
		}

		static string GetLocation(string name, string defaultLocation)
		{
			var xmlDoc = new XmlDocument();
			xmlDoc.Load(Configuration.FileName);
			XmlNode node = xmlDoc.FirstChild.SelectSingleNode("Folders/" + name);
			return node == null ? defaultLocation : node.InnerText;
		}

		static void SetLocation(string name, string path)
		{
			var xmlDoc = new XmlDocument();
			xmlDoc.Load(Configuration.FileName);
			XmlNode folders = xmlDoc.FirstChild.SelectSingleNode("Folders");
			if (folders == null)
			{
				folders = xmlDoc.FirstChild.AppendChild(xmlDoc.CreateElement("Folders"));
			}
			XmlNode node = folders.SelectSingleNode(name);
			if (node == null)
			{
				node = folders.AppendChild(xmlDoc.CreateElement(name));
			}
			node.InnerText = path;
			xmlDoc.Save(Configuration.FileName);
		}
	}
}
