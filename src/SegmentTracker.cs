/*
 * Keeps saved route segments, finds which of them a loaded ride passes through, and records each
 * match as an effort. The constructor fills mSegments from the XML file. SetCurrentRide must be
 * called before AddSegment, because both AddSegment and FindSegments read mReferenceDataPoints.
 * FindSegments fills mActiveSegments and appends effort nodes under Rides, which GetListOfRides
 * later reads back for display. Positions are stored as semicircle integers and converted to
 * degrees for every distance check.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;
using Ixtezo.Components.SycleLib;
using Ixtezo.Sycle.ExtensionMethods;
using GMap.NET;
using System.Drawing;

namespace Ixtezo.Sycle
{
	/// <summary>
	/// Keeps named segments and the efforts found on them in Ixtezo.Sycle.Segments.xml, under a
	/// Sycle.Rides root with Segments and Rides children.
	/// </summary>
	class SegmentTracker
	{
		/// <summary>
		/// One saved segment. mDistance is the raw cumulative distance difference, and Distance
		/// passes it through UserConfiguration.Distance. mTime is in whole seconds and mPoints are
		/// in degrees. AddSegment sets mDate, but ReadSegmentsFile does not read it back.
		/// </summary>
		internal class Segment
		{
			internal string				mName;
			internal double				mDistance;
			internal double				Distance { get { return UserConfiguration.Distance(mDistance); } }
			internal int				mTime;
			internal TimeSpan			Time{ get { return new TimeSpan(0, 0, mTime); } }
			internal DateTime			mDate;
			internal List<PointLatLng>	mPoints	= new List<PointLatLng>();
		}

		const	double 				MaximumSegmentEndPointDeviation = 10.0;			//	in meters

		ProgressDataPoints			mReferenceDataPoints;
		XmlDocument					mSegmentsDocument;
		XmlNode						mXmlSegments;
		XmlNode						mXmlRides;
		List<Segment>				mSegments			= new List<Segment>();
		/// <summary>
		/// Holds the segments matched for the latest SetCurrentRide and is cleared at the start of
		/// each call.
		/// </summary>
		internal List<Segment>		mActiveSegments		= new List<Segment>();

		internal SegmentTracker()
		{
			ReadSegmentsFile();
		}

		/// <summary>
		/// A malformed segment is skipped and stays in the file. Any other failure to load or parse
		/// falls through to building an empty document with both child nodes.
		/// </summary>
		private void ReadSegmentsFile()
		{
			mSegmentsDocument = new XmlDocument();
			try
			{
				mSegmentsDocument.Load("Ixtezo.Sycle.Segments.xml");
				var xmlRoot	= mSegmentsDocument.SelectSingleNode("Sycle.Rides");
				mXmlSegments= xmlRoot.SelectSingleNode("Segments");
				mXmlRides	= xmlRoot.SelectSingleNode("Rides");
				foreach(XmlNode xmlSegment in mXmlSegments.SelectNodes("Segment"))
				{
					try
					{
						Segment	segment	= new Segment();
						segment.mName	= xmlSegment.Attributes["name"].Value;
						segment.mTime	= int.Parse(xmlSegment.Attributes["time"].Value);
						segment.mDistance = double.Parse(xmlSegment.Attributes["distance"].Value);
						foreach(XmlNode xmlLocation in xmlSegment.SelectNodes("Location"))
						{
							PointLatLng	location = new PointLatLng
							(
								PositionHelper.FromSemiCircleToDegrees(Int32.Parse(xmlLocation.Attributes["lat"].Value)),
								PositionHelper.FromSemiCircleToDegrees(Int32.Parse(xmlLocation.Attributes["lon"].Value))
							);
							segment.mPoints.Add(location);
						}
						mSegments.Add(segment);
					}
					catch (Exception)
					{
					}
				}
			}
			catch (Exception)
			{
				mSegmentsDocument = new XmlDocument();
				var root = mSegmentsDocument.CreateElement("Sycle.Rides");
				mSegmentsDocument.AppendChild(root);
				mXmlSegments= mSegmentsDocument.CreateElement("Segments");
				mXmlRides	= mSegmentsDocument.CreateElement("Rides");
				root.AppendChild(mXmlSegments);
				root.AppendChild(mXmlRides);
			}
		}
		#region Setting Segments
		internal void AddSegment(ProgressDataPoint startPosition, ProgressDataPoint endPosition, string segmentName)
		{
			Segment	segment	= new Segment();
			segment.mName		= segmentName;
			segment.mDate       = startPosition.Time;
			int	start	= -1;
			int end		= -1;
			// Both positions are matched with == against points of the current ride, and the scan
			// stops once both indexes are set. The start must come before the end for the index
			// ranges below to hold.
			for(int referenceN = 0; referenceN < mReferenceDataPoints.Count &&( start == -1 || end == -1); referenceN++)
			{
				if (startPosition == mReferenceDataPoints[referenceN])
				{
					start	= referenceN;
				}
				if (endPosition == mReferenceDataPoints[referenceN])
				{
					end	= referenceN;
				}
			}
			XmlNode	xmlSegment = mSegmentsDocument.CreateElement("Segment");
			mXmlSegments.AppendChild(xmlSegment);
			
			XmlAttribute xmlAttr;
			xmlAttr = mSegmentsDocument.CreateAttribute("name");
			xmlAttr.Value = segmentName;
			xmlSegment.Attributes.Append(xmlAttr);

			xmlAttr = mSegmentsDocument.CreateAttribute("time");
			var deltaTime = (mReferenceDataPoints[end].Time - mReferenceDataPoints[start].Time);
			// The "0" format rounds to whole seconds, and the value is parsed back so the
			// in-memory segment matches the file; for example 200.4 seconds becomes 200.
			xmlAttr.Value = deltaTime.TotalSeconds.ToString("0");
			xmlSegment.Attributes.Append(xmlAttr);
			segment.mTime	= int.Parse(xmlAttr.Value);

			xmlAttr = mSegmentsDocument.CreateAttribute("distance");
			// The distance is the difference of the two points' cumulative Distance values, stored
			// unconverted.
			var deltaDistance	= (mReferenceDataPoints[end].Distance - mReferenceDataPoints[start].Distance);
			xmlAttr.Value = deltaDistance.ToString();
			xmlSegment.Attributes.Append(xmlAttr);
			segment.mDistance	= deltaDistance;
			// The end index is exclusive: for start 5 and end 9, points 5 to 8 are written as four
			// Location nodes holding raw semicircle lat and lon.
			for(int referencePointN = start; referencePointN < end; referencePointN++)
			{
				XmlNode	xmlLocation = mSegmentsDocument.CreateElement("Location");
				xmlSegment.AppendChild(xmlLocation);
				
				xmlAttr = mSegmentsDocument.CreateAttribute("lat");
				xmlAttr.Value = mReferenceDataPoints[referencePointN].Latitude.ToString();
				xmlLocation.Attributes.Append(xmlAttr);
				xmlAttr = mSegmentsDocument.CreateAttribute("lon");
				xmlAttr.Value = mReferenceDataPoints[referencePointN].Longitude.ToString();
				xmlLocation.Attributes.Append(xmlAttr);
				PointLatLng coord	= new PointLatLng
				(
					PositionHelper.FromSemiCircleToDegrees(mReferenceDataPoints[referencePointN].Latitude),
					PositionHelper.FromSemiCircleToDegrees(mReferenceDataPoints[referencePointN].Longitude)
				);
				segment.mPoints.Add(coord);
			}
			mSegments.Add(segment);
			mSegmentsDocument.Save("Ixtezo.Sycle.Segments.xml");
		}
		#region Tracking Segments
		internal void SetCurrentRide(ProgressDataPoints referenceDataPoints)
		{
			// Clearing first keeps mActiveSegments limited to this ride's matches, and the
			// reference points must be set before FindSegments reads them.
			mActiveSegments.Clear();
			mReferenceDataPoints	= referenceDataPoints;
			FindSegments();
		}
		/// <summary>
		/// A segment counts as ridden only when rejected stays false through every check.
		/// </summary>
		private void FindSegments()
		{
			foreach(Segment segment in mSegments)
			{
				int referencePointStart   = 0;
				int referencePointEnd     = 0;
				bool rejected = !FindSegmentEndPoint(ref referencePointStart, segment);    //  match the first segment point with this segment
				if (!rejected)
				{
					// A nonzero index makes FindSegmentEndPoint search for the segment's last
					// point, starting after the matched start.
					referencePointEnd   = referencePointStart + 1;
					rejected			    = !FindSegmentEndPoint(ref referencePointEnd, segment); //  Match the last segment point with this segment
					if (!rejected)
					{
						// The walk moves along the segment in checkpoints about 30 m apart and,
						// for each one, scans forward through the ride between the matched start
						// and end.
						int	segmentPointIndexLast	= 0;
						int referencePointIndex	= referencePointStart;
						while(rejected == false && segmentPointIndexLast < (segment.mPoints.Count - 1) && referencePointIndex < referencePointEnd)
						{
							PointLatLng	segmentCoord = segment.mPoints[segmentPointIndexLast];
							PointLatLng	closest			= segment.mPoints[segment.mPoints.Count - 1];
							// Moves to the next segment point at least 30 m from the current one
							// and leaves the index on it, so that point is the next checkpoint's
							// origin. If no point is that far, closest is the last point and the
							// index reaches Count - 1, which ends the outer loop.
							for (; segmentPointIndexLast < (segment.mPoints.Count - 1); segmentPointIndexLast++)
							{
								closest	= segment.mPoints[segmentPointIndexLast + 1];
								if (MapControl.DistanceInMeters(segmentCoord, closest) >= 30.0)
								{
									segmentPointIndexLast++;
									break;
								}
							}

							// The scan follows the ride's distance to the checkpoint while it
							// falls. A rise that starts within 30 m accepts the checkpoint, and a
							// closest approach beyond 30 m rejects the segment. For example, 50,
							// 20, 8, 12 stops at 12 with best 8 and passes; 80, 45, 40, 60 stops
							// at 60 with best 40 and rejects.
							double	bestDelta	= double.MaxValue;
							for (;  referencePointIndex < referencePointEnd; referencePointIndex++)
							{
								// Compares against the point after referencePointIndex, which is
								// at most the matched end point. A break leaves the index
								// unchanged, so the next checkpoint's scan resumes from the same
								// ride point.
								PointLatLng	referenceCoord	= new PointLatLng(PositionHelper.FromSemiCircleToDegrees(mReferenceDataPoints[referencePointIndex + 1].Latitude), PositionHelper.FromSemiCircleToDegrees(mReferenceDataPoints[referencePointIndex + 1].Longitude));
								double	delta			= MapControl.DistanceInMeters(closest, referenceCoord);
								if (delta < bestDelta)
								{
									bestDelta	= delta;
								}
								else
								{
									if (delta > bestDelta && delta < 30.0)
									{
										break;
									}
									if (delta > 30.0)
									{
										if (bestDelta > 30.0)
										{
											rejected	= true;
										}
										break;
									}
									if (delta > bestDelta)
									{
										rejected	= true;
									}
									break;
								}
							}
						}
						if (rejected == false)
						{
							// The file is written only when a new effort node was appended.
							if (AddToRideDataBase(segment, mReferenceDataPoints[referencePointStart], mReferenceDataPoints[referencePointEnd]))
							{
								mSegmentsDocument.Save("Ixtezo.Sycle.Segments.xml");
							}
						}
					}
				}
			}
		}
		private bool AddToRideDataBase(Segment segment, ProgressDataPoint start, ProgressDataPoint end)
		{
			// The segment is listed as active even when this effort is already in the file.
			mActiveSegments.Add(segment);

			bool	addedActivity	= true;
			// Efforts are keyed by the matched start point's time in UTC round-trip format. Any
			// Rides Segment node with the same date, whatever its name, blocks the new one and
			// returns false.
			string	dateNode		= start.Time.ToUniversalTime().ToString("o");
			foreach(XmlNode rideIterator in mXmlRides.SelectNodes("Segment"))
			{
				if(rideIterator.Attributes["date"].Value == dateNode)
				{
					return false;
				}
			}
			XmlNode	ride			= mSegmentsDocument.CreateElement("Segment");
			mXmlRides.AppendChild(ride);
			
			XmlAttribute	xmlAttribute;
			xmlAttribute	= mSegmentsDocument.CreateAttribute("name");
			xmlAttribute.Value = segment.mName;
			ride.Attributes.Append(xmlAttribute);

			xmlAttribute	= mSegmentsDocument.CreateAttribute("time");
			xmlAttribute.Value = (end.Time - start.Time).TotalSeconds.ToString("0");
			ride.Attributes.Append(xmlAttribute);

			xmlAttribute	= mSegmentsDocument.CreateAttribute("distance");
			PointLatLng	coordStart	= new PointLatLng(PositionHelper.FromSemiCircleToDegrees(start.Latitude), PositionHelper.FromSemiCircleToDegrees(start.Longitude));
			PointLatLng	coordEnd	= new PointLatLng(PositionHelper.FromSemiCircleToDegrees(end.Latitude), PositionHelper.FromSemiCircleToDegrees(end.Longitude));
			// The distance here is the straight-line gap in meters between the matched points, not
			// the cumulative difference that AddSegment stores.
			double		distance	= MapControl.DistanceInMeters(coordStart, coordEnd);
			xmlAttribute.Value = distance.ToString();
			ride.Attributes.Append(xmlAttribute);
			
			xmlAttribute	= mSegmentsDocument.CreateAttribute("date");
			xmlAttribute.Value = dateNode;
			ride.Attributes.Append(xmlAttribute);

			return addedActivity;
		}

		/// <summary>
		/// Scans from the given index for the first ride point within
		/// MaximumSegmentEndPointDeviation of the target and leaves the index on it. If no point
		/// matches, the index ends at the ride's count and the result is false. An index of zero
		/// targets the segment's first point, and any larger index targets its last point.
		/// </summary>
		private bool FindSegmentEndPoint(ref int referencePointN, Segment segment)
		{
			PointLatLng	toFind	= segment.mPoints[0];
			if (referencePointN > 0)
			{
				toFind	= segment.mPoints[segment.mPoints.Count - 1];
			}

			while (referencePointN < mReferenceDataPoints.Count)
			{
				PointLatLng	referenceCoord	= new PointLatLng(PositionHelper.FromSemiCircleToDegrees(mReferenceDataPoints[referencePointN].Latitude), PositionHelper.FromSemiCircleToDegrees(mReferenceDataPoints[referencePointN].Longitude));
				double distance				= MapControl.DistanceInMeters(referenceCoord, toFind);
				if (distance <= MaximumSegmentEndPointDeviation)
				{
					//found
					return true;
				}
				referencePointN++;
			}
			return false;
		}
		#endregion
		#endregion
		internal List<ListViewItem> GetListOfRides(Segment segment)
		{
			List<ListViewItem>	listOfRides		= new List<ListViewItem>();
			var 				listOfNodes		= mXmlRides.SelectNodes("Segment");
			// The first pass picks the fastest effort with this segment's name, and the strict
			// comparison keeps the first of equal times.
			double				fastestTime		= double.MaxValue;
			XmlNode				fastestNode		= null;

			foreach(XmlNode rideIterator in listOfNodes)
			{
				if(rideIterator.Attributes["name"].Value == segment.mName)
				{
					TimeSpan	time = new TimeSpan(0, 0, int.Parse(rideIterator.Attributes["time"].Value));
					if (fastestTime > time.TotalSeconds)
					{
						fastestTime	= time.TotalSeconds;
						fastestNode	= rideIterator;
					}
				}
			}

			foreach (var item in listOfNodes)
			{
				var	xmlNode	= item as XmlNode;
				if(xmlNode.Attributes["name"].Value == segment.mName)
				{
					DateTime				date		= DateTime.Parse(xmlNode.Attributes["date"].Value).ToLocalTime();
					ListViewItem			listItem	= new ListViewItem(date.ToShortDateString());
					TimeSpan				time		= new TimeSpan(0, 0, int.Parse(xmlNode.Attributes["time"].Value));
					listItem.SubItems.Add(time.ToString());
					double					distance	= Double.Parse(xmlNode.Attributes["distance"].Value);
					// Speed is the converted distance divided by hours: a converted distance of 5
					// over 600 seconds, a sixth of an hour, shows 30.00 followed by the speed
					// units.
					listItem.SubItems.Add((UserConfiguration.Distance(distance) / time.TotalHours).ToString("0.00") + " " + UserConfiguration.SpeedUnits);
					listOfRides.Add(listItem);

					if (xmlNode == fastestNode)
					{
						listItem.ForeColor	= Color.Green;
						listItem.Font		= new Font(listItem.Font, FontStyle.Bold);
					}
				}
			}
			// Sorts newest first by parsing each item's short date text back, so efforts on the
			// same day compare equal and their order is not fixed.
			listOfRides.Sort
			(
				delegate(ListViewItem x, ListViewItem y)
				{ 
					DateTime	xDate	= DateTime.Parse(x.Text);
					DateTime	yDate	= DateTime.Parse(y.Text);
					if (xDate == yDate)
					{
						return 0;
					}
					if (xDate > yDate)
					{
						return -1;
					}
					return 1;
				}
			);
			return	listOfRides;
		}
	}
}
