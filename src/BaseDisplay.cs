/*
 * Supplies the shared state and behaviour of the training displays, with subclasses drawing
 * segments and data through UpdateSegments and UpdatePoints. It keeps the segment list, recorded
 * data, small sample buffers and the point lists that are plotted. Resizing or becoming visible
 * re-sizes the status box, the plot scaling, the segment heights and the shared background brush
 * before the segments are updated and repainted. In editing mode clicks select segments and a
 * context menu is shown. A drag of a segment type moves a cursor that snaps to the nearest segment
 * edge, recording the segments on each side for the drop. A countdown overlay is driven from
 * another thread through BeginInvoke.
 */
using Ixtezo.Sycle.Properties;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.Threading;
using System.Windows.Forms;

namespace Ixtezo.Sycle
{
    internal abstract class BaseDisplay : UserControl
    {
        public enum InsertionType { Before, After }
        protected int mSamples = 0;
        /// <summary>
        /// Each buffer holds SampleSize values, with mSamples as their shared count; ClearDisplay
        /// resets that count to zero.
        /// </summary>
        protected float[] mHeartRateSamples = new float[SampleSize];
        protected float[] mHeartRRIntervalSamples = new float[SampleSize];
        protected float[] mCadenceSamples = new float[SampleSize];
        protected float[] mPowerSamples = new float[SampleSize];
        protected const int SampleSize = 2;
        protected TrainingType mTrainingType;
        protected SegmentList mSegments;
        protected SycleData mCurrentCycleData;
        protected List<SycleData> mSycleData;
        protected ContextMenu mMenu;
        protected bool mEditing;
        protected List<PointF> mHeartRatePoints;
        protected List<PointF> mHeartRRIntervalPoints;
        /// <summary>
        /// Two points each.
        /// </summary>
        protected PointF[] mMaxHeartRatePoints;
        protected List<PointF> mCadencePoints;
        protected List<PointF> mSpeedPoints;
        protected List<PointF> mPowerPoints;
        protected PointF[] mFtpPowerPoints;
        /// <summary>
        /// Set by RecalculateStatusRectangle on load and on every resize.
        /// </summary>
        protected Rectangle mStatusRectangle;

        protected string mCountDownString = "";

        //Cursor temporary info
        protected bool mCountDownEnabled;
        protected bool mShowCursor;
        protected int mCursorLocation;
        /// <summary>
        /// The segments on each side of the edge the cursor last snapped to, set by DrawCursor;
        /// either is null at the ends of the list or when no segment is hit.
        /// </summary>
        protected Segment mLeftSegment;
        protected Segment mRightSegment;

        protected string mSegmentDescription = "";
        protected string mFileName = "";
        private System.ComponentModel.IContainer components = null;

        public abstract void UpdateSegments();
        protected abstract void UpdatePoints(SycleData sycleData);
        public BaseDisplay()
        {
            mSegments = new SegmentList();
            mSycleData = new List<SycleData>();
            mCurrentCycleData = new SycleData();
            InitializeComponent();
            DoubleBuffered = true;
            mEditing = true;
            mStatusRectangle = new Rectangle(0, 0, 0, 0);
            mHeartRatePoints = new List<PointF>();
            mHeartRRIntervalPoints = new List<PointF>();
            mMaxHeartRatePoints = new PointF[2];
            mCadencePoints = new List<PointF>();
            mSpeedPoints = new List<PointF>();
            mPowerPoints = new List<PointF>();
            mFtpPowerPoints = new PointF[2];
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            RecalculateStatusRectangle();
        }


        /// <summary>
        /// Reruns the resize handling when the control becomes visible, so the layout matches its
        /// current size.
        /// </summary>
        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            if (Visible)
            {
                OnSizeChanged(e);
            }
        }

        protected void RecalculateStatusRectangle()
        {
            // Sizes the status box so that the widest expected text plus the speedometer icon
            // fits. The box is 5.5 icons high and sits against the right edge. The text is measured
            // without the control's window, which would otherwise be made before the control has a
            // parent (Mono then leaves a display hidden at first outside its parent).
            Bitmap bitmap = Resources.Speedometer;
            SizeF dims;
            using (Bitmap image = new Bitmap(1, 1))
            using (Graphics dc = Graphics.FromImage(image))
            {
                dims = dc.MeasureString("0.0(0.0)%", Ui.mStatusDisplayFont);
            }
            // For example, text measured at 100 pixels wide and a 32 by 32 icon give a width of
            // 152 and a height of 176, with the box's left edge 152 pixels from the right edge.
            int width = (int)(dims.Width * 1.2f + bitmap.Width);
            mStatusRectangle = new Rectangle(this.Width - width, 0, width, (int)(bitmap.Height * 5.5f));
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            RecalculateStatusRectangle();
            SetPlotScaling();
            // A zero height is skipped, since the gradient's two points would then coincide.
            if (Height > 0)
            {
                foreach (Segment segment in mSegments)
                {
                    segment.Height = this.Height;
                }
                // The background brush is a shared Ui field, so the old one is disposed and a new
                // gradient is built to span exactly this control's height.
                Ui.mBackgroundBrush.Dispose();
                Ui.mBackgroundBrush = new LinearGradientBrush(new Point(0, 0), new Point(0, Height), Ui.mBackGroundTopColor, Ui.mBackGroundBottomColor);
                UpdateSegments();
                Refresh();
            }
        }

        /// <summary>
        /// Only allowed outside editing. The data list is cleared inside a lock on itself, so code
        /// that also locks it cannot see it half cleared.
        /// </summary>
        public virtual void ClearDisplay()
        {
            if (Editing)
            {
                throw new Exception("Display can only be cleared of data while not editing.");
            }
            mSamples = 0;
            lock (mSycleData)
            {
                mSycleData.Clear();
            }
            mHeartRatePoints.Clear();
            mHeartRRIntervalPoints.Clear();
            mCadencePoints.Clear();
            mSpeedPoints.Clear();
            mPowerPoints.Clear();
            Invalidate(new Rectangle(0, 0, this.Width, this.Height));

        }

        internal virtual void SetPlotScaling()
        {
        }

        /// <summary>
        /// Only allowed while editing; the segments are cleared so a new training of the given type
        /// starts empty.
        /// </summary>
        public void PrepareNew(TrainingType trainingType)
        {
            if (!Editing)
            {
                throw new Exception("Can only open a training file while editing.");
            }
            mTrainingType = trainingType;
            mSegments.Clear();
        }

        /// <summary>
        /// Walks the segments left to right, with width as the x offset of each, and hit-tests the
        /// cursor in that segment's local coordinates 10 pixels above its bottom. For widths 100
        /// and 50 with the cursor at 130, the second segment is hit at local x 30; its end is 20
        /// away and its start 30, so the cursor snaps to x 150, with that segment on the left and
        /// nothing on the right. When nothing is hit, the cursor is drawn at x 0 and both
        /// neighbours are null.
        /// </summary>
        protected void DrawCursor(Graphics dc)
        {
            float width = 0;
            float drawPos = 0;
            mLeftSegment = null;
            mRightSegment = null;
            if (mSegments.Count > 0)
            {
                for (int i = 0; i < mSegments.Count; i++)
                {
                    if (mSegments[i].HitTest(new PointF(mCursorLocation - width, mSegments[i].Height - 10)))
                    {
                        float distanceFromStart = Math.Abs(mCursorLocation - width);
                        float distanceFromEnd = Math.Abs(mCursorLocation - (width + mSegments[i].Width));
                        if (distanceFromStart < distanceFromEnd)
                        {
                            drawPos = width;
                            mLeftSegment = i == 0 ? null : mSegments[i - 1];
                            mRightSegment = mSegments[i];
                        }
                        else
                        {
                            drawPos = width + mSegments[i].Width;
                            mLeftSegment = mSegments[i];
                            mRightSegment = i + 1 == mSegments.Count ? null : mSegments[i + 1];
                        }
                    }
                    width += mSegments[i].Width;
                }
            }
            Bitmap bitmap = new Bitmap(60, this.Height, PixelFormat.Format32bppArgb);
            Graphics g = Graphics.FromImage(bitmap);
            // SourceCopy writes the brush and pen colours as they are, alpha included, onto the
            // transparent bitmap.
            g.CompositingMode = CompositingMode.SourceCopy;

            int height = Height;
            // A 10-pixel bar from x 25 to 35, with the four arcs forming brackets at its top and
            // bottom ends.
            Rectangle rect = new Rectangle(new Point(25, 33), new Size(10, height - 60));
            g.FillRectangle(Ui.mCursorBrush, rect);

            rect = new Rectangle(new Point(29, 5), new Size(50, 50));
            g.DrawArc(Ui.mCursorPen, rect, 175, 100);

            rect = new Rectangle(new Point(-20, 5), new Size(50, 50));
            g.DrawArc(Ui.mCursorPen, rect, 265, 100);

            rect = new Rectangle(new Point(-20, height - 50 - 6), new Size(50, 50));
            g.DrawArc(Ui.mCursorPen, rect, -5, 100);

            rect = new Rectangle(new Point(29, height - 50 - 6), new Size(50, 50));
            g.DrawArc(Ui.mCursorPen, rect, 85, 100);

            Image newImage = SetImageOpacity(bitmap, .5f);
            // Shifting by 30 puts the bar's centre on the snapped x.
            dc.DrawImage(newImage, drawPos - 25 - 5, 0, bitmap.Width, bitmap.Height);
            newImage.Dispose();

            g.Dispose();
            bitmap.Dispose();
        }

        /// <summary>
        /// Returns a new bitmap that the caller must dispose. Matrix33 scales alpha, so an opacity
        /// of 0.5 halves each pixel's alpha. On an exception the message is shown and null is
        /// returned.
        /// </summary>
        private static Image SetImageOpacity(Image image, float opacity)
        {
            try
            {
                //create a Bitmap the size of the image provided  
                Bitmap bmp = new Bitmap(image.Width, image.Height);

                //create a graphics object from the image  
                using (Graphics gfx = Graphics.FromImage(bmp))
                {

                    //create a color matrix object  
                    ColorMatrix matrix = new ColorMatrix();

                    //set the opacity  
                    matrix.Matrix33 = opacity;

                    //create image attributes  
                    ImageAttributes attributes = new ImageAttributes();

                    //set the color(opacity) of the image  
                    attributes.SetColorMatrix(matrix, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);

                    //now draw the image  
                    gfx.DrawImage(image, new Rectangle(0, 0, bmp.Width, bmp.Height), 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, attributes);
                }

                return bmp;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Covers the whole control with the countdown brush and centres the current number on it.
        /// </summary>
        protected void DrawCountDown(Graphics dc)
        {
            dc.TextRenderingHint = TextRenderingHint.AntiAlias;
            dc.FillRectangle(Ui.mCountDownBrush, new Rectangle(0, 0, this.Width, this.Height));
            SizeF dims = dc.MeasureString(mCountDownString, Ui.mCountDownFont);
            dc.DrawString(mCountDownString, Ui.mCountDownFont, Ui.mCountDownNumberBrush, new PointF((this.Width - dims.Width) / 2f, (this.Height - dims.Height) / 2f));
        }

        /// <summary>
        /// Elides folders one at a time, moving back from the file name, until the text fits or
        /// only the first part and the file name remain. For "a\b\c\d\f.fit": first
        /// "a\b\c\...\f.fit", then "a\b\...\f.fit", then "a\...\f.fit". A further step would leave
        /// just "a\f.fit", so the last elided text is kept and returned even if it is still too
        /// wide.
        /// </summary>
        protected static string PathShortener(string path, Graphics dc, Font font, int maxWidth)
        {
            SizeF size = dc.MeasureString(path, font);
            string newText = path;
            while (size.Width > maxWidth)
            {
                string oldText = newText;
                // Drops the marker from the previous pass so the next folder back can take its
                // place.
                newText = newText.Replace(@"\...", "");
                string[] pathEntries = newText.Split('\\');
                if (pathEntries.Length - 2 > 1)
                {
                    pathEntries[pathEntries.Length - 2] = "...";
                    newText = "";
                    for (int i = 0; i < pathEntries.Length - 1; i++)
                    {
                        newText += pathEntries[i] + @"\";
                    }
                    newText += pathEntries[pathEntries.Length - 1];
                    size = dc.MeasureString(newText, font);
                }
                else
                {
                    newText = oldText;
                    break;
                }
            }
            return newText;
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (Editing)
            {
                // Ctrl alone adds the clicked segment to the existing selection; any other click
                // clears it and selects only what was clicked, or nothing on empty space.
                if (IsAnySegmentSelected() && ModifierKeys == Keys.Control)
                {
                    HighlightSelectedSegment(e.Location, false);
                }
                else
                {
                    HighlightSelectedSegment(e.Location, true);
                }

            }
        }

        protected void HighlightSelectedSegment(Point location, bool clearSelection)
        {
            if (clearSelection)
            {
                for (int i = 0; i < mSegments.Count; i++)
                {
                    mSegments[i].Selected = false;
                }
            }
            Segment segment = GetSegment(location);
            if (segment != null)
            {
                segment.Selected = true;
            }
            Refresh();
        }

        protected bool IsAnySegmentSelected()
        {
            bool selected = false;
            // The iterator stores segment i's state and then advances, and the condition stops
            // once one is selected; an empty list gives false.
            for (int i = 0; i < mSegments.Count && !selected; selected = mSegments[i].Selected, i++) ;
            return selected;
        }

        protected bool IsMultipleSegmentSelected()
        {
            int selectedCount = 0;
            for (int i = 0; i < mSegments.Count; i++)
            {
                if (mSegments[i].Selected)
                {
                    selectedCount++;
                }
            }
            return selectedCount > 1;
        }

        /// <summary>
        /// Moves the point into each segment's local coordinates by subtracting the widths to its
        /// left, and returns the first hit or null.
        /// </summary>
        protected Segment GetSegment(Point location)
        {
            Segment segment = null;
            float width = 0;
            for (int i = 1; i < mSegments.Count + 1; i++)
            {
                PointF point = location;
                point.X -= width;
                if (mSegments[i - 1].HitTest(point))
                {
                    segment = mSegments[i - 1];
                    break;
                }
                width += mSegments[i - 1].Width;
            }
            return segment;
        }

        /// <summary>
        /// Thread.Sleep blocks the calling thread for one second per count, and each repaint is
        /// posted to the control's thread with BeginInvoke. For 3 seconds "3", "2" and "1" are
        /// shown, and a last repaint follows once the flag is cleared. Zero does nothing.
        /// </summary>
        public void ExecuteCountDown(byte seconds)
        {
            if (seconds > 0)
            {
                mCountDownEnabled = true;
                for (ushort i = 0; i < seconds; i++)
                {
                    mCountDownString = (seconds - i).ToString();
                    BeginInvoke(new MethodInvoker(() => { Refresh(); }));
                    Thread.Sleep(1000);
                }
                mCountDownEnabled = false;
                BeginInvoke(new MethodInvoker(() => { Refresh(); }));
            }
        }

        public bool Editing
        {
            get
            {
                return mEditing;
            }
            // Switching mode clears every selection; the context menu is shown only while editing.
            set
            {
                mEditing = value;
                if (mEditing)
                {
                    ContextMenu = mMenu;
                }
                else
                {
                    ContextMenu = null;
                }
                for (int i = 0; i < mSegments.Count; i++)
                {
                    mSegments[i].Selected = false;
                }
                Refresh();
            }
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            mSegmentDescription = string.Empty;
            Refresh();
        }

        protected void OnGiveFeedback(object sender, GiveFeedbackEventArgs e)
        {
            // While the drag would copy, default cursors are turned off so the segment cursor set
            // in OnDragEnter stays.
            e.UseDefaultCursors = (e.Effect != DragDropEffects.Copy);
        }

        protected void OnDragEnter(object sender, DragEventArgs e)
        {
            mShowCursor = true;
            mCursorLocation = PointToClient(new Point(e.X, e.Y)).X;
            e.Effect = DragDropEffects.Copy;
            Refresh();
            // The drag data must be the text name of a SegmentType value. Text or files dragged
            // from another program are no segment, and are not taken.
            string data = e.Data.GetData(DataFormats.Text) as string;
            if (data == null || !Enum.IsDefined(typeof(SegmentButton.SegmentType), data))
            {
                e.Effect = DragDropEffects.None;
                return;
            }
            // Ascend shares the GradualGradeUp image and Decend shares GradualGradeDn; each
            // cursor's hotspot is its top-left corner. Any other type keeps the current cursor.
            switch ((SegmentButton.SegmentType)Enum.Parse(typeof(SegmentButton.SegmentType), data))
            {
                case SegmentButton.SegmentType.RampUp:
                    Cursor.Current = NativeWin32.CreateCursor(Resources.RampUp, 0, 0);
                    break;
                case SegmentButton.SegmentType.RampDown:
                    Cursor.Current = NativeWin32.CreateCursor(Resources.RampDown, 0, 0);
                    break;
                case SegmentButton.SegmentType.Level:
                    Cursor.Current = NativeWin32.CreateCursor(Resources.PlateauGrey, 0, 0);
                    break;
                case SegmentButton.SegmentType.Plateau:
                    Cursor.Current = NativeWin32.CreateCursor(Resources.Plateau, 0, 0);
                    break;
                case SegmentButton.SegmentType.LegPrimer:
                    Cursor.Current = NativeWin32.CreateCursor(Resources.Priming, 0, 0);
                    break;
                case SegmentButton.SegmentType.Ascend:
                case SegmentButton.SegmentType.GradualGradeUp:
                    Cursor.Current = NativeWin32.CreateCursor(Resources.GradualGradeUp, 0, 0);
                    break;
                case SegmentButton.SegmentType.Decend:
                case SegmentButton.SegmentType.GradualGradeDn:
                    Cursor.Current = NativeWin32.CreateCursor(Resources.GradualGradeDn, 0, 0);
                    break;
                case SegmentButton.SegmentType.Pair:
                    Cursor.Current = NativeWin32.CreateCursor(Resources.Pair, 0, 0);
                    break;
            }
        }

        protected void OnDragLeave(object sender, EventArgs e)
        {
            mShowCursor = false;
            Refresh();
        }

        protected void OnDragOver(object sender, DragEventArgs e)
        {
            // Each move stores the new x and repaints, so DrawCursor snaps again to the nearest
            // edge.
            mCursorLocation = PointToClient(new Point(e.X, e.Y)).X;
            Refresh();
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // Each segment is disposed along with the control.
            foreach (Segment segment in mSegments)
            {
                segment.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        }

        #endregion
    }
}
