/*
 * Turns an activity's JSON summary into a FIT file on disk, filed by trainer or outdoor ride, year
 * and month. The constructor pulls name, type, id, local start time and trainer flag out of the
 * JSON text and builds the file name. GetDetails must run before SaveFile, because it fetches the
 * activity's streams into mStreamSet, which SaveFile walks sample by sample. SaveFile then stores
 * the last sample's time as the configuration's last epoch. The lazily built escape table is
 * static and shared by every instance.
 */
using Newtonsoft.Json;
using Ixtezo.Components.SycleLib;
using Strava.NET.Api;
using Strava.NET.Client;
using Strava.NET.Model;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ixtezo.Sycle
{
    class Activity
    {
        static List<Code> mCodes;
        internal string mFileName;
        string mName;
        bool mRide;
        long mID;
        DateTime mStartTime;
        bool mTrainer;
        StreamSet mStreamSet;
        /// <summary>
        /// Pairs a literal backslash-u escape with its character; the character is kept as a
        /// one-character string so it can go to string.Replace(string, string).
        /// </summary>
        struct Code
        {
            internal string mCode;
            internal string mChar;
            
            internal Code(string code, char c)
            {
                mCode = code;
                mChar = string.Format("{0}", c);
            }

        }
        static Activity()
        {
            
        }

        public static string ConvertUnicodeStringToAsciiString(string text)
        {
            if (text.Contains(@"\u"))
            {
                foreach (Code c in GetCodes())
                {
                    text = text.Replace(c.mCode, c.mChar);
                }
            }
            return text;
        }

        /// <summary>
        /// Builds the table on first use and hands back the same list on later calls.
        /// </summary>
        static List<Code> GetCodes()
        {
            if (mCodes == null)
            {
                mCodes = new List<Code>();
                mCodes.Add(new Code(@"\u0021", '!'));
                mCodes.Add(new Code(@"\u0022", '"'));
                mCodes.Add(new Code(@"\u0023", '#'));
                mCodes.Add(new Code(@"\u0024", '$'));
                mCodes.Add(new Code(@"\u0025", '%'));
                mCodes.Add(new Code(@"\u0026", '&'));
                mCodes.Add(new Code(@"\u0027", '\''));
                mCodes.Add(new Code(@"\u0028", '('));
                mCodes.Add(new Code(@"\u0029", ')'));
                mCodes.Add(new Code(@"\u002A", '*'));
                mCodes.Add(new Code(@"\u002B", '+'));
                mCodes.Add(new Code(@"\u002C", ','));
                mCodes.Add(new Code(@"\u002D", '-'));
                mCodes.Add(new Code(@"\u002E", '.'));
                mCodes.Add(new Code(@"\u002F", '/'));
                mCodes.Add(new Code(@"\u003A", ':'));
                mCodes.Add(new Code(@"\u003B", ';'));
                mCodes.Add(new Code(@"\u003C", '<'));
                mCodes.Add(new Code(@"\u003D", '='));
                mCodes.Add(new Code(@"\u003E", '>'));
                mCodes.Add(new Code(@"\u003F", '?'));
                mCodes.Add(new Code(@"\u0040", '@'));
                mCodes.Add(new Code(@"\u005B", '['));
                mCodes.Add(new Code(@"\u005C", '\\'));
                mCodes.Add(new Code(@"\u005D", ']'));
                mCodes.Add(new Code(@"\u005E", '^'));
                mCodes.Add(new Code(@"\u005F", '_'));
                mCodes.Add(new Code(@"\u0060", '`'));
                mCodes.Add(new Code(@"\u007B", '{'));
                mCodes.Add(new Code(@"\u007C", '|'));
                mCodes.Add(new Code(@"\u007D", '}'));
                mCodes.Add(new Code(@"\u007E", '~'));
            }

            return mCodes;
        }

        /// <summary>
        /// Reads the JSON by splitting on commas and testing the start of each piece, so a key only
        /// matches when its quote begins the piece, as in compact JSON with no space after commas.
        /// A later matching piece overwrites an earlier one.
        /// </summary>
        public Activity(string json)
        {
            string[] entries = json.Split(',');
            foreach (string entry in entries)
            {
                if (entry.StartsWith("\"name\""))
                {
                    // IndexOf finds the colon that ends the key; everything after it, less its
                    // quotes, is the name.
                    mName = entry.Substring(entry.IndexOf(':') + 1).Replace("\"", "");
                    mName = ConvertUnicodeStringToAsciiString(mName);
                }
                else if (entry.StartsWith("\"type\""))
                {
                    // Any type text holding "ride" counts, so "Ride" and "VirtualRide" both set
                    // the flag.
                    mRide = entry.ToLower().Contains("ride");
                }
                else if (entry.StartsWith("\"id\""))
                {
                    mID = Int64.Parse(entry.Substring(entry.IndexOf(':') + 1));
                }
                else if (entry.StartsWith("\"start_date_local\""))
                {
                    // Only the first colon is cut, so the colons inside the time value are kept;
                    // the trailing Z is dropped before parsing.
                    string date = entry.Substring(entry.IndexOf(':') + 1).Replace("\"", "");
                    mStartTime = DateTime.Parse(date.Replace("Z", ""));
                }
                else if (entry.StartsWith("\"trainer\""))
                {
                    mTrainer = entry.ToLower().Contains("true");
                }
            }
            // With no name, ToFileName returns null and the file name is just ".fit".
            mFileName = ToFileName(mName) + ".fit";
            // The prefix is the start day as a four-digit year, two-digit month and two-digit day
            // joined by dashes, then " - "; it is added only when the name does not already begin
            // with it.
            string prefix = string.Format("{0:D4}-{1:D2}-{2:D2} - ", mStartTime.Year, mStartTime.Month, mStartTime.Day);
            if (!mFileName.StartsWith(prefix))
            {
                mFileName = prefix + mFileName;
            }
            
        }

        private static string ToFileName(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return name;
            }
            char[] invalid = System.IO.Path.GetInvalidFileNameChars();
            // '\\' as well where the system's list lacks it (Mono), as the paths take it as a folder separator.
            return new string(name.Select(c => invalid.Contains(c) || c == '\\' ? '_' : c).ToArray());
        }

        public bool Ride { get => mRide; }

        /// <summary>
        /// Fills mStreamSet, which SaveFile needs, for the activity id read by the constructor.
        /// </summary>
        public void GetDetails()
        {
            StreamsApi api = new StreamsApi((ApiClient)null);

            List<String> types = new List<string>();
            types.Add("time");
            types.Add("latlng");
            types.Add("distance");
            types.Add("velocity_smooth");
            types.Add("cadence");
            types.Add("heartrate");
            types.Add("watts");
            types.Add("altitude");
            // The stream types requested here are exactly the ones SaveFile reads. Time is indexed
            // without a null check, so a ride without it fails in SaveFile.
            mStreamSet = api.GetActivityStreams(mID, types, true);
        }

        /// <summary>
        /// Returns only the file name, without its folders. The record loop uses sample i of every
        /// stream, so each present stream is indexed alongside the time stream.
        /// </summary>
        public string SaveFile()
        {
            FitFileData data = new FitFileData();
            DateTime timeStamp = mStartTime;
            int numberOfData = mStreamSet.Time.Data.Count;
            for (int i = 0; i < numberOfData; i++)
            {
                PositionHelper.Position position = null;
                if (mStreamSet.Latlng != null)
                {
                    LatLng ll = mStreamSet.Latlng.Data[i];
                    // Latitude and longitude are converted from degrees to semicircles; without a
                    // position stream each record gets a null position.
                    position = new PositionHelper.Position(PositionHelper.FromDegreesToSemiCircle(ll[0].Value), PositionHelper.FromDegreesToSemiCircle(ll[1].Value));
                }
                // After the loop this holds the last sample's time; it is passed on as the end
                // time and saved as the last epoch. With no samples it stays at the start time.
                timeStamp = mStartTime.AddSeconds(mStreamSet.Time.Data[i].Value);
                // A missing distance, speed, cadence, heart rate, power or altitude stream is written as zero.
                data.AddRecord(timeStamp, position, (mStreamSet.Distance == null ? 0 : mStreamSet.Distance.Data[i]).Value, (mStreamSet.VelocitySmooth == null ? 0 : mStreamSet.VelocitySmooth.Data[i]).Value,
                    (byte)(mStreamSet.Cadence == null ? 0 : mStreamSet.Cadence.Data[i]).Value, (byte)(mStreamSet.Heartrate == null ? 0 : mStreamSet.Heartrate.Data[i]).Value,
                    (ushort)(mStreamSet.Watts == null ? 0 : mStreamSet.Watts.Data[i]).Value, (mStreamSet.Altitude == null ? 0 : mStreamSet.Altitude.Data[i]).Value);
            }
            // The folder is the stored save location, then TrainerRides or RealRides, then the
            // year, then the month as number and short name, such as "04 Apr".
            string path = Utils.GetLastSavedRideStoreLocation();
            if (!path.EndsWith(@"\"))
            {
                path += @"\";
            }
            if (mTrainer)
            {
                path += @"TrainerRides\";
            }
            else
            {
                path += @"RealRides\";
            }
            string year = string.Format("{0:D4}\\", mStartTime.Year);
            string month = string.Format("{0:D2} ", mStartTime.Month);
            switch (mStartTime.Month)
            {
                case 1:
                    month += "Jan\\";
                    break;
                case 2:
                    month += "Feb\\";
                    break;
                case 3:
                    month += "Mar\\";
                    break;
                case 4:
                    month += "Apr\\";
                    break;
                case 5:
                    month += "May\\";
                    break;
                case 6:
                    month += "Jun\\";
                    break;
                case 7:
                    month += "Jul\\";
                    break;
                case 8:
                    month += "Aug\\";
                    break;
                case 9:
                    month += "Sep\\";
                    break;
                case 10:
                    month += "Oct\\";
                    break;
                case 11:
                    month += "Nov\\";
                    break;
                case 12:
                    month += "Dec\\";
                    break;
            }
            path += year;
            path += month;
            if (!System.IO.Directory.Exists(path))
            {
                System.IO.Directory.CreateDirectory(path);
            }
            path += mFileName;
            string newName = path;
            int copyNumber = 1;
            // Picks the first free name: if "Ride.fit" exists, "Ride - Copy (1).fit" is tried,
            // then "Ride - Copy (2).fit", and so on.
            while (System.IO.File.Exists(newName))
            {
                newName = path.Replace(".fit", string.Format(" - Copy ({0}).fit", copyNumber));
                copyNumber++;
            }
            path = newName;
            data.SaveActivity(path, mStartTime, timeStamp);
            UnixEpochTime timeEpoch = new UnixEpochTime(timeStamp);
            // Records the last sample's time in the configuration and saves it to disk.
            StravaConfiguration config = StravaConfiguration.GetConfiguration();
            config.LastEpoch = timeEpoch;
            config.Save();
            return System.IO.Path.GetFileName(path);
        }
    }
}
