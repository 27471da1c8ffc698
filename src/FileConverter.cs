/*
 * Converts ride tracks between GPX or KML text and FIT activity files, in both directions.
 * GpxToFit and KmlToFit parse the XML and turn each point into a ProgressDataPoint through a pair
 * of readers, where the second overload adds speed and running distance from the previous point.
 * They then feed the records to FitFileData and save. FitToGpx and FitToKml read points with
 * FitFileDataReader.ProcessFileRaw and build an XmlDocument through AddElement. Positions are held
 * in semicircles and converted to and from degrees at each boundary.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using Ixtezo.Components.SycleLib;

namespace Ixtezo.Sycle
{
	public class FileConverter
	{
		public static void GpxToFit(String gpxFile, String fitFile)
		{
			// The extension check ignores case, and anything else gets .fit appended: ride becomes
			// ride.fit, ride.FIT stays, and ride.gpx becomes ride.gpx.fit.
			if (!Path.GetExtension(fitFile).ToLower().EndsWith(".fit"))
				fitFile += ".fit";

			StreamReader gpxStream = new StreamReader(gpxFile);

			// Dropping the gpxtpx: prefix turns elements such as gpxtpx:hr into plain hr, so the
			// point reader finds them by bare name without a namespace manager.
			String gpxText = gpxStream.ReadToEnd().Replace("gpxtpx:", "");
			gpxStream.Close();

			// Remove namespaces
			int startIndex = gpxText.IndexOf("<gpx ") + 4;
			// startIndex lands on the space after <gpx and indexEnd on the first > after it, so
			// the substring is the root's whole attribute list, namespace declarations included.
			// Removing every copy of that text leaves <gpx >, which lets the unprefixed XPath
			// lookups below match.
			int indexEnd = gpxText.IndexOf(">", startIndex);
			string namespaceString = gpxText.Substring(startIndex, indexEnd - startIndex);
			gpxText = gpxText.Replace(namespaceString, "");

			FitFileData fitFileData = new FitFileData();

			XmlDocument gpxData = new XmlDocument();
			gpxData.LoadXml(gpxText);

			// Check the root element
			XmlNode rootNode = gpxData.FirstChild;
			// FirstChild is the XML declaration when one is present, and the root is then its next
			// sibling.
			if (rootNode.Name != "gpx")
				rootNode = rootNode.NextSibling;

			// Get metadata
			XmlNode metaDataNode = rootNode.SelectSingleNode("metadata");

			// Get the track
			XmlNode trackNode = rootNode.SelectSingleNode("trk");

			// Get track name
			XmlNode trackNameNode = trackNode.SelectSingleNode("name");

			// Get track headline
			XmlNode trackTypeNode = trackNode.SelectSingleNode("type");

			// Get trackpoints
			XmlNodeList trackPoints = trackNode.SelectSingleNode("trkseg").SelectNodes("trkpt");

			// Read trackpoints
			double distance = 0;
			// Only the first trk and its first trkseg are read. With no trkpt the indexer yields
			// null and the read throws, so at least one point is required. The first point goes
			// through the one-argument reader, so its speed and distance are 0.
			ProgressDataPoint trackPoint = ReadTrackPointNode(trackPoints[0]);
			fitFileData.AddRecord(trackPoint.Time.ToLocalTime(), new PositionHelper.Position(trackPoint.Latitude, trackPoint.Longitude), (float)distance, trackPoint.Speed, trackPoint.Cadence, trackPoint.HeartRate, trackPoint.Power, trackPoint.Altitude);

			// startTime and endTime keep the parsed time, while each record gets ToLocalTime. For
			// times ending in Z, DateTime.Parse already returns local kind, so both agree.
			DateTime startTime = trackPoint.Time;

			ProgressDataPoint currentPoint = trackPoint;
			// Each pass reads point i against the previous one. At the start of a pass
			// currentPoint holds that same previous point, so d measures the same pair the reader
			// used for speed, and distance is the running total written into the record.
			for (int i = 1; i < trackPoints.Count; i++)
			{
				trackPoint = ReadTrackPointNode(trackPoints[i], trackPoint);

				double d = PositionHelper.DistanceInMeters(trackPoint.Latitude, trackPoint.Longitude, currentPoint.Latitude, currentPoint.Longitude);
				distance += d;
				currentPoint = trackPoint;
				fitFileData.AddRecord(trackPoint.Time.ToLocalTime(), new PositionHelper.Position(trackPoint.Latitude, trackPoint.Longitude), (float)distance, trackPoint.Speed, trackPoint.Cadence, trackPoint.HeartRate, trackPoint.Power, trackPoint.Altitude);
			}
			DateTime endTime = trackPoint.Time;

			fitFileData.SaveActivity(fitFile, startTime, endTime);
		}

		/// <summary>
		/// Requires lat and lon attributes and an ele child, and a missing one throws
		/// NullReferenceException. These three are parsed with the invariant culture, so a dot
		/// decimal reads correctly on any locale. Cadence and heart rate go through byte.Parse and
		/// power through ushort.Parse, so a cadence of 300 throws OverflowException; absent
		/// extensions give 0. Speed and distance start at 0 here and are filled in by the
		/// two-argument overload.
		/// </summary>
		private static ProgressDataPoint ReadTrackPointNode(XmlNode trkPoint)
		{
			XmlAttribute longitude = trkPoint.Attributes["lon"];
			XmlAttribute latitude = trkPoint.Attributes["lat"];
			XmlNode elevation = trkPoint.SelectSingleNode("ele");
			XmlNode time = trkPoint.SelectSingleNode("time");

			// A point without a time element is stamped with the current clock, read separately
			// for each such point.
			DateTime dateTime = DateTime.Now;
			if (time != null)
				dateTime = DateTime.Parse(time.InnerText);

			XmlNode trackpointExtensions = trkPoint.SelectSingleNode("extensions");

			XmlNode powerNode = null;
			XmlNode cadenceNode = null;
			XmlNode hrNode = null;
			if (trackpointExtensions != null)
			{
				powerNode = trackpointExtensions.SelectSingleNode("power");
				XmlNode trackPointExtensionNode = trackpointExtensions.SelectSingleNode("TrackPointExtension");
				// Extensions may hold power alone, without a TrackPointExtension.
				hrNode = trackPointExtensionNode?.SelectSingleNode("hr");
				cadenceNode = trackPointExtensionNode?.SelectSingleNode("cad");
			}

			return new ProgressDataPoint(dateTime,
										 PositionHelper.FromDegreesToSemiCircle(float.Parse(latitude.Value, CultureInfo.InvariantCulture)),
										 PositionHelper.FromDegreesToSemiCircle(float.Parse(longitude.Value, CultureInfo.InvariantCulture)),
										 float.Parse(elevation.InnerText, CultureInfo.InvariantCulture),
										 0,
										 cadenceNode == null ? (byte)0 : byte.Parse(cadenceNode.InnerText),
										 hrNode == null ? (byte)0 : byte.Parse(hrNode.InnerText),
										 powerNode == null ? (ushort)0 : ushort.Parse(powerNode.InnerText),
										 0);
		}

		/// <summary>
		/// Speed is leg metres over elapsed seconds, so 50 m in 10 s gives 5. A zero leg forces 0,
		/// which also covers the 0/0 case of two points sharing a time; a nonzero leg with equal
		/// times divides by zero and gives infinity. Distance is the previous point's distance plus
		/// this leg.
		/// </summary>
		private static ProgressDataPoint ReadTrackPointNode(XmlNode trkPoint, ProgressDataPoint previousPoint)
		{
			ProgressDataPoint currentPoint = ReadTrackPointNode(trkPoint);

            double d = PositionHelper.DistanceInMeters(previousPoint.Latitude, previousPoint.Longitude, currentPoint.Latitude, currentPoint.Longitude);

			double s = d / (currentPoint.Time - previousPoint.Time).TotalSeconds;
			if (d == 0)
				s = 0;

			return new ProgressDataPoint(currentPoint.Time,
										 currentPoint.Latitude,
										 currentPoint.Longitude,
										 currentPoint.Altitude,
										 (float)s,
										 currentPoint.Cadence,
										 currentPoint.HeartRate,
										 currentPoint.Power,
										 (float)(previousPoint.Distance + d));
		}

		/// <summary>
		/// The file is written in two stages. XmlWriter first saves the document with bare element
		/// names; the file is then read back, the plain &lt;gpx&gt; tag is swapped for one carrying
		/// the namespace declarations, and the TrackPointExtension, hr and cad tags get the gpxtpx
		/// prefix before the text is written again. The swap depends on the root having no
		/// attributes when saved. Power stays unprefixed.
		/// </summary>
		public static void FitToGpx(string fitFile, string gpxFile, string name, bool withBarometricPressureSensor = false)
		{
			if (!Path.GetExtension(gpxFile).ToLower().EndsWith(".gpx"))
				gpxFile += ".gpx";

			// The metadata time comes from points[0], so the FIT file must yield at least one
			// point.
			var points = FitFileDataReader.ProcessFileRaw(fitFile);
			XmlDocument xmldoc = new XmlDocument();

			// DocumentElement is still null, so InsertBefore appends and the declaration becomes
			// the first child, ahead of the root added next.
			xmldoc.InsertBefore(xmldoc.CreateXmlDeclaration("1.0", "UTF-8", string.Empty), xmldoc.DocumentElement);
			XmlNode rootNode = xmldoc.CreateElement("gpx");
			xmldoc.AppendChild(rootNode);

			XmlNode metadataNode = xmldoc.CreateElement("metadata");
			rootNode.AppendChild(metadataNode);
			AddElement(metadataNode, "time", ToGpxUtcTimeString(points[0].Time));

			XmlNode trkNode = xmldoc.CreateElement("trk");
			rootNode.AppendChild(trkNode);

			AddElement(trkNode, "name", name);
			AddElement(trkNode, "type", "17");

			XmlNode trkSegment = xmldoc.CreateElement("trkseg");
			trkNode.AppendChild(trkSegment);

			foreach (ProgressDataPoint trkPoint in points)
			{
				XmlNode trkPointNode = xmldoc.CreateElement("trkpt");
				trkSegment.AppendChild(trkPointNode);

				PositionHelper.PositionF degreesPosition = PositionHelper.FromSemiCircleToDegrees(trkPoint.Latitude, trkPoint.Longitude);

				XmlAttribute attribute = xmldoc.CreateAttribute("lat");
				trkPointNode.Attributes.Append(attribute);
				// Seven decimals in the invariant culture, so 59.3293 becomes 59.3293000 with a
				// dot on any locale.
				attribute.Value = string.Format(CultureInfo.InvariantCulture, "{0:0.0000000}", degreesPosition.Latitude);

				attribute = xmldoc.CreateAttribute("lon");
				trkPointNode.Attributes.Append(attribute);
				attribute.Value = string.Format(CultureInfo.InvariantCulture, "{0:0.0000000}", degreesPosition.Longitude);

				AddElement(trkPointNode, "ele", trkPoint.Altitude.ToString(CultureInfo.InvariantCulture));

				AddElement(trkPointNode, "time", ToGpxUtcTimeString(trkPoint.Time));

				XmlNode extensionsNode = xmldoc.CreateElement("extensions");
				trkPointNode.AppendChild(extensionsNode);

				AddElement(extensionsNode, "power", trkPoint.Power.ToString());

				XmlNode trackPointExtensionNode = xmldoc.CreateElement("TrackPointExtension");
				extensionsNode.AppendChild(trackPointExtensionNode);

				AddElement(trackPointExtensionNode, "hr", trkPoint.HeartRate.ToString());
				AddElement(trackPointExtensionNode, "cad", trkPoint.Cadence.ToString());				
			}

			XmlWriterSettings settings = new XmlWriterSettings();
			settings.Indent = true;
			settings.Indent = true;
			settings.IndentChars = ("    ");

			using (XmlWriter writer = XmlWriter.Create(gpxFile, settings))
			{
				// Save xml without creating any namespaces
				xmldoc.Save(writer);
			}

			// Read from the file and add namespaces and xmlns:xsi
			string text=string.Empty;
			using (StreamReader reader = new StreamReader(gpxFile))
			{
				text = reader.ReadToEnd();
			}

			string program = "Ixtezo.Sycle";
			if (withBarometricPressureSensor)
				program += " with Barometer";
			text = text.Replace("<gpx>", "<gpx creator=\"" + program + "\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xsi:schemaLocation=\"http://www.topografix.com/GPX/1/1 http://www.topografix.com/GPX/1/1/gpx.xsd http://www.garmin.com/xmlschemas/GpxExtensions/v3 http://www.garmin.com/xmlschemas/GpxExtensionsv3.xsd http://www.garmin.com/xmlschemas/TrackPointExtension/v1 http://www.garmin.com/xmlschemas/TrackPointExtensionv1.xsd\" version=\"1.1\" xmlns=\"http://www.topografix.com/GPX/1/1\" xmlns:gpxtpx=\"http://www.garmin.com/xmlschemas/TrackPointExtension/v1\" xmlns:gpxx=\"http://www.garmin.com/xmlschemas/GpxExtensions/v3\">");

			// Change <TrackPointExtension> to <gpxtpx:TrackPointExtension>
			// Change <cad> to <gpxtpx:cad>
			// Change <hr> to <gpxtpx:hr>
			text = text.Replace("<TrackPointExtension>", "<gpxtpx:TrackPointExtension>");
			text = text.Replace("</TrackPointExtension>", "</gpxtpx:TrackPointExtension>");
			text = text.Replace("<hr>", "<gpxtpx:hr>");
			text = text.Replace("</hr>", "</gpxtpx:hr>");
			text = text.Replace("<cad>", "<gpxtpx:cad>");
			text = text.Replace("</cad>", "</gpxtpx:cad>");

			using (StreamWriter writer = new StreamWriter(gpxFile))
			{
				writer.Write(text);
			}
		}

		/// <summary>
		/// Local times are converted to UTC, while Utc and Unspecified values are used as they are
		/// but still marked Z. Fractional seconds are dropped: 14:05:09.7 local at UTC+2 becomes
		/// T12:05:09Z.
		/// </summary>
		private static string ToGpxUtcTimeString(DateTime time)
		{
			DateTime t = time;
			if (t.Kind == DateTimeKind.Local)
				t = t.ToUniversalTime();
			return string.Format("{0}-{1:00}-{2:00}T{3:00}:{4:00}:{5:00}Z", t.Year, t.Month, t.Day, t.Hour, t.Minute, t.Second);
		}

		/// <summary>
		/// With an empty nameSpace the element has no namespace. The KML writer passes its
		/// namespace so that children match the root and no empty xmlns is written on them.
		/// </summary>
		private static XmlNode AddElement(XmlNode node, string name, string value, string nameSpace = "")
		{
			XmlNode element;
			if (nameSpace.Length == 0)
				element = node.OwnerDocument.CreateElement(name);
			else
				element = node.OwnerDocument.CreateElement(name, nameSpace);

			element.InnerText = value;
			node.AppendChild(element);

			return element;
		}

		/// <summary>
		/// The root must have a default xmlns attribute; without it nameSpace is null and the next
		/// lines throw. KML carries no times, so records are stamped from the current clock one
		/// second apart: three points give an endTime two seconds after startTime.
		/// </summary>
		public static void KmlToFit(string kmlFile, string fitFile)
		{
			if (!Path.GetExtension(fitFile).ToLower().EndsWith(".fit"))
				fitFile += ".fit";

			StreamReader kmlStream = new StreamReader(kmlFile);

			String kmlText = kmlStream.ReadToEnd();
			kmlStream.Close();

			FitFileData fitFileData = new FitFileData();

			XmlDocument kmlDocument = new XmlDocument();
			kmlDocument.LoadXml(kmlText);

			// Check the root element
			XmlNode rootNode = kmlDocument.FirstChild;
			if (rootNode.Name != "kml")
				rootNode = rootNode.NextSibling;

			XmlAttribute nameSpace = rootNode.Attributes["xmlns"];
			XmlNamespaceManager nsmgr = new XmlNamespaceManager(kmlDocument.NameTable);
			nsmgr.AddNamespace("KML", nameSpace.Value);

			// Each step must find a node or the chain throws. Every path begins with //, so each
			// search runs over the whole document, and the text comes from the first coordinates
			// element in document order.
			string coordinates = rootNode.SelectSingleNode("//KML:Document", nsmgr).SelectSingleNode("//KML:Placemark", nsmgr).SelectSingleNode("//KML:LineString", nsmgr).SelectSingleNode("//KML:coordinates", nsmgr).InnerText;
			// Points are separated by any white space, on one line or on several.
			string[] points = coordinates.Split(new char[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);

			// Read trackpoints
			DateTime startTime = DateTime.Now;
			DateTime dateTime = startTime;
			double distance = 0;
			// Each entry is lon,lat with an optional altitude. Empty coordinates text leaves no
			// entry, and points[0] then throws.
			ProgressDataPoint trackPoint = ReadKmlData(points[0].Split(new char[] { ',' }));
			fitFileData.AddRecord(dateTime, new PositionHelper.Position(trackPoint.Latitude, trackPoint.Longitude), (float)distance, trackPoint.Speed, trackPoint.Cadence, trackPoint.HeartRate, trackPoint.Power, trackPoint.Altitude);

			ProgressDataPoint currentPoint = trackPoint;

			for (int i = 1; i < points.Length; i++)
			{
				trackPoint = ReadKmlData(points[i].Split(new char[] { ',' }), trackPoint);

				double d = PositionHelper.DistanceInMeters(trackPoint.Latitude, trackPoint.Longitude, currentPoint.Latitude, currentPoint.Longitude);

				distance += d;

				currentPoint = trackPoint;

				dateTime = dateTime.AddSeconds(1);
				fitFileData.AddRecord(dateTime, new PositionHelper.Position(trackPoint.Latitude, trackPoint.Longitude), (float)distance, trackPoint.Speed, trackPoint.Cadence, trackPoint.HeartRate, trackPoint.Power, trackPoint.Altitude);
			}
			DateTime endTime = dateTime;

			fitFileData.SaveActivity(fitFile, startTime, endTime);
		}

		/// <summary>
		/// KML orders a coordinate as longitude, latitude, altitude, so index 1 is latitude and
		/// index 0 is longitude: 10.5,45.25,12 gives latitude 45.25, longitude 10.5 and altitude
		/// 12. A missing altitude becomes 0.
		/// </summary>
		private static ProgressDataPoint ReadKmlData(string[] kmlData)
		{
			return new ProgressDataPoint(DateTime.Now,
										 PositionHelper.FromDegreesToSemiCircle(float.Parse(kmlData[1], CultureInfo.InvariantCulture)),
										 PositionHelper.FromDegreesToSemiCircle(float.Parse(kmlData[0], CultureInfo.InvariantCulture)),
										 kmlData.Length > 2 ? float.Parse(kmlData[2], CultureInfo.InvariantCulture) : 0,
										 0,
										 0,
										 0,
										 0,
										 0);
		}

		private static ProgressDataPoint ReadKmlData(string[] kmlData, ProgressDataPoint previousPoint)
		{
			ProgressDataPoint currentPoint = ReadKmlData(kmlData);

			double d = PositionHelper.DistanceInMeters(previousPoint.Latitude, previousPoint.Longitude, currentPoint.Latitude, currentPoint.Longitude);

			// KmlToFit stamps its records one second apart, so this point is one second after the
			// previous one.
			DateTime time = previousPoint.Time.AddSeconds(1);
			// The interval is always one second, so speed equals the leg length: a 7 m leg gives
			// 7.
			double s = d / (time - previousPoint.Time).TotalSeconds;
			if (d == 0)
				s = 0;

			return new ProgressDataPoint(time,
										 currentPoint.Latitude,
										 currentPoint.Longitude,
										 currentPoint.Altitude,
										 (float)s,
										 currentPoint.Cadence,
										 currentPoint.HeartRate,
										 currentPoint.Power,
										 (float)(previousPoint.Distance + d));
		}

		/// <summary>
		/// Every element is created in the namespace given to the root, so children carry no
		/// namespace declarations of their own. With no points, the coordinates element is left
		/// empty.
		/// </summary>
		public static void FitToKml(string fitFile, string kmlFile, string name)
		{
			if (!Path.GetExtension(kmlFile).ToLower().EndsWith(".kml"))
				kmlFile += ".kml";

			var points = FitFileDataReader.ProcessFileRaw(fitFile);
			XmlDocument xmldoc = new XmlDocument();

			xmldoc.InsertBefore(xmldoc.CreateXmlDeclaration("1.0", "UTF-8", string.Empty), xmldoc.DocumentElement);
			XmlNode rootNode = xmldoc.CreateElement("kml", "http://earth.google.com/kml/2.1");
			XmlAttribute attribute = xmldoc.CreateAttribute("xmlns");
			xmldoc.AppendChild(rootNode);

			XmlNode documentNode = xmldoc.CreateElement("Document", "http://earth.google.com/kml/2.1");
			rootNode.AppendChild(documentNode);
			AddElement(documentNode, "name", name, "http://earth.google.com/kml/2.1");

			XmlNode styleNode = xmldoc.CreateElement("Style", "http://earth.google.com/kml/2.1");
			attribute = xmldoc.CreateAttribute("id");
			attribute.Value = "lineStyle";
			styleNode.Attributes.Append(attribute);
			documentNode.AppendChild(styleNode);

			XmlNode lineStyleNode = xmldoc.CreateElement("LineStyle", "http://earth.google.com/kml/2.1");
			styleNode.AppendChild(lineStyleNode);

			AddElement(lineStyleNode, "color", "99FF0000", "http://earth.google.com/kml/2.1");
			AddElement(lineStyleNode, "width", "4", "http://earth.google.com/kml/2.1");

			XmlNode placeMarkerNode = xmldoc.CreateElement("Placemark", "http://earth.google.com/kml/2.1");
			documentNode.AppendChild(placeMarkerNode);
			AddElement(placeMarkerNode, "name", name, "http://earth.google.com/kml/2.1");

			XmlNode descriptionNode = xmldoc.CreateElement("description", "http://earth.google.com/kml/2.1");
			XmlCDataSection cData = xmldoc.CreateCDataSection("&lt;p&gt;ekh&lt;/p&gt;");
			descriptionNode.AppendChild(cData);
			placeMarkerNode.AppendChild(descriptionNode);

			// Refers to the Style whose id is lineStyle above, so the two must change together.
			AddElement(placeMarkerNode, "styleUrl", "#lineStyle", "http://earth.google.com/kml/2.1");

			XmlNode lineStringNode = xmldoc.CreateElement("LineString", "http://earth.google.com/kml/2.1");
			placeMarkerNode.AppendChild(lineStringNode);

			XmlNode coordinatesNode = xmldoc.CreateElement("coordinates", "http://earth.google.com/kml/2.1");
			lineStringNode.AppendChild(coordinatesNode);

			StringBuilder coordinatesText = new StringBuilder();

			foreach (ProgressDataPoint trackPoint in points)
			{
				PositionHelper.PositionF degreesPosition = PositionHelper.FromSemiCircleToDegrees(trackPoint.Latitude, trackPoint.Longitude);
				// Each point takes one line, longitude first, with five decimals and altitude
				// rounded to whole metres: longitude 10.5, latitude 45.25 and altitude 12.6 give
				// 10.50000,45.25000,13.
				coordinatesText.AppendLine(string.Format(CultureInfo.InvariantCulture, "{0:0.00000},{1:0.00000},{2:0}", degreesPosition.Longitude, degreesPosition.Latitude, trackPoint.Altitude));
			}
			coordinatesNode.InnerText = coordinatesText.ToString();

			XmlWriterSettings settings = new XmlWriterSettings();
			settings.Indent = true;
			settings.Indent = true;
			settings.IndentChars = ("    ");

			using (XmlWriter writer = XmlWriter.Create(kmlFile, settings))
			{
				// Save xml without creating any namespaces
				xmldoc.Save(writer);
			}
		}
	}
}
