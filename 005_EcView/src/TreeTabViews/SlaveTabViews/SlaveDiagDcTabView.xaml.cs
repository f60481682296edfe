using System.Windows.Controls;

namespace EcView.TreeTabViews.SlaveTabViews
{
    public partial class SlaveDiagDcTabView : UserControl
    {
        public SlaveDiagDcTabView()
        {
            // Builds the controls from the XAML. Named control fields are null before this runs.
            InitializeComponent();
        }
    }
}
