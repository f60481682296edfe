/*
 * Code-behind whose constructor only loads this tab view's XAML content.
 */
using System.Windows.Controls;

namespace EcView.TreeTabViews.SlaveTabViews
{
    public partial class SlaveCfgSoeOdTabView
    {
        public SlaveCfgSoeOdTabView()
        {
            InitializeComponent();
        }
    }
}
