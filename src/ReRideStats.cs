/*
 * User control that shows live ride readings in a colored upper column of labels with icons and
 * ride summary statistics in white labels anchored to the bottom. The constructor lays out the
 * controls, restyles each upper label and its icon, then fills every label with default values so
 * none starts blank. UpdateStaticStats writes the summary labels, and Update writes the live
 * readings, moving itself onto the UI thread when needed. The grade text comes from the segments
 * stored by SetCurrentGradeSegment, so storing them takes effect on the next Update.
 */
using Newtonsoft.Json;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Ixtezo.Sycle {
   public partial class ReRideStats : UserControl {
      /// <summary>
      /// Segment whose grade Update shows first; while null the grade label shows a fixed zero
      /// text.
      /// </summary>
      private GradeSegment mCurrentGradeSegment = null;
      /// <summary>
      /// Segment after the current one; when set, its grade is added in parentheses after the
      /// current grade.
      /// </summary>
      private GradeSegment mNextGradeSegment = null;

      public ReRideStats() {
         // Fills the parent container, so the anchored labels stretch with it.
         this.Dock = DockStyle.Fill;

         // Layout the child controls.
         InitializeComponent();

         // Setup the static UI.
         ConfigureLabel(mSpeedLbl, Ui.mSpeedColor, mSpeedPb, Properties.Resources.Speedometer);
         ConfigureLabel(mCadenceLbl, Ui.mCadenceColor, mCadencePb, Properties.Resources.Tachometer);
         ConfigureLabel(mHeartRateLbl, Ui.mHeartRateColor, mHeartPb, Properties.Resources.Heart);
         ConfigureLabel(mPowerLbl, Ui.mPowerColor, mPowerPb, Properties.Resources.Lightning);
         ConfigureLabel(mGradeLbl, Ui.mGradeColor, mGradePb, Properties.Resources.Grade);
         // Elevation uses the Grade image as its icon, the same as the grade row.
         ConfigureLabel(mElevationLbl, Ui.mElevationColor, mElevationPb, Properties.Resources.Grade);
         ConfigureLabel(mElapsedTimeLbl, Ui.mElapsedTimeColor, mElapsedTimePb, Properties.Resources.Clock);

         // Initialize labels so they are not null.
         UpdateStaticStats(new Route.RideStatistics());
         Update(new SycleData());
      }

      private void ConfigureLabel(Label label, Color textColor, PictureBox pictureBox, Bitmap bitmap) {
         label.Font = Ui.mStatusDisplayFont;
         label.ForeColor = textColor;
         label.BackColor = System.Drawing.Color.Transparent;

         // Set the picture box.
         bitmap.MakeTransparent(bitmap.GetPixel(0, 0));
         // The colour of the bitmap's top-left pixel was made transparent just above, so the
         // icon's background blends with the control.
         pictureBox.Image = bitmap;
      }

      /// <summary>
      /// Only stores the references; the grade label changes on the next Update call.
      /// </summary>
      internal void SetCurrentGradeSegment (GradeSegment segment, GradeSegment nextSegment) {
         mCurrentGradeSegment = segment;
         mNextGradeSegment = nextSegment;
      }

      internal void UpdateStaticStats(Route.RideStatistics statistics) {
         mDistanceLbl.Text = string.Format("Distance: {0:0.000} {1}", UserConfiguration.Distance(statistics.mDistance), UserConfiguration.DistanceUnits);
         mTotalClimbLbl.Text = string.Format("Elevation Climbed: {0:0.000} {1}", UserConfiguration.Elevation(statistics.mTotalClimb), UserConfiguration.AltitudeUnits);
         mRideTimeLbl.Text = string.Format("Ride Time: {0}", statistics.mRideTime);
         mCadence2Lbl.Text = string.Format("Avg/Max Cadence: {0:0}/{1:0}", statistics.mCadenceAvg, statistics.mCadenceMax);
         mHeartRate2Lbl.Text = string.Format("Avg/Max Heart Rate: {0:0}/{1:0}", statistics.mHeartRateAvg, statistics.mHeartRateMax);
         mPower2Lbl.Text = string.Format("Avg/Max Power: {0:0}/{1:0}", statistics.mPowerAvg, statistics.mPowerMax);
         // Grades show one decimal, so a min of -2.34 and a max of 7.06 read "Grade Range: [-2.3,
         // 7.1] %".
         mGrade2Lbl.Text = string.Format("Grade Range: [{0:0.0}, {1:0.0}] %", statistics.mGradeMin, statistics.mGradeMax);
      }

      delegate void UpdateDelegate(SycleData sd);
      /// <summary>
      /// Called from a non-UI thread, Invoke re-enters this method on the UI thread and blocks the
      /// caller until the labels are written.
      /// </summary>
      internal void Update(SycleData SD) {
         if (this.InvokeRequired) {
            UpdateDelegate method = new UpdateDelegate(Update);
            this.Invoke(method, SD);
         }
         else {
            mSpeedLbl.Text = string.Format("{0:0.00}", UserConfiguration.Speed(SD.mSpeed));
            mCadenceLbl.Text = string.Format("{0:0.00}", SD.mCadence);
            mHeartRateLbl.Text = string.Format("{0:0.00}", SD.mHeartRate);
            mPowerLbl.Text = string.Format("{0:0.00}", SD.mPowerWatts);

            // With grades 3.27 and 5 the label reads "3.3(5.0)%"; with no next segment it reads
            // "3.3%".
            if (mCurrentGradeSegment != null) {
               string value = string.Format("{0:0.0}", mCurrentGradeSegment.Grade);
               if (mNextGradeSegment != null) {
                  value += string.Format("({0:0.0})%", mNextGradeSegment.Grade);
               }
               else {
                  value += "%";
               }
               mGradeLbl.Text = value;
            }
            else {
               mGradeLbl.Text = "0.00 (0.00)%";
            }

            mElevationLbl.Text = string.Format("{0:0.0}", UserConfiguration.Elevation(SD.mElevationGain));
            // The elapsed time is cut to a whole int before Utils.FormatTime formats it.
            mElapsedTimeLbl.Text = Utils.FormatTime((int)(SD.mElapsedTime));
         }
      }
   }
}
