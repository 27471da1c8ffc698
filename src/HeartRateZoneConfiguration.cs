/*
 * Keeps one shared set of heart rate zones, each an upper percent limit and a color, in the XML
 * configuration file. The constructor seeds six defaults, then Read overrides each zone listed
 * under the HeartRateZones element. When that element is missing, Read adds it and Save writes the
 * defaults into it. GetZoneRange and GetColor scan the zones in order and pick the first whose
 * limit is at least the given percent, so limits must rise from zone to zone.
 */
using System;
using System.Drawing;
using System.Xml;

namespace Ixtezo.Sycle
{
	/// <summary>
	/// Summary description for HeartRateZoneConfiguration.
	/// </summary>
	internal class HeartRateZoneConfiguration
	{
		internal ZoneDefinition[] mZones;
		static HeartRateZoneConfiguration mConfiguration;

		private HeartRateZoneConfiguration()
		{
			// Read indexes this array by each Zone's integer value, so entries must stay in that
			// order.
			mZones = new ZoneDefinition[] { 
				new ZoneDefinition(Zone.Zone1, 60, Color.Blue),
				new ZoneDefinition(Zone.Zone2, 70, Color.Green),
				new ZoneDefinition(Zone.Zone3, 80, Color.Yellow),
				new ZoneDefinition(Zone.Zone4, 90, Color.Orange),
				new ZoneDefinition(Zone.Zone5, 100, Color.Red),
				new ZoneDefinition(Zone.Zone6, -1, Color.Purple)
										};
			Read();
		}

		private void Read()
		{
			XmlDocument xmlDoc = new XmlDocument();
			try
			{
				xmlDoc.Load(Configuration.FileName);
				XmlNode zonesNode = xmlDoc.FirstChild.SelectSingleNode("HeartRateZones");
				if(zonesNode == null)
				{
					throw new XmlException("No node found.");
				}
				XmlNodeList zones = zonesNode.SelectNodes("Zone");
				foreach(XmlNode zone in zones)
				{
					XmlAttribute name = zone.Attributes["zone"];
					XmlAttribute percentage = zone.Attributes["percent"];
					XmlAttribute color = zone.Attributes["color"];
					// A bad or missing attribute throws a non-XML exception that the last catch
					// swallows, keeping the zones read so far and the defaults for the rest.
					Zone zoneName = (Zone)Enum.Parse(typeof(Zone), name.Value);
					int percent = int.Parse(percentage.Value);
					Color col = Color.FromArgb(int.Parse(color.Value));
					mZones[(int)zoneName].mColor = col;
					mZones[(int)zoneName].mMaximumPercent = percent;
				}
			}
			catch(XmlException)
			{
				// A missing HeartRateZones element lands here. The empty element is saved first
				// because Save reloads the file and selects it.
				XmlNode node = xmlDoc.CreateElement("HeartRateZones");
				(xmlDoc.FirstChild ?? xmlDoc.AppendChild(xmlDoc.CreateElement("Sycle.Configuration"))).AppendChild(node);
				xmlDoc.Save(Configuration.FileName);
				Save();
			}
			catch(Exception)
			{}
		}

		internal void Save()
		{
			XmlDocument xmlDoc = new XmlDocument();
			xmlDoc.Load(Configuration.FileName);
			XmlNode node = xmlDoc.FirstChild;
			node = node.SelectSingleNode("HeartRateZones");
			// RemoveAll drops the old children and attributes, so each save rewrites a Zone entry
			// for every item in mZones.
			node.RemoveAll();
			for(int i=0; i<mZones.Length; i++)
			{
				XmlNode zoneNode = xmlDoc.CreateElement("Zone");
				XmlAttribute attribute = xmlDoc.CreateAttribute("zone");
				attribute.Value = mZones[i].mZone.ToString();
				zoneNode.Attributes.Append(attribute);
				
				attribute = xmlDoc.CreateAttribute("percent");
				attribute.Value = mZones[i].mMaximumPercent.ToString();
				zoneNode.Attributes.Append(attribute);

				attribute = xmlDoc.CreateAttribute("color");
				// Stored as a signed ARGB integer, matching Color.FromArgb in Read.
				attribute.Value = mZones[i].mColor.ToArgb().ToString();
				zoneNode.Attributes.Append(attribute);
				
				node.AppendChild(zoneNode);
			}
			xmlDoc.Save(Configuration.FileName);

		}

		internal static HeartRateZoneConfiguration GetConfiguration()
		{
			if(mConfiguration == null)
			{
				mConfiguration = new HeartRateZoneConfiguration();
			}
			return mConfiguration;
		}

		/// <summary>
		/// Returns the band holding percent; min is the previous limit plus one. Example: 75
		/// gives 71 to 80. Above every limit both stay 0, since Zone6's -1 never matches.
		/// </summary>
		internal void GetZoneRange(ushort percent, out ushort minPercent, out ushort maxPercent)
		{
			minPercent = 0;
			maxPercent = 0;
			for(int i=0; i<mZones.Length; i++)
			{
				if(percent <= mZones[i].mMaximumPercent)
				{
					if(i>0)
					{
						minPercent = (ushort)(mZones[i-1].mMaximumPercent+1);
					}
					maxPercent = (ushort)mZones[i].mMaximumPercent;
					return;
				}
			}
		}

		internal Color GetColor(ushort percent)
		{
			for(int i=0; i<mZones.Length; i++)
			{
				if(percent <= mZones[i].mMaximumPercent)
				{
					return mZones[i].mColor;
				}
			}
			return mZones[mZones.Length-1].mColor;
		}
	}
}
