/*
 * Writes a copy of a fit file with its records in reverse order, so the last recorded point
 * becomes the first. The two browse buttons fill the input and output boxes and share the last
 * folder used through Utils. OnOk reads the raw points and walks them from last to first, giving
 * each new times and distances. It then saves the result and closes the dialog.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;

using Ixtezo.Components.SycleLib;

namespace Ixtezo.Sycle
{
  public class ReverseRoute : Form
  {
    public ReverseRoute()
    {
      this.InitializeComponent();
    }

    private void OnFirstFile(object sender, EventArgs e)
    {
      OpenFileDialog OpenFile = new OpenFileDialog();
      // Both dialogs open in the folder stored by the previous pick, and each pick stores its own
      // folder back.
      OpenFile.InitialDirectory = Utils.GetLastFitFileLocation();
      OpenFile.Filter = "Fit files|*.fit";
      if (OpenFile.ShowDialog() == DialogResult.OK)
      {
        this.mFirstFile.Text = OpenFile.FileName;
        Utils.SetLastFitFileLocation(Path.GetDirectoryName(OpenFile.FileName));
        // A name is proposed only while the output box is empty, so a.fit becomes a.Reverse.fit in
        // the same folder. If the overwrite is declined the box stays empty.
        if (this.mOutputFile.Text.Length == 0)
        {
          string fileName = Path.GetDirectoryName(OpenFile.FileName);
          fileName += "\\" + Path.GetFileName(Path.ChangeExtension(OpenFile.FileName, ".Reverse.fit"));
          if (File.Exists(fileName))
          {
            if (MessageBox.Show(fileName + " already exists. Overwrite?", "Sycle", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation) == DialogResult.Yes)
            {
              this.mOutputFile.Text = fileName;
            }
          }
          else
          {
            this.mOutputFile.Text = fileName;
          }
          Utils.SetLastFitFileLocation(Path.GetDirectoryName(fileName));
        }
      }
    }

    private void OnOutputFile(object sender, EventArgs e)
    {
      SaveFileDialog SaveFile = new SaveFileDialog();
      SaveFile.InitialDirectory = Utils.GetLastFitFileLocation();
      SaveFile.Filter = "Fit files|*.fit";
      if (SaveFile.ShowDialog() == DialogResult.OK)
      {
        this.mOutputFile.Text = SaveFile.FileName;
        Utils.SetLastFitFileLocation(Path.GetDirectoryName(SaveFile.FileName));
      }
    }

    private void OnOk(object sender, EventArgs e)
    {
      // Nothing is done until both files are named and the input holds a record.
      if (this.mFirstFile.Text.Length == 0 || this.mOutputFile.Text.Length == 0)
      {
        return;
      }
      ProgressDataPoints dataPoints = FitFileDataReader.ProcessFileRaw(this.mFirstFile.Text);
      if (dataPoints.Count == 0)
      {
        return;
      }
      FitFileData outFile = new FitFileData();
      // Records are stamped from the current clock rather than their recorded times.
      DateTime startTime = DateTime.Now;

      DateTime time = startTime;
      float distance = dataPoints[dataPoints.Count - 1].Distance;
      for (int i = dataPoints.Count - 1; i > -1; i--)
      {
        // Distance is measured back from the old end, so points at 0, 400 and 1000 m become
        // records at 0, 600 and 1000 m.
        distance = dataPoints[dataPoints.Count - 1].Distance - dataPoints[i].Distance;
        ProgressDataPoint pdp = new ProgressDataPoint(time, dataPoints[i].Latitude, dataPoints[i].Longitude,
          dataPoints[i].Altitude, dataPoints[i].Speed, dataPoints[i].Cadence, dataPoints[i].HeartRate,
          dataPoints[i].Power, distance);
        // time moves on only after the record is built, so n records run from startTime to
        // startTime plus n-1 seconds. The value then passed to SaveActivity as the end is
        // startTime plus n seconds.
        time = time.AddSeconds(1);
        outFile.AddRecord(pdp.Time, new PositionHelper.Position(pdp.Latitude, pdp.Longitude), 
          pdp.Distance, pdp.Speed, pdp.Cadence, pdp.HeartRate, pdp.Power, pdp.Altitude);
      }

      outFile.SaveActivity(this.mOutputFile.Text, startTime, time);

      // The bar fills only after the save has finished, in 100 steps of 1 ms each on the UI
      // thread.
      this.mProgressBar.Value = 0;
      this.mProgressBar.Maximum = 100;
      for (int i = 0; i < this.mProgressBar.Maximum; i++)
      {
        this.mProgressBar.Increment(1);
        Thread.Sleep(1);
      }
      this.Close();
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// Three handlers are wired here: button1 to OnFirstFile, button3 to OnOutputFile and mOK to
    /// OnOk. mOK is the AcceptButton, so Enter runs OnOk. mCancel carries DialogResult.Cancel and
    /// is the CancelButton.
    /// </summary>
    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ReverseRoute));
      this.button1 = new System.Windows.Forms.Button();
      this.mFirstFile = new System.Windows.Forms.TextBox();
      this.label1 = new System.Windows.Forms.Label();
      this.button3 = new System.Windows.Forms.Button();
      this.mOutputFile = new System.Windows.Forms.TextBox();
      this.label3 = new System.Windows.Forms.Label();
      this.mCancel = new System.Windows.Forms.Button();
      this.mOK = new System.Windows.Forms.Button();
      this.mProgressBar = new System.Windows.Forms.ProgressBar();
      this.SuspendLayout();
      // 
      // button1
      // 
      this.button1.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
      this.button1.Location = new System.Drawing.Point(522, 26);
      this.button1.Name = "button1";
      this.button1.Size = new System.Drawing.Size(26, 23);
      this.button1.TabIndex = 0;
      this.button1.Text = "...";
      this.button1.UseVisualStyleBackColor = true;
      this.button1.Click += new System.EventHandler(this.OnFirstFile);
      // 
      // mFirstFile
      // 
      this.mFirstFile.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right)));
      this.mFirstFile.Location = new System.Drawing.Point(12, 28);
      this.mFirstFile.Name = "mFirstFile";
      this.mFirstFile.Size = new System.Drawing.Size(504, 20);
      this.mFirstFile.TabIndex = 1;
      // 
      // label1
      // 
      this.label1.AutoSize = true;
      this.label1.Location = new System.Drawing.Point(9, 12);
      this.label1.Name = "label1";
      this.label1.Size = new System.Drawing.Size(71, 13);
      this.label1.TabIndex = 2;
      this.label1.Text = "First file name";
      // 
      // button3
      // 
      this.button3.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
      this.button3.Location = new System.Drawing.Point(522, 76);
      this.button3.Name = "button3";
      this.button3.Size = new System.Drawing.Size(26, 23);
      this.button3.TabIndex = 0;
      this.button3.Text = "...";
      this.button3.UseVisualStyleBackColor = true;
      this.button3.Click += new System.EventHandler(this.OnOutputFile);
      // 
      // mOutputFile
      // 
      this.mOutputFile.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right)));
      this.mOutputFile.Location = new System.Drawing.Point(12, 78);
      this.mOutputFile.Name = "mOutputFile";
      this.mOutputFile.Size = new System.Drawing.Size(504, 20);
      this.mOutputFile.TabIndex = 1;
      // 
      // label3
      // 
      this.label3.AutoSize = true;
      this.label3.Location = new System.Drawing.Point(9, 62);
      this.label3.Name = "label3";
      this.label3.Size = new System.Drawing.Size(84, 13);
      this.label3.TabIndex = 2;
      this.label3.Text = "Output file name";
      // 
      // mCancel
      // 
      this.mCancel.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
      this.mCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.mCancel.Location = new System.Drawing.Point(473, 111);
      this.mCancel.Name = "mCancel";
      this.mCancel.Size = new System.Drawing.Size(75, 23);
      this.mCancel.TabIndex = 3;
      this.mCancel.Text = "Cancel";
      this.mCancel.UseVisualStyleBackColor = true;
      // 
      // mOK
      // 
      this.mOK.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
      this.mOK.Location = new System.Drawing.Point(392, 111);
      this.mOK.Name = "mOK";
      this.mOK.Size = new System.Drawing.Size(75, 23);
      this.mOK.TabIndex = 3;
      this.mOK.Text = "OK";
      this.mOK.UseVisualStyleBackColor = true;
      this.mOK.Click += new System.EventHandler(this.OnOk);
      // 
      // mProgressBar
      // 
      this.mProgressBar.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right)));
      this.mProgressBar.Location = new System.Drawing.Point(12, 111);
      this.mProgressBar.Name = "mProgressBar";
      this.mProgressBar.Size = new System.Drawing.Size(374, 23);
      this.mProgressBar.TabIndex = 4;
      // 
      // ReverseRoute
      // 
      this.AcceptButton = this.mOK;
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.CancelButton = this.mCancel;
      this.ClientSize = new System.Drawing.Size(560, 145);
      this.Controls.Add(this.mProgressBar);
      this.Controls.Add(this.mOK);
      this.Controls.Add(this.mCancel);
      this.Controls.Add(this.label3);
      this.Controls.Add(this.label1);
      this.Controls.Add(this.mOutputFile);
      this.Controls.Add(this.button3);
      this.Controls.Add(this.mFirstFile);
      this.Controls.Add(this.button1);
      this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "ReverseRoute";
      this.ShowInTaskbar = false;
      this.Text = "Reverse Route";
      this.ResumeLayout(false);
      this.PerformLayout();
    }

    private IContainer components;
    private Button button1;
    internal TextBox mFirstFile;
    private Label label1;
    private Button button3;
    internal TextBox mOutputFile;
    private Label label3;
    private Button mCancel;
    internal Button mOK;
    private ProgressBar mProgressBar;
  }
}
