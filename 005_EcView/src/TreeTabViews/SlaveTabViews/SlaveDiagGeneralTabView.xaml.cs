using System.Windows.Controls;

namespace EcView.TreeTabViews.SlaveTabViews
{
    public partial class SlaveDiagGeneralTabView : UserControl
    {
        public SlaveDiagGeneralTabView()
        {
            // Builds the controls from the XAML. Named control fields are null before this runs.
            InitializeComponent();
        }
    }
}
