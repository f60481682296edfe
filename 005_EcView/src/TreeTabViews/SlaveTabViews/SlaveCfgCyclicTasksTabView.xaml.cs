namespace EcView.TreeTabViews.SlaveTabViews
{
    public partial class SlaveCfgCyclicTasksTabView
    {
        public SlaveCfgCyclicTasksTabView()
        {
            // Creates the sync unit grid declared in the XAML.
            InitializeComponent();
        }
    }
}
