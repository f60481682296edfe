namespace EcView.TreeTabViews.SlaveTabViews
{
    public partial class SlaveCfgEoeTabView
    {
        public SlaveCfgEoeTabView()
        {
            // Creates the IP settings declared in the XAML.
            InitializeComponent();
        }
    }
}
