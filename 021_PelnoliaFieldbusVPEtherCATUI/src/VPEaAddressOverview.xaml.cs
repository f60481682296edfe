using System.Linq;
using System.Windows.Controls;
using EcViewModel;
using EcViewModel.TreeTabVM.RootVM;
using Pelnolia.Fieldbus.VPEtherCAT.Model;
using Pelnolia.Fieldbus.VPEtherCAT.UI.Languages;
using Pelnolia.Fieldbus.VPEtherCAT.UI.Model;
using Pelnolia.S7System.S7Variable;

namespace Pelnolia.Fieldbus.VPEtherCAT.UI
{
    /// <summary>
    ///     Interaction Logic for VPEaAddressOverview.xaml: the S7 variables (I/O addresses) of the
    ///     slaves and modules selected in the tree, shown through the model's hardware variables view.
    /// </summary>
    public partial class VPEaAddressOverview : IVPPlugInControl
    {
        public VPEaAddressOverview()
        {
            this.InitializeComponent();
            this.ShowInMasterMode = true;
            this.ShowInSlaveMode = true;
            this.ShowInMdpMode = true;
            this.ShowInConfigMode = true;
            this.ShowInDiagMode = false;
            this.ShowInUserMode = true;
            this.ShowInExpertMode = true;
            this._exportButton.Label = VPEtherCATLanguageManager.Instance.GetText((int)VPEtherCATUIText.IDS_Tab_ExportEaAddresses);
        }

        public override string GetTabPageName()
        {
            return VPEtherCATLanguageManager.Instance.GetText((int)VPEtherCATUIText.IDS_Tab_EaAddressOverview);
        }

        public bool DisplayControl => true;

        /// <summary>
        ///  The hardware variables view exists once the plug-in has initialized the model, which
        ///  may be after this tab was loaded; each selection change looks for it again.
        /// </summary>
        public void OnUserSelectionChanged(PluginTabViewModel viewModel)
        {
            if (this.DataContext == null)
            {
                this.DataContext = VPEthercatModelManager.Instance.FindModel(viewModel?.MainViewModel)?.HardwareVariablesView;
            }

            (this.DataContext as VPHwVariablesViewModel)?.UpdateVariablesView();
        }

        /// <summary>
        ///  A committed name or comment is stored through the view model in the custom properties
        ///  of the slave or module that owns the variable, under the variable's index there.
        /// </summary>
        private void OnCellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            var viewModel = this.DataContext as VPHwVariablesViewModel;
            var variable = e.Row.Item as VPS7HardwareVariable;
            var textBox = e.EditingElement as TextBox;
            if (viewModel == null || variable == null || textBox == null || e.EditAction != DataGridEditAction.Commit)
                return;

            var owner = viewModel.Slaves.FirstOrDefault(s => s.ModelObject.S7VariablesCollection.Contains(variable));
            if (owner == null)
                return;

            viewModel.SelectedSlave = owner;
            viewModel.ChangeIoAddressProperty(owner.ModelObject.S7VariablesCollection.IndexOf(variable),
                e.Column == this._commentColumn ? "DeviceEaAddressComment" : "DeviceEaAddress", textBox.Text);
        }
    }
}
