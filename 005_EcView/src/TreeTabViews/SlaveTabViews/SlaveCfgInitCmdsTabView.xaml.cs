namespace EcView.TreeTabViews.SlaveTabViews
{
    /// <summary>
    /// The slave's init commands (InitCmdsViewModel).
    /// </summary>
    public partial class SlaveCfgInitCmdsTabView : System.Windows.Controls.UserControl
    {
        public SlaveCfgInitCmdsTabView()
        {
            InitializeComponent();
        }
    }
}
