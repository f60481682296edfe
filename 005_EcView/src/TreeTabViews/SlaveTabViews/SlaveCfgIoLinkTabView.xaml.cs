/*
 * Code-behind for a tab view; its constructor only loads XAML content.
 */
using System.Windows.Controls;

namespace EcView.TreeTabViews.SlaveTabViews
{
    public partial class SlaveCfgIoLinkTabView
    {
        public SlaveCfgIoLinkTabView()
        {
            InitializeComponent();
        }
    }
}
