using System;
using System.IO;
using System.Windows.Forms;

namespace Ixtezo.Sycle
{
	public partial class Configuration : Form
	{
		/// <summary>
		/// The shared settings file in the program's folder. A first use creates it with the empty
		/// root, so that every settings class can add its own node.
		/// </summary>
		public static string FileName
		{
			get
			{
				string fileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Sycle.Configuration.xml");
				if (!File.Exists(fileName))
				{
					File.WriteAllText(fileName, "<Sycle.Configuration />");
				}
				return fileName;
			}
		}
	}
}
