using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;

using Ixtezo.Components.SycleLib;

namespace Ixtezo.Sycle
{
    /// <summary>
    /// Combines two FIT files into one activity: the records of both in time order, the later
    /// file's distances going on from the end of the earlier one.
    /// </summary>
    public partial class CombineFitFiles : Form
    {
        /// <summary>
        /// False keeps a failure from showing a message box (automatic tests).
        /// </summary>
        public bool mShowMessageOnError = true;

        public CombineFitFiles()
        {
            InitializeComponent();
        }

        private void OnFirstFile(object sender, EventArgs e)
        {
            string fileName = OpenFitFile(mFirstFile);
            if (fileName != null && mOutputFile.Text.Length == 0)
            {
                fileName = Path.ChangeExtension(fileName, ".Combined.fit");
                if (!File.Exists(fileName) ||
                    MessageBox.Show(fileName + " already exists. Overwrite?", "Sycle", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation) == DialogResult.Yes)
                {
                    mOutputFile.Text = fileName;
                }
            }
        }

        private void OnSecondFile(object sender, EventArgs e)
        {
            OpenFitFile(mSecondFile);
        }

        private string OpenFitFile(TextBox textBox)
        {
            OpenFileDialog openFile = new OpenFileDialog();
            openFile.InitialDirectory = Utils.GetLastFitFileLocation();
            openFile.Filter = "Fit files|*.fit";
            if (openFile.ShowDialog() != DialogResult.OK)
                return null;
            textBox.Text = openFile.FileName;
            Utils.SetLastFitFileLocation(Path.GetDirectoryName(openFile.FileName));
            return openFile.FileName;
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
            try
            {
                ProgressDataPoints first = FitFileDataReader.ProcessFileRaw(mFirstFile.Text);
                ProgressDataPoints second = FitFileDataReader.ProcessFileRaw(mSecondFile.Text);
                if (second[0].Time < first[0].Time)
                {
                    ProgressDataPoints earlier = second;
                    second = first;
                    first = earlier;
                }
                float offset = first[first.Count - 1].Distance;
                var records = first.Select(p => new { p, distance = p.Distance })
                    .Concat(second.Select(p => new { p, distance = p.Distance + offset }))
                    .OrderBy(r => r.p.Time).ToList();

                FitFileData fitFile = new FitFileData();
                foreach (var r in records)
                {
                    // The reader gives 0, 0 for a record without a position.
                    PositionHelper.Position position = r.p.Latitude == 0 && r.p.Longitude == 0 ? null : new PositionHelper.Position(r.p.Latitude, r.p.Longitude);
                    fitFile.AddRecord(r.p.Time, position, r.distance, r.p.Speed, r.p.Cadence, r.p.HeartRate, r.p.Power, r.p.Altitude);
                }
                fitFile.SaveActivity(mOutputFile.Text, records[0].p.Time, records[records.Count - 1].p.Time);
            }
            catch (Exception ex)
            {
                if (mShowMessageOnError)
                    MessageBox.Show(ex.Message, "Sycle", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            mProgressBar.Value = mProgressBar.Maximum;
            Close();
        }
    }
}
