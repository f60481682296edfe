/*
 * Code-behind for a user control; its constructor only loads XAML content.
 */
using System.Windows.Controls;

namespace EcView.TreeTabViews.SlaveTabViews
{
    public partial class SlaveCfgXmlFilterTabView : UserControl
    {
        public SlaveCfgXmlFilterTabView()
        {
            InitializeComponent();
        }
    }
}
