/*
 * Builds the grade and segment inputs, then labels segment length with the configured distance
 * units.
 */
using System.Windows.Forms;

namespace Ixtezo.Sycle
{
    public partial class GradualGradeEditor : UserControl
    {
        public GradualGradeEditor()
        {
            InitializeComponent();
            mDistanceUnitsLbl.Text = UserConfiguration.DistanceUnitsLong;
        }
    }
}
