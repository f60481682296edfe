namespace EcView.TreeTabViews.DeviceTabViews
{
    /// <summary>
    /// The master's general configuration (CfgMasterGeneralViewModel).
    /// </summary>
    public partial class MasterCfgGeneralTabView : System.Windows.Controls.UserControl
    {
        public MasterCfgGeneralTabView()
        {
            InitializeComponent();
        }
    }
}
