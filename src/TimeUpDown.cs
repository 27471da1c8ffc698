using System.Windows.Forms;

namespace Ixtezo.Sycle
{
    /// <summary>
    /// A numeric up-down for an interval's time, whose Value is a float like IntervalSegment.Time.
    /// </summary>
    public class TimeUpDown : NumericUpDown
    {
        public new float Value
        {
            get { return (float)base.Value; }
            set { base.Value = (decimal)value; }
        }
    }
}
