namespace EcView.TreeTabViews.SlaveTabViews
{
    public partial class SlaveCfgMdpTabView
    {
        public SlaveCfgMdpTabView()
        {
            // Creates the slot grid declared in the XAML.
            InitializeComponent();
        }
    }
}
