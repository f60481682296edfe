/*
 * Code-behind for a diagnostic tab user control; its constructor only loads XAML content.
 */
using System.Windows.Controls;

namespace EcView.TreeTabViews.SlaveTabViews
{
    public partial class SlaveDiagCoeSdoInfoTabView : UserControl
    {
        public SlaveDiagCoeSdoInfoTabView()
        {
            InitializeComponent();
        }
    }
}
