using System.Windows.Controls;
using Infragistics.Controls.Grids;
using EcResources.Language;
using EcViewModel;
using EcViewModel.TreeTabVM.RootVM;
using Pelnolia.Fieldbus.VPEtherCAT.Model;
using Pelnolia.Fieldbus.VPEtherCAT.UI.Model;

namespace Pelnolia.Fieldbus.VPEtherCAT.UI
{
    /// <summary>
    ///     Interaction Logic for VPAddressOverviewTabView.xaml.
    /// </summary>
    public partial class VPAddressOverviewTabView : IVPPlugInControl
    {
        private VPEthercatModel _ethercatModel;

        /// <summary>
        ///  Indicate whether EcView is running in expert mode. At this time the later address changes by the
        ///  user shall be supported.
        /// </summary>
        public bool IsExpertMode
        {
            get
            {
                // Defaults to true both before the model is found and when DataContext is not a
                // VPEthercatModelView.
                if (this.EthercatModel == null)
                {
                    return true;
                }

                var viewModel = this.DataContext as VPEthercatModelView;
                return viewModel == null || viewModel.IsExpertModeEnabled;
            }
        }

        /// <summary>
        ///  Constructor for the TabPage
        /// </summary>
        public VPAddressOverviewTabView()
        {
            // The visibility flags make this tab available in every host mode and node type.
            this.InitializeComponent();
            this.ShowInMasterMode = true;
            this.ShowInSlaveMode = true;
            this.ShowInMdpMode = true;
            this.ShowInConfigMode = true;
            this.ShowInDiagMode = true;
            this.ShowInUserMode = true;
            this.ShowInExpertMode = true;
        }

        /// <summary>
        ///  EcView Tab-Name
        /// </summary>
        public override string GetTabPageName()
        {
            return EcLanguageManager.Instance.GetText(29017);
        }

        /// <summary>
        ///  Called whenever the user is selecting another gird row.
        /// </summary>
        private void OnSelectedRowsCollectionChanged(object sender, SelectionCollectionChangedEventArgs<SelectedRowsCollection> e)
        {
            // Null selections are ignored, so clearing the grid selection keeps the previous
            // SelectedSlave.
            if (this.ModuleList.SelectedItem == null)
                return;
            var viewModel = this.DataContext as VPEthercatModelView;
            if (viewModel != null)
                viewModel.SelectedSlave = (VPEcSlaveModelView)this.ModuleList.SelectedItem;
        }

        /// <summary>
        ///  Define whether the plugin screen shall be displayed.
        /// </summary>
        public bool DisplayControl => true;

        /// <summary>
        ///  Called whenever the user is selecting this plugin view. Load and update the required data, such as selected address, selected slave and menu items
        /// </summary>
        public void OnUserSelectionChanged(PluginTabViewModel viewModel)
        {
            this.UpdateView();
        }

        /// <summary>
        ///  Called whenever the user is selecting this plugin view. Load and update the required data, such as selected address, selected slave and menu items
        /// </summary>
        public override void OnLoaded()
        {
            base.OnLoaded();

            // DataContext is assigned only once, on the first load where the model is found.
            if (this.EthercatModel != null && this.DataContext == null)
            {
                this.DataContext = this.EthercatModel.EthercatModelView;
            }
        }

        /// <summary>
        ///  Cached instance of the active EcView plugin model/ address overview view model.
        /// </summary>
        private VPEthercatModel EthercatModel => 
            this._ethercatModel = this._ethercatModel ?? FindEtherCatModel(this.PluginDataContext as WorkspaceViewModel);

        private void UpdateView()
        {
            // The model may be registered only after OnLoaded ran, so a selection change sets the
            // DataContext once the model is found.
            if (this.EthercatModel == null)
                return;
            if (this.DataContext == null)
                this.DataContext = this.EthercatModel.EthercatModelView;

            var viewModel = this.DataContext as VPEthercatModelView;
            viewModel?.UpdateFilterAndContent();
        }

        /// <summary>
        ///  Helper method to locate the correct EcView model from which the widget data is recovered
        /// </summary>
        private static VPEthercatModel FindEtherCatModel(WorkspaceViewModel viewModel)
        {
            var plugin = viewModel;
            if (plugin?.MainViewModel == null)
            {
                return null;
            }

            return VPEthercatModelManager.Instance.FindModel(plugin.MainViewModel);
        }
    }
}
