namespace EcView.TreeTabViews.SlaveTabViews
{
    /// <summary>
    /// The slave's process data objects, inputs and outputs, with their entries (CfgPdoViewModel).
    /// </summary>
    public partial class SlaveCfgPdosTabView : System.Windows.Controls.UserControl
    {
        public SlaveCfgPdosTabView()
        {
            InitializeComponent();
        }
    }
}
