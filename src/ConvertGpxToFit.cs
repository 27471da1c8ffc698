/*
 * Lets the user pick a GPX or KML source file and a FIT destination, then hands both paths to
 * FileConverter. The flag fixed in the constructor chooses the open-dialog filter, the captions
 * and which converter runs. Both file dialogs read and write the same last-used folder through
 * Utils, so choosing either file moves the other dialog's starting folder. OK converts on the
 * spot, fills the progress bar and closes.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace Ixtezo.Sycle
{
    /// <summary>
    /// Converts a GPX file (gpx true) or a KML file (gpx false) to a FIT file.
    /// </summary>
    public partial class ConvertGpxToFit : Form
    {
        private readonly bool mGpx;

        public ConvertGpxToFit(bool gpx)
        {
            InitializeComponent();
            mGpx = gpx;
            // Only KML mode rewrites the captions; GPX mode keeps those set by
            // InitializeComponent.
            if (!gpx)
            {
                Text = "Convert KML to FIT";
                label1.Text = "KML file name";
            }
        }

        /// <summary>
        /// Suggests the FIT file beside the chosen one while the output box is empty.
        /// </summary>
        private void OnFirstFile(object sender, EventArgs e)
        {
            OpenFileDialog openFile = new OpenFileDialog();
            openFile.InitialDirectory = Utils.GetLastFitFileLocation();
            openFile.Filter = mGpx ? "Gpx files|*.gpx" : "Kml files|*.kml";
            if (openFile.ShowDialog() == DialogResult.OK)
            {
                mFirstFile.Text = openFile.FileName;
                Utils.SetLastFitFileLocation(Path.GetDirectoryName(openFile.FileName));
                string fileName = Path.ChangeExtension(openFile.FileName, ".fit");
                // The suggestion is skipped when an output name is already typed. The overwrite
                // prompt appears only when the suggestion would be used, and answering No leaves
                // the box empty; for example, C:\rides\a.gpx suggests C:\rides\a.fit.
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
            saveFile.Filter = "Fit files|*.fit";
            if (saveFile.ShowDialog() == DialogResult.OK)
            {
                mOutputFile.Text = saveFile.FileName;
                Utils.SetLastFitFileLocation(Path.GetDirectoryName(saveFile.FileName));
            }
        }

        private void OnOk(object sender, EventArgs e)
        {
            // The paths are passed exactly as typed. If the converter throws, the lines after it
            // do not run, so the bar is not filled and the form stays open.
            if (mGpx)
                FileConverter.GpxToFit(mFirstFile.Text, mOutputFile.Text);
            else
                FileConverter.KmlToFit(mFirstFile.Text, mOutputFile.Text);
            mProgressBar.Value = mProgressBar.Maximum;
            Close();
        }
    }
}
