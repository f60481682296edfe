using System.Windows.Controls;

namespace EcView.TreeTabViews.SlaveTabViews
{
    public partial class SlaveDiagExtendedTabView : UserControl
    {
        public SlaveDiagExtendedTabView()
        {
            // Builds the controls from the XAML. Named control fields are null before this runs.
            InitializeComponent();
        }
    }
}
