namespace EcView.TreeTabViews.SlaveTabViews
{
    public partial class SlaveCfgGroupTabView
    {
        public SlaveCfgGroupTabView()
        {
            // Creates the group grid declared in the XAML.
            InitializeComponent();
        }
    }
}
