using EcViewModel;
using EcViewModel.TreeTabVM.RootVM;
using Pelnolia.Fieldbus.VPEtherCAT.Model;
using Pelnolia.Fieldbus.VPEtherCAT.UI.Languages;
using Pelnolia.Fieldbus.VPEtherCAT.UI.Model;

namespace Pelnolia.Fieldbus.VPEtherCAT.UI
{
    /// <summary>
    ///     Interaction Logic for VPParameterView.xaml: the parameters of the slave or module
    ///     selected in the tree, with a command that restores their defaults.
    /// </summary>
    public partial class VPParameterView : IVPPlugInControl
    {
        private VPModuleParametrizationVm _viewModel;

        public VPParameterView()
        {
            this.InitializeComponent();
            this.ShowInMasterMode = false;
            this.ShowInSlaveMode = true;
            this.ShowInMdpMode = true;
            this.ShowInConfigMode = true;
            this.ShowInDiagMode = false;
            this.ShowInUserMode = true;
            this.ShowInExpertMode = true;
            this._restoreButton.Label = VPEtherCATLanguageManager.Instance.GetText((int)VPEtherCATUIText.IDS_Tab_RestoreDefaultParameters);
        }

        public override string GetTabPageName()
        {
            return VPEtherCATLanguageManager.Instance.GetText((int)VPEtherCATUIText.IDS_Tab_ParameterView);
        }

        public bool DisplayControl => true;

        /// <summary>
        ///  The view model is made once the plug-in's model for this main dialog exists; each
        ///  selection change then loads the parameters of the new selection.
        /// </summary>
        public void OnUserSelectionChanged(PluginTabViewModel viewModel)
        {
            if (this._viewModel == null)
            {
                var model = VPEthercatModelManager.Instance.FindModel(viewModel?.MainViewModel);
                if (model == null)
                    return;
                this.DataContext = this._viewModel = new VPModuleParametrizationVm(model);
            }

            this._viewModel.OnUserSelectionChanged();
        }
    }
}
