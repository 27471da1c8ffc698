using System.Windows.Forms;

namespace Ixtezo.Sycle
{
    public partial class IntervalRampUpDownEditor : UserControl
    {
        public IntervalRampUpDownEditor(TrainingType type)
        {
            InitializeComponent();
            // Heart-rate plans give their levels in percent of the maximum heart rate.
            if (type == TrainingType.HeartRateInterval)
            {
                mPercentFtpBegin.Maximum = 100;
                mPercentFtpEnd.Maximum = 100;
                mBeginUnitsLbl.Text = "% Max HR";
                mEndUnitsLbl.Text = "% Max HR";
            }
        }
    }
}
