using System.Windows.Forms;

namespace Ixtezo.Sycle
{
    public partial class IntervalPairEditor : UserControl
    {
        public IntervalPairEditor(TrainingType type)
        {
            InitializeComponent();
            // Heart-rate plans give their levels in percent of the maximum heart rate.
            if (type == TrainingType.HeartRateInterval)
            {
                mPercentFtpFirst.Maximum = 100;
                mPercentFtpSecond.Maximum = 100;
                mFirstUnitsLbl.Text = "% Max HR";
                mSecondUnitsLbl.Text = "% Max HR";
            }
        }
    }
}
