using System;
using System.IO;
using System.Windows.Forms;

namespace Ixtezo.Sycle
{
    /// <summary>
    /// Converts a FIT file to a GPX file (gpx true) or a KML file (gpx false), the track named
    /// after the FIT file.
    /// </summary>
    public partial class ConvertFitToGpx : Form
    {
        private readonly bool mGpx;

        public ConvertFitToGpx(bool gpx)
        {
            InitializeComponent();
            mGpx = gpx;
            if (!gpx)
                Text = "Convert FIT to KML";
        }

        /// <summary>
        /// Suggests the GPX or KML file beside the chosen one while the output box is empty.
        /// </summary>
        private void OnFirstFile(object sender, EventArgs e)
        {
            OpenFileDialog openFile = new OpenFileDialog();
            openFile.InitialDirectory = Utils.GetLastFitFileLocation();
            openFile.Filter = "Fit files|*.fit";
            if (openFile.ShowDialog() == DialogResult.OK)
            {
                mFirstFile.Text = openFile.FileName;
                Utils.SetLastFitFileLocation(Path.GetDirectoryName(openFile.FileName));
                string fileName = Path.ChangeExtension(openFile.FileName, mGpx ? ".gpx" : ".kml");
                if (mOutputFile.Text.Length == 0 && (!File.Exists(fileName) ||
                    MessageBox.Show(fileName + " already exists. Overwrite?", "Sycle", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation) == DialogResult.Yes))
                {
                    mOutputFile.Text = fileName;
                }
            }
        }

        private void OnOutputFile(object sender, EventArgs e)
        {
            SaveFileDialog saveFile = new SaveFileDialog();
            saveFile.InitialDirectory = Utils.GetLastFitFileLocation();
            saveFile.Filter = mGpx ? "Gpx files|*.gpx" : "Kml files|*.kml";
            if (saveFile.ShowDialog() == DialogResult.OK)
            {
                mOutputFile.Text = saveFile.FileName;
                Utils.SetLastFitFileLocation(Path.GetDirectoryName(saveFile.FileName));
            }
        }

        private void OnOk(object sender, EventArgs e)
        {
            string name = Path.GetFileNameWithoutExtension(mFirstFile.Text);
            if (mGpx)
                FileConverter.FitToGpx(mFirstFile.Text, mOutputFile.Text, name);
            else
                FileConverter.FitToKml(mFirstFile.Text, mOutputFile.Text, name);
            mProgressBar.Value = mProgressBar.Maximum;
            Close();
        }
    }
}
