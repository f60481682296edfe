namespace EcView.TreeTabViews.SlaveTabViews
{
    /// <summary>
    /// The slave's general configuration (CfgSlaveGeneralViewModel).
    /// </summary>
    public partial class SlaveCfgGeneralTabView : System.Windows.Controls.UserControl
    {
        public SlaveCfgGeneralTabView()
        {
            InitializeComponent();
        }
    }
}
