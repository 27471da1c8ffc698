using System.Windows.Forms;

namespace Ixtezo.Sycle
{
    public partial class IntervalPlateauEditor : UserControl
    {
        public IntervalPlateauEditor(TrainingType type)
        {
            InitializeComponent();
            // Heart-rate plans give their levels in percent of the maximum heart rate.
            if (type == TrainingType.HeartRateInterval)
            {
                mPlateauPercentFtp.Maximum = 100;
                mPercentUnitsLbl.Text = "% Max HR";
            }
        }
    }
}
