using System.Windows.Controls;
using EcResources.Language;
using EcViewModel;
using EcViewModel.TreeTabVM.RootVM;
using Pelnolia.Fieldbus.VPEtherCAT.Model;
using Pelnolia.Fieldbus.VPEtherCAT.UI.Model;

namespace Pelnolia.Fieldbus.VPEtherCAT.UI
{
    /// <summary>
    ///     Interaction Logic for VPEcMasterIpConfiguration.xaml.
    /// </summary>
    public partial class VPEcMasterIpConfiguration : IVPPlugInControl
    {
        private VPEthercatModel _ethercatModel;

        /// <summary>
        ///  Constructor for the IP configuration. Set component specific widget visibility parameters.
        /// </summary>
        public VPEcMasterIpConfiguration()
        {
            // InitializeComponent must run before the visibility flags are set. The flags restrict
            // this tab to master-node selection in config mode.
            this.InitializeComponent();
            this.ShowInMasterMode = true;
            this.ShowInSlaveMode = false;
            this.ShowInMdpMode = false;
            this.ShowInConfigMode = true;
            this.ShowInDiagMode = false;
            this.ShowInUserMode = true;
            this.ShowInExpertMode = true;
        }

        /// <summary>
        ///  Called whenever the user is selecting this plugin view. Load and update the required data, such as selected address, selected slave and menu items
        /// </summary>
        public override void OnLoaded()
        {
            base.OnLoaded();

            // The model is looked up only once. A null result is retried on the next load.
            this._ethercatModel = this._ethercatModel ?? FindEtherCatModel(this.PluginDataContext as WorkspaceViewModel);
            this.CreateViewModel();
        }

        /// <summary>
        ///  Called whenever the user is selecting this plugin view. The model may be registered only
        ///  after this tab was loaded, so each selection change looks for it until the view model exists.
        /// </summary>
        public void OnUserSelectionChanged(PluginTabViewModel viewModel)
        {
            this._ethercatModel = this._ethercatModel ?? VPEthercatModelManager.Instance.FindModel(viewModel?.MainViewModel);
            this.CreateViewModel();
        }

        private void CreateViewModel()
        {
            // DataContext doubles as the already-initialized guard, so the handler below is
            // registered only once per view instance.
            if (this.DataContext == null && this._ethercatModel != null)
            {
                var viewModel = new VPEcMasterIpConfigurationViewModel(this._ethercatModel.EcMasterElement);
                // Register handler for updating  the ip address value
                this._ethercatModel.ViewMediator.RegisterHandler(EVPEventType.UpdateIpAddresses, (slave) =>
                {
                    // Any UpdateIpAddress event refreshes the view model. The slave argument is
                    // ignored.
                    viewModel.OnNext(string.Empty);
                });

                this.DataContext = viewModel;
            }
        }

        /// <summary>
        ///  EcView Tab-Name
        /// </summary>
        public override string GetTabPageName()
        {
            return EcLanguageManager.Instance.GetText(29158);
        }

        /// <summary>
        ///  Define whether the plugin screen shall be displayed.
        /// </summary>
        public bool DisplayControl
        {
            get
            {
                // Shown until the model is known. Afterwards it is hidden whenever the bus
                // configuration is standalone.
                if (this._ethercatModel == null)
                    return true;
                return !this._ethercatModel.EcBusconfiguration.IsStandAlone;
            }
        }

        /// <summary>
        ///  Helper method to locate the correct EcView model from which the widget data is recovered
        /// </summary>
        private static VPEthercatModel FindEtherCatModel(WorkspaceViewModel viewModel)
        {
            var plugin = viewModel;
            // Null when there is no workspace context or no main view model yet. Callers treat
            // null as not yet available.
            if (plugin?.MainViewModel == null)
            {
                return null;
            }

            return VPEthercatModelManager.Instance.FindModel(plugin.MainViewModel);
        }

    }
}
