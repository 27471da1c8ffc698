/*
 * A lazily created singleton that holds the UI settings, which is currently one flag for showing
 * the RR interval. It stores them in the shared XML configuration file under a UIConfiguration
 * node below the document's first child. The constructor applies the default and then calls Read,
 * which overlays any stored value. If the XML is malformed or the node is absent, Read adds the
 * node, writes the file and calls Save to store the current values. Any other failure, such as a
 * missing file or an unparsable value, is ignored and the defaults stay in place.
 */
using System;
using System.Xml;

namespace Ixtezo.Sycle
{
    class UIConfiguration
    {
        private static UIConfiguration mUIConfiguration = null;
        internal bool mShowRRInterval;

        /// <summary>
        /// Every caller shares one instance, which reads the file only on the first call.
        /// </summary>
        internal static UIConfiguration GetConfiguration()
        {
            if (mUIConfiguration == null) {
                mUIConfiguration = new UIConfiguration();
            }

            return mUIConfiguration;
        }

        UIConfiguration()
        {
            mShowRRInterval = false;

            Read();
        }

        // Read configuration from XML file
        private void Read()
        {
            var xmlDoc = new XmlDocument();
            try {
                xmlDoc.Load(Configuration.FileName);

                // Get UIConfiguration node
                XmlNode ui = xmlDoc.FirstChild.SelectSingleNode("UIConfiguration");
                if (ui == null) {
                    // Raising XmlException here sends the missing-section case into the catch that
                    // creates the section.
                    throw new XmlException("No node found.");
                }

                XmlNode node = ui.SelectSingleNode("ShowRRInterval");
                if (node != null) {
                    // Boolean.Parse accepts "True" or "False" in any case. Other text throws
                    // FormatException, which the general catch swallows.
                    mShowRRInterval = Boolean.Parse(node.InnerText);
                }
            }
            catch (XmlException) {
                XmlNode node = xmlDoc.CreateElement("UIConfiguration");
                (xmlDoc.FirstChild ?? xmlDoc.AppendChild(xmlDoc.CreateElement("Sycle.Configuration"))).AppendChild(node);
                xmlDoc.Save(Configuration.FileName);
                // Save reloads the file from disk, so the new empty node must already be saved
                // before it can be found and filled.
                Save();
            }
            catch (Exception) {
            }
        }

        // Save configuration to XML file
        internal void Save()
        {
            var xmlDoc = new XmlDocument();
            xmlDoc.Load(Configuration.FileName);

            XmlNode ui = xmlDoc.FirstChild.SelectSingleNode("UIConfiguration");
            // Save assumes the file exists and has this node. RemoveAll clears old children so the
            // values are not duplicated.
            ui.RemoveAll();

            XmlNode element = xmlDoc.CreateElement("ShowRRInterval");
            ui.AppendChild(element);
            element.InnerText = mShowRRInterval.ToString();

            xmlDoc.Save(Configuration.FileName);
        }
    }
}
