namespace EcView.TreeTabViews.SlaveTabViews
{
    /// <summary>
    /// The general page of one slot of a modular slave (CfgSlotGeneralViewModel).
    /// </summary>
    public partial class SlotCfgGeneralTabView : System.Windows.Controls.UserControl
    {
        public SlotCfgGeneralTabView()
        {
            InitializeComponent();
        }
    }
}
