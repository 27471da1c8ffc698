/*
 * Sets up a details-mode list that fills its parent. Its right-aligned Date, Time and Speed
 * columns match the text and two sub-items that SegmentTracker.GetListOfRides puts in each row.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Ixtezo.Sycle
{
	class SegmentStatus : ListView
	{
		ColumnHeader	mDate;
		ColumnHeader	mTime;
		ColumnHeader	mSpeed;

		internal SegmentStatus()
		{
			Dock = DockStyle.Fill;

			mDate				= new ColumnHeader();
			mDate.Text			= "Date";
			mDate.Width			= 79;
			mDate.TextAlign		= HorizontalAlignment.Right;

			mTime				= new ColumnHeader();
			mTime.Text			= "Time";
			mTime.Width			= 78;
			mTime.TextAlign		= HorizontalAlignment.Right;

			mSpeed				= new ColumnHeader();
			mSpeed.Text			= "Speed";
			mSpeed.Width			= 80;
			mSpeed.TextAlign	= HorizontalAlignment.Right;

			Columns.AddRange
			(
				new ColumnHeader[]
				{
					mDate,
					mTime,
					mSpeed
				}
			);
			//
			// mSegmentStats
			//
			FullRowSelect			= true;
			// Single selection stays highlighted when the list loses focus.
			HideSelection			= false;
			// With Dock set to Fill, the parent's layout overrides this Location and the Size
			// below.
			Location				= new Point(336, 100);
			MultiSelect				= false;
			Name					= "mSegmentStats";
			Size					= new Size(346, 197);
			TabIndex				= 0;
			UseCompatibleStateImageBehavior = false;
			View					= View.Details;
		}
	}
}
