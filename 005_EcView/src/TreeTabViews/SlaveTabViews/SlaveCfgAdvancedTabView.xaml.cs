namespace EcView.TreeTabViews.SlaveTabViews
{
    /// <summary>
    /// The Advanced tab of a slave and of the master (CfgGeneralExpertViewModel serves both).
    /// </summary>
    public partial class SlaveCfgAdvancedTabView
    {
        public SlaveCfgAdvancedTabView()
        {
            // Creates the setting groups declared in the XAML.
            InitializeComponent();
        }
    }
}
