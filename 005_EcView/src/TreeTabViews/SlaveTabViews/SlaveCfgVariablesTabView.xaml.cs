namespace EcView.TreeTabViews.SlaveTabViews
{
    /// <summary>
    /// The process variables of a master, a slave or a module slot (VariablesViewModel).
    /// </summary>
    public partial class SlaveCfgVariablesTabView : System.Windows.Controls.UserControl
    {
        public SlaveCfgVariablesTabView()
        {
            InitializeComponent();
        }
    }
}
