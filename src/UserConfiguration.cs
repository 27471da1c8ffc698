/*
 * A lazily created singleton of rider and bike settings (height, weights, FTP, heart rates, wheel
 * circumference, grade limits), stored under a UserConfiguration node in the shared XML
 * configuration file. It also has static helpers that convert metre and m/s values into metric or
 * imperial display units. The choice between them depends on the static mMetric flag, which is
 * correct only after an instance has read the file. The constructor sets defaults and then calls
 * Read. Read overlays each stored node that is present and leaves the defaults for any that are
 * absent.
 */
using System;
using System.Xml;

namespace Ixtezo.Sycle
{
    class UserConfiguration
    {
        private static UserConfiguration mUserConfiguration = null;
        /// <summary>
        /// Set by Read. It stays true only when the file loaded, the section existed and every
        /// present value parsed.
        /// </summary>
        private bool mValidAtCreation;

        // User settings
        internal static bool mMetric;

        internal float mUserHeight;
        internal float mUserWeight;
        internal float mBikeWeight;

        internal ushort mFtp;
        /// <summary>
        /// Heart rates are bytes, so byte.Parse throws OverflowException for stored values above
        /// 255, and the general catch handles it.
        /// </summary>
        internal byte mMaxHeartRate;
        internal byte mLTHR;

        internal float mWheelCircumference;

        internal float mMinimumGrade;
        internal float mMaximumGrade;

        internal static UserConfiguration GetConfiguration()
        {
            if (mUserConfiguration == null) {
                mUserConfiguration = new UserConfiguration();
            }

            return mUserConfiguration;
        }

        /// <summary>
        /// Creates the instance if needed. If GetConfiguration already created it, this returns the
        /// flag recorded at that earlier read.
        /// </summary>
        internal static Boolean IsValid()
        {
            if (mUserConfiguration == null) {
                mUserConfiguration = new UserConfiguration(true);
            }

            return mUserConfiguration.mValidAtCreation;
        }

        /// <summary>
        /// Neither value is read from or written to the file, so both keep these initial values
        /// unless assigned elsewhere.
        /// </summary>
        internal UInt16 mMaxCadence = 200;
        internal UInt16 mMaxSpeed = 40;

        UserConfiguration(bool checkValidity = false)
        {
            // User
            // Default to Standard
            mMetric = false;
            mUserHeight = 183f;
            mUserWeight = 68f;
            mBikeWeight = 9f;

            mFtp = 150;
            mMaxHeartRate = 150;
            // Adding 0.5 before the truncating cast rounds to the nearest beat: 150 × 0.85 =
            // 127.5, plus 0.5 gives 128.
            mLTHR = (byte)(mMaxHeartRate * 0.85 + 0.5);

            mWheelCircumference = 2096f;

            mMinimumGrade = -20f;
            mMaximumGrade = 20f;

            Read();
        }

        // Read configuration from XML file
        private void Read()
        {
            // Starts true, and each catch clears it.
            mValidAtCreation = true;
            var xmlDoc = new XmlDocument();
            try {
                xmlDoc.Load(Configuration.FileName);

                // Get UserConfiguration node
                XmlNode user = xmlDoc.FirstChild.SelectSingleNode("UserConfiguration");
                if (user == null) {
                    throw new XmlException("No node found.");
                }

                XmlNode node = user.SelectSingleNode("Metric");
                if (node != null) {
                    mMetric = Boolean.Parse(node.InnerText);
                }

                node = user.SelectSingleNode("UserHeight");
                if (node != null) {
                    // float.Parse uses the current culture. Save formats with the same culture, so
                    // the file round-trips on one machine.
                    mUserHeight = float.Parse(node.InnerText);
                }
                node = user.SelectSingleNode("UserWeight");
                if (node != null) {
                    mUserWeight = float.Parse(node.InnerText);
                }
                node = user.SelectSingleNode("BikeWeight");
                if (node != null) {
                    mBikeWeight = float.Parse(node.InnerText);
                }
                node = user.SelectSingleNode("Ftp");
                if (node != null) {
                    // UInt16.Parse rejects values outside 0 to 65535.
                    mFtp = UInt16.Parse(node.InnerText);
                }
                node = user.SelectSingleNode("MaxHeartRate");
                if (node != null) {
                    mMaxHeartRate = byte.Parse(node.InnerText);
                }
                // A stored 0 becomes the default of 150. This must happen before the LTHR fallback
                // below, which is derived from the final maximum.
                if (mMaxHeartRate == 0) {
                    mMaxHeartRate = 150;
                }
                node = user.SelectSingleNode("LTHR");
                if (node != null) {
                    mLTHR = byte.Parse(node.InnerText);
                }
                else {
                    // With no LTHR node, it becomes 85% of the maximum, rounded. For example, 190
                    // × 0.85 = 161.5, and adding 0.5 gives 162.
                    mLTHR = (byte)(mMaxHeartRate * 0.85 + 0.5);
                }
                // A stored 0 is also replaced by the derived value.
                if (mLTHR == 0) {
                    mLTHR = (byte)(mMaxHeartRate * 0.85 + 0.5);
                }
                node = user.SelectSingleNode("WheelCircumference");
                if (node != null) {
                    mWheelCircumference = float.Parse(node.InnerText);
                }
                node = user.SelectSingleNode("MinimumGrade");
                if (node != null) {
                    mMinimumGrade = float.Parse(node.InnerText);
                }
                node = user.SelectSingleNode("MaximumGrade");
                if (node != null) {
                    mMaximumGrade = float.Parse(node.InnerText);
                }
            }
            catch (XmlException) {
                // A malformed file or a missing section still counts as invalid, even though the
                // section is then created and the defaults are saved.
                mValidAtCreation = false;
                XmlNode node = xmlDoc.CreateElement("UserConfiguration");
                (xmlDoc.FirstChild ?? xmlDoc.AppendChild(xmlDoc.CreateElement("Sycle.Configuration"))).AppendChild(node);
                xmlDoc.Save(Configuration.FileName);
                Save();
            }
            catch (Exception) {
                // This covers a missing file or an unparsable value. Fields read before the
                // failure keep their new values, the rest keep their defaults, and nothing is
                // written.
                mValidAtCreation = false;
            }
        }

        // Save configuration to XML file
        internal void Save()
        {
            var xmlDoc = new XmlDocument();
            xmlDoc.Load(Configuration.FileName);

            XmlNode user = xmlDoc.FirstChild.SelectSingleNode("UserConfiguration");
            // All children are cleared and rewritten in a fixed order. This needs the section to
            // exist, which Read ensures.
            user.RemoveAll();

            XmlNode element = xmlDoc.CreateElement("Metric");
            user.AppendChild(element);
            element.InnerText = mMetric.ToString();

            element = xmlDoc.CreateElement("UserHeight");
            user.AppendChild(element);
            // Floats are written with two decimals, so any finer precision is lost on the next
            // read.
            element.InnerText = mUserHeight.ToString("0.00");

            element = xmlDoc.CreateElement("UserWeight");
            user.AppendChild(element);
            element.InnerText = mUserWeight.ToString("0.00");
            element = xmlDoc.CreateElement("BikeWeight");
            user.AppendChild(element);
            element.InnerText = mBikeWeight.ToString("0.00");
            element = xmlDoc.CreateElement("Ftp");
            user.AppendChild(element);
            element.InnerText = mFtp.ToString();
            element = xmlDoc.CreateElement("MaxHeartRate");
            user.AppendChild(element);
            element.InnerText = mMaxHeartRate.ToString();
            element = xmlDoc.CreateElement("LTHR");
            user.AppendChild(element);
            element.InnerText = mLTHR.ToString();
            element = xmlDoc.CreateElement("WheelCircumference");
            user.AppendChild(element);
            element.InnerText = mWheelCircumference.ToString("0.00");
            element = xmlDoc.CreateElement("MinimumGrade");
            user.AppendChild(element);
            element.InnerText = mMinimumGrade.ToString("0.00");
            element = xmlDoc.CreateElement("MaximumGrade");
            user.AppendChild(element);
            element.InnerText = mMaximumGrade.ToString("0.00");

            xmlDoc.Save(Configuration.FileName);
        }

        internal static double FromMpsToKph(double speed)
        {
            // Converts m/s to km/h by multiplying by 3600 and then by 0.001. For example, 10 m/s
            // gives 36.
            return speed * 60 * 60 * 0.001f;
        }

        internal static double FromMpsToMph(double speed)
        {
            // Converts km/h to mph with the mile factor, so 10 m/s gives about 22.37 mph.
            return speed * 60 * 60 * 0.001f * 0.6213712096214294f;
        }

        internal static double FromMetersToKilometers(double distance)
        {
            return distance * 0.001f;
        }

        /// <summary>
        /// Converts the opposite way from the other helpers: the input is already in display units
        /// (km or miles), and the result is in km. For example, 10 miles gives about 16.09 km.
        /// </summary>
        internal static double FromSelectedUnitsToKilometers(double distance)
        {
            if (mMetric) {
                return distance;
            }
            else {
                return distance * 1.609339952468872f;
            }
        }

        internal static double FromMetersToMiles(double distance)
        {
            return distance * 0.001f * 0.6213712096214294f;
        }

        internal static double FromMetersToFeet(double distance)
        {
            // For example, 100 m gives about 328.08 ft.
            return distance * 3.2808399200439453f;
        }

        /// <summary>
        /// Takes m/s and returns km/h or mph. Use SpeedUnits for the matching label.
        /// </summary>
        internal static double Speed(double speed)
        {
            if (mMetric) {
                return FromMpsToKph(speed);
            }
            return FromMpsToMph(speed);
        }

        internal static double Distance(double distance)
        {
            if (mMetric) {
                return FromMetersToKilometers(distance);
            }
            return FromMetersToMiles(distance);
        }

        /// <summary>
        /// Returns metres unchanged or converts them to feet. Unlike Distance, the result is not
        /// scaled to km or miles.
        /// </summary>
        internal static double DistanceSmallUnits(double distance)
        {
            if (mMetric) {
                return distance;
            }
            else {
                return FromMetersToFeet(distance);
            }
        }

        internal static double Elevation(double elevation)
        {
            if (mMetric) {
                return elevation;
            }

            return FromMetersToFeet(elevation);
        }

        /// <summary>
        /// The label that matches Distance's result.
        /// </summary>
        internal static String DistanceUnits
        {
            get
            {
                if (mMetric) {
                    return "km";
                }

                return "mi";
            }
        }

        internal static String DistanceUnitsLong
        {
            get
            {
                if (mMetric) {
                    return "kilometers";
                }

                return "miles";
            }
        }

        internal static String SpeedUnits
        {
            get
            {
                if (mMetric) {
                    return "KPH";
                }

                return "MPH";
            }
        }

        internal static String AltitudeUnits
        {
            get
            {
                if (mMetric) {
                    return "m";
                }

                return "ft";
            }
        }

        internal static double Temperature(double temperature)
        {
            if (mMetric) {
                return temperature;
            }

            // Converts Celsius to Fahrenheit. For example, 20 °C gives 20 × 9 / 5 + 32 = 68 °F.
            return (temperature * 9.0 / 5.0) + 32;
        }

        internal static String TemperatureUnits
        {
            get
            {
                if (mMetric) {
                    return "C";
                }

                return "F";
            }
        }
    }
}
