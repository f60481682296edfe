namespace EcView.TreeTabViews.SlaveTabViews
{
    public partial class SlaveCfgXmlSlaveTabView
    {
        public SlaveCfgXmlSlaveTabView()
        {
            // Creates the parameter tree declared in the XAML.
            InitializeComponent();
        }
    }
}
