namespace EcView.TreeTabViews.DeviceTabViews
{
    public partial class MasterCfgEcatpTabView
    {
        public MasterCfgEcatpTabView()
        {
            // Creates the slave grid declared in the XAML.
            InitializeComponent();
        }
    }
}
