using System.Windows.Controls;

namespace EcView.TreeTabViews.SlaveTabViews
{
    public partial class SlaveDiagEscRegTabView : UserControl
    {
        public SlaveDiagEscRegTabView()
        {
            // Builds the controls from the XAML. Named control fields are null before this runs.
            InitializeComponent();
        }
    }
}
