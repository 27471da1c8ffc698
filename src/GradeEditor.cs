using System.Windows.Forms;

namespace Ixtezo.Sycle
{
    public partial class GradeEditor : UserControl
    {
        public GradeEditor()
        {
            InitializeComponent();
            // The distance is entered in the rider's units.
            mDistanceUnitsLbl.Text = UserConfiguration.DistanceUnitsLong;
        }
    }
}
