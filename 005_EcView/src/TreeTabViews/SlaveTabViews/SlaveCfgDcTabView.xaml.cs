namespace EcView.TreeTabViews.SlaveTabViews
{
    public partial class SlaveCfgDcTabView
    {
        public SlaveCfgDcTabView()
        {
            // Creates the operation mode list declared in the XAML.
            InitializeComponent();
        }
    }
}
