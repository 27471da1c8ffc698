/*
 * Shows a vertical palette of square segment buttons and lets the user drag one onto another
 * control to add that kind of segment. The training type fixed at construction decides which
 * buttons are laid out, painted and hit-tested, and the three switches over it must name the same
 * buttons to stay in step. Resizing recreates the shared background brush and recomputes each
 * shown button's square. Painting fills that brush and draws the buttons over it, and a mouse
 * press finds the button under the cursor and starts a copy drag on the destination control,
 * carrying the button's style as text.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Windows.Forms;

namespace Ixtezo.Sycle {
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
    public class SegmentSource: UserControl {

        /// <summary>
        /// Set once in the constructor; it picks the button subset used by OnSizeChanged, OnPaint
        /// and OnMouseDown.
        /// </summary>
        private TrainingType mType;
        /// <summary>
        /// The drag is started on this control rather than on the palette, so the drag operation
        /// belongs to it.
        /// </summary>
        private UserControl mDragDestination;

        /// <summary>
        /// All ten buttons are created whatever the training type, so Dispose can release each one
        /// without checking the mode.
        /// </summary>
        private SegmentButton mRampUpBtn;
        private SegmentButton mRampDownBtn;
        private SegmentButton mPlateauBtn;
        private SegmentButton mLegPrimerBtn;
        private SegmentButton mPairBtn;
        private SegmentButton mAscendBtn;
        private SegmentButton mGradualGradeUp;
        private SegmentButton mLevelBtn;
        private SegmentButton mGradualGradeDn;
        private SegmentButton mDescendBtn;

        #region Constructors

        internal SegmentSource(TrainingType type, UserControl dragDestination) {
            mType = type;
            mDragDestination = dragDestination;

            mRampUpBtn = new SegmentButton(SegmentButton.SegmentType.RampUp);
            mPlateauBtn = new SegmentButton(SegmentButton.SegmentType.Plateau);
            mRampDownBtn = new SegmentButton(SegmentButton.SegmentType.RampDown);
            mLegPrimerBtn = new SegmentButton(SegmentButton.SegmentType.LegPrimer);
            mPairBtn = new SegmentButton(SegmentButton.SegmentType.Pair);
            mAscendBtn = new SegmentButton(SegmentButton.SegmentType.Ascend);
            mGradualGradeUp = new SegmentButton(SegmentButton.SegmentType.GradualGradeUp);
            mLevelBtn = new SegmentButton(SegmentButton.SegmentType.Level);
            mGradualGradeDn = new SegmentButton(SegmentButton.SegmentType.GradualGradeDn);
            mDescendBtn = new SegmentButton(SegmentButton.SegmentType.Decend);

            // The buttons must exist before this call: setting Size inside it raises
            // OnSizeChanged, which calls SetDimensions on them and also replaces
            // Ui.mBackgroundBrush.
            this.InitializeComponent();
        }

        #endregion

        #region Event Handling

        protected override void OnSizeChanged(EventArgs e) {
            base.OnSizeChanged(e);
            // The brush lives in Ui and is shared, so the old one is disposed before a new
            // gradient spanning this control's height replaces it; it must already be non-null the
            // first time the size changes.
            Ui.mBackgroundBrush.Dispose();
            Ui.mBackgroundBrush = new System.Drawing.Drawing2D.LinearGradientBrush(new Point(0, 0),
                                                                                   new Point(0, this.Height),
                                                                                   Ui.mBackGroundTopColor,
                                                                                   Ui.mBackGroundBottomColor);
            // Buttons form one column of squares with a 10-pixel margin on each side and 10-pixel
            // gaps: side = Width - 20, and each next top is the previous top + side + 10. With the
            // designer width of 85 the side is 65, so tops fall at 10, 85, 160, 235 and 310.
            Int32 x = 10;
            Int32 y = x;
            Int32 wh = this.Width - 20;

            // Every button that OnPaint draws and OnMouseDown hit-tests for a given type is placed
            // here, in the same top-to-bottom order.
            switch (mType) {
                case TrainingType.PowerInterval:
                    mRampUpBtn.SetDimensions(new Rectangle(x, y, wh, wh));
                    y += wh + x;
                    mLegPrimerBtn.SetDimensions(new Rectangle(x, y, wh, wh));
                    y += wh + x;
                    mPlateauBtn.SetDimensions(new Rectangle(x, y, wh, wh));
                    y += wh + x;
                    mPairBtn.SetDimensions(new Rectangle(x, y, wh, wh));
                    y += wh + x;
                    mRampDownBtn.SetDimensions(new Rectangle(x, y, wh, wh));
                    break;
                case TrainingType.HeartRateInterval:
                    mRampUpBtn.SetDimensions(new Rectangle(x, y, wh, wh));
                    y += wh + x;
                    mPlateauBtn.SetDimensions(new Rectangle(x, y, wh, wh));
                    y += wh + x;
                    mRampDownBtn.SetDimensions(new Rectangle(x, y, wh, wh));
                    break;
                case TrainingType.SimulatedGrade:
                    mAscendBtn.SetDimensions(new Rectangle(x, y, wh, wh));
                    y += wh + x;
                    mGradualGradeUp.SetDimensions(new Rectangle(x, y, wh, wh));
                    y += wh + x;
                    mPlateauBtn.SetDimensions(new Rectangle(x, y, wh, wh));
                    mLevelBtn.SetDimensions(new Rectangle(x, y, wh, wh));
                    y += wh + x;
                    mGradualGradeDn.SetDimensions(new Rectangle(x, y, wh, wh));
                    y += wh + x;
                    mDescendBtn.SetDimensions(new Rectangle(x, y, wh, wh));
                    break;
            }
        }

        /// <summary>
        /// Event handler for when the user presses the mouse down on one of the segments.
        /// This moves us into a drag and drop.
        /// </summary>
        /// <param name="sender">Not used.</param>
        /// <param name="e">Stores the state of the mouse at the time of the event.</param>
        private void OnMouseDown(Object sender, MouseEventArgs e) {
            // An empty string means no button was hit. Each matching check below overwrites it, so
            // if more than one button reported a hit, the last one checked would win.
            String intervalType = "";
            Point pointToClient = this.PointToClient(new Point(e.X, e.Y));
            // The point to client call may not be returning the position we are truly clicking on, I was getting
            // location problems when the UI was rendered on the Mac OS with Mono.
            pointToClient = new Point(e.X, e.Y);
            // The text handed to the drag is the hit button's mStyle formatted with "{0}", which
            // is its ToString form.
            switch (mType) {
                case TrainingType.PowerInterval:
                    if (mRampUpBtn.HitTest(pointToClient)) {
                        intervalType = String.Format("{0}", mRampUpBtn.mStyle);
                    }
                    if (mRampDownBtn.HitTest(pointToClient)) {
                        intervalType = String.Format("{0}", mRampDownBtn.mStyle);
                    }
                    if (mPlateauBtn.HitTest(pointToClient)) {
                        intervalType = String.Format("{0}", mPlateauBtn.mStyle);
                    }
                    if (mPairBtn.HitTest(pointToClient)) {
                        intervalType = String.Format("{0}", mPairBtn.mStyle);
                    }
                    if (mLegPrimerBtn.HitTest(pointToClient)) {
                        intervalType = String.Format("{0}", mLegPrimerBtn.mStyle);
                    }
                    break;
                case TrainingType.SimulatedGrade:
                    if (mAscendBtn.HitTest(pointToClient)) {
                        intervalType = String.Format("{0}", mAscendBtn.mStyle);
                    }
                    if (mGradualGradeUp.HitTest(pointToClient)) {
                        intervalType = String.Format("{0}", mGradualGradeUp.mStyle);
                    }
                    if (mLevelBtn.HitTest(pointToClient)) {
                        intervalType = String.Format("{0}", mLevelBtn.mStyle);
                    }
                    if (mGradualGradeDn.HitTest(pointToClient)) {
                        intervalType = String.Format("{0}", mGradualGradeDn.mStyle);
                    }
                    if (mDescendBtn.HitTest(pointToClient)) {
                        intervalType = String.Format("{0}", mDescendBtn.mStyle);
                    }
                    break;
                case TrainingType.HeartRateInterval:
                    if (mRampUpBtn.HitTest(pointToClient)) {
                        intervalType = String.Format("{0}", mRampUpBtn.mStyle);
                    }
                    if (mRampDownBtn.HitTest(pointToClient)) {
                        intervalType = String.Format("{0}", mRampDownBtn.mStyle);
                    }
                    if (mPlateauBtn.HitTest(pointToClient)) {
                        intervalType = String.Format("{0}", mPlateauBtn.mStyle);
                    }
                    break;
            }
            if (intervalType.Length > 0) {
                // The drag offers only Copy and is run on the destination control; DoDragDrop does
                // not return until the drag ends.
                mDragDestination.DoDragDrop(intervalType, DragDropEffects.Copy);
            }
        }

        /// <summary>
        /// Fills the whole client area with the shared gradient first, then draws the buttons for
        /// the current type on top of it.
        /// </summary>
        private void OnPaint(Object sender, PaintEventArgs e) {
            // Paint background.
            e.Graphics.FillRectangle(Ui.mBackgroundBrush, new Rectangle(0, 0, this.Width, this.Height));

            switch (mType) {
                case TrainingType.PowerInterval:
                    mRampUpBtn.Draw(e.Graphics);
                    mLegPrimerBtn.Draw(e.Graphics);
                    mPlateauBtn.Draw(e.Graphics);
                    mPairBtn.Draw(e.Graphics);
                    mRampDownBtn.Draw(e.Graphics);
                    break;
                case TrainingType.HeartRateInterval:
                    mRampUpBtn.Draw(e.Graphics);
                    mPlateauBtn.Draw(e.Graphics);
                    mRampDownBtn.Draw(e.Graphics);
                    break;
                case TrainingType.SimulatedGrade:
                    mAscendBtn.Draw(e.Graphics);
                    mGradualGradeUp.Draw(e.Graphics);
                    mLevelBtn.Draw(e.Graphics);
                    mGradualGradeDn.Draw(e.Graphics);
                    mDescendBtn.Draw(e.Graphics);
                    break;
            }
        }

        #endregion

        /// <summary>
        /// The buttons are released for both values of disposing, after the designer container and
        /// before the base class.
        /// </summary>
        protected override void Dispose(Boolean disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }

            mRampUpBtn.Dispose();
            mRampDownBtn.Dispose();
            mPlateauBtn.Dispose();
            mLegPrimerBtn.Dispose();
            mPairBtn.Dispose();
            mAscendBtn.Dispose();
            mLevelBtn.Dispose();
            mDescendBtn.Dispose();
            mGradualGradeUp.Dispose();
            mGradualGradeDn.Dispose();

            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Wires OnPaint and OnMouseDown; the Size set here is what first triggers the button
        /// layout in OnSizeChanged.
        /// </summary>
        private void InitializeComponent() {
            this.SuspendLayout();
            // 
            // IntervalsSource
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "IntervalsSource";
            this.Size = new System.Drawing.Size(85, 334);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.OnPaint);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.OnMouseDown);
            this.ResumeLayout(false);
        }
        private IContainer components = null;

        #endregion


    }

}
