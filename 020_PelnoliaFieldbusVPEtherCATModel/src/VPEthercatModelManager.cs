/*
 * Creates, tracks and shuts down EtherCAT model instances through one shared manager, kept in
 * EthercatModels. CreateNewInstance first picks the master EMI from a temporary EcAppInstance. It
 * then builds the model, and in the action passed to BackgroundAction it constructs the main
 * dialog view model, loads the ESI cache and any saved configuration, binds or creates the first
 * device, and wires the window events. For S7 master elements the Closing handler cancels the
 * close and hides the window while CancelArgument is true, and KillInstance clears that flag
 * before closing. Language changes are forwarded to every tracked model, and the lookup methods
 * scan the models in insertion order.
 */
namespace Pelnolia.Fieldbus.VPEtherCAT.Model
{
    using System;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.IO;
    using System.Linq;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Threading;
    using Controls.Implementations.Help;
    using EcCore;
    using EcEniEngine;
    using EcResources;
    using EcResources.Language;
    using EcViewModel;
    using EcViewModel.ItemVM;
    using global::EcView;
    using Languages;
    using Model.AddressManager;
    using Model.Configuration;
    using Model.Masters;
    using Model.Slaves;
    using Pelnolia.Fieldbus.EtherCAT.EtherCATManager;
    using VPSystem.VPException;
    using VPSystem.VPFunctions;
    using VPSystem.VPManagement;
    using VPSystem.VPManagement.Language;
    using VPSystem.VPObjects;
    using VPSystem.VPObjects.Bus;
    using VPSystem.VPObjects.VPActionObjects;
    using VPSystem.VPObjects.VPComponents;
    using VPSystem.VPObjects.VPElements;
    using VPSystem.VPTypes.BaseTypes;
    using VPSystem.VPTypes.Enumeration;


    /// <summary>
    ///     Represents a global mediator class for all model related objects.
    /// </summary>
    public class VPEthercatModelManager
    {
        /// <summary>
        /// Incremented before each new model is built, so the first instance gets number 1;
        /// KillInstance never lowers it, so numbers are not reused.
        /// </summary>
        private int _instanceCounter;
        /// <summary>
        /// Created on first read of GetHelpCommand and shared by every dialog's F1 binding.
        /// </summary>
        private ICommand _getHelpCommand;
        /// <summary>
        ///     Represents a static instance of a VPEthercatModelManager
        /// </summary>
        public static VPEthercatModelManager Instance = new VPEthercatModelManager();

        /// <summary>
        ///   Control the running instances
        /// </summary>
        public Collection<VPEthercatModel> EthercatModels { get; set; }

        /// <summary>
        /// Private, so Instance is the only manager; the language subscription is made once, here.
        /// </summary>
        private VPEthercatModelManager()
        {
            this._instanceCounter = 0;
            this.EthercatModels = new Collection<VPEthercatModel>();
            VPLanguageManager.Instance.PropertyChanged += this.OnChangeLanguage;
        }

        /// <summary>
        /// Creates a new instance of the <see cref="VPEthercatModel"/>.
        /// </summary>
        /// <param name="configuration">The configuration.</param>
        /// <param name="masterElement">The EtherCAT master element.</param>
        /// <param name="eccFile">If <see cref="Stream"/> is available, it will be used to load the configuration.</param>
        /// <returns>Created EtherCAT model</returns>
        public VPEthercatModel CreateNewInstance(
            IVPEthercatConfiguration configuration = null,
            IVPEthercatMasterElement masterElement = null,
            byte[] eccFile = null)
        {
            // The EtherCAT configuration is initialized before the first instance needs it and
            // skipped on later calls.
            if (!VPEthercatInitializer.IsInitialize)
            {
                VPEthercatInitializer.InitializeEtherCatConfiguration();
            }

            EcEmi configurationEmi = null;
            // The temporary EcAppInstance serves only to read the installed EMI list, and it is
            // disposed when the using block ends, before the model is built.
            using (EcAppInstance tmpEcAppInstance = new EcAppInstance(null, null))
            {
                if (configuration != null)
                {
                    // A stand-alone configuration cannot work without any EMI, so the error is
                    // shown and null is returned before the instance counter changes.
                    if (configuration.IsStandAlone && tmpEcAppInstance.EmiManager.Emis.Count == 0)
                    {
                        new VPSystemException(this, "::CreateNewInstance", EcLanguageManager.Instance.GetText(29138))
                            .ShowError();
                        return null;
                    }

                    // Substring match on the EMI name, and the first match wins; a configuration
                    // that is not stand-alone may leave configurationEmi null.
                    configurationEmi = tmpEcAppInstance.EmiManager.Emis.FirstOrDefault(
                        e => e.Name.Contains(configuration.MasterEmiName));

                    if (configurationEmi == null && configuration.IsStandAlone)
                    {
                        // Fallback for stand-alone masters: retry with the part before the first
                        // underscore, for example "X_Y" is retried as "X". If that fails too, the
                        // exception is not caught here and reaches the caller.
                        var splitMasterEmiName = configuration.MasterEmiName.Split('_');

                        configurationEmi = tmpEcAppInstance.EmiManager.Emis.FirstOrDefault(e => e.Name.Contains(splitMasterEmiName.FirstOrDefault() ?? ""));
                        if (configurationEmi == null)
                        {
                            throw new VPInitializationException(
                                            EcLanguageManager.Instance.GetText(29128));
                        }
                    }
                }
            }

            // The counter is raised only once the EMI checks have passed, so failed calls consume
            // no number.
            var instance = new VPEthercatModel
            {
                EcEmiProperties = configurationEmi,
                InstanceNumber = ++this._instanceCounter,
                EcMasterElement = masterElement,
                EcBusconfiguration = configuration
            };

            // Everything that needs the view models or the WPF view is set up inside this action.
            // Whether those members are set when the instance is returned depends on when
            // BackgroundAction runs it.
            VPApplicationDispatcherContainer.BackgroundAction(() =>
            {
                // A static setting shared by all instances, set before the view model that uses it
                // is constructed.
                ViewModelSettings.PluginSearchMask = EcOemDataManager.Instance.Get("PluginSearchMask");

                instance.EcMainDialogViewModel = new MainDialogViewModel(null, null);

                // When the configuration is not stand-alone, the ENI export and capture-file
                // controls are hidden. A null configuration keeps them visible.
                if (configuration != null && !configuration.IsStandAlone)
                {
                    instance.EcMainDialogViewModel.ToolBar.ExportEniBtn.Show = false;
                    instance.EcMainDialogViewModel.ToolBar.CaptureFileBtn.Show = false;
                    instance.EcMainDialogViewModel.ToolBar.CaptureFileCbo.Show = false;
                    instance.EcMainDialogViewModel.ToolBar.CaptureFileCboNext.Show = false;
                    instance.EcMainDialogViewModel.ToolBar.CaptureFileCboPrev.Show = false;
                }

                // Init must run before the ESI cache is loaded and before any configuration is
                // loaded into IoDevicesVm.
                instance.EcMainDialogViewModel.Init();

                // The ESI cache (built when missing or outdated) in the active language: slaves are
                // created from it, from the saved configuration below on.
                instance.EcMainDialogViewModel.AppInstance.EsiManager.LoadCache(
                    VPFieldbusEtherCATLanguageManager.Instance.ActiveLanguageKey.Key.ToString(System.Globalization.CultureInfo.InvariantCulture));

                // A saved configuration is loaded only when both a non-empty byte array and a
                // configuration are given.
                if (eccFile != null && configuration != null && eccFile.Length != 0)
                {
                    MemoryStream eccStream = new MemoryStream(eccFile);
                    instance.EcMainDialogViewModel.IoDevicesVm.LoadConfiguration(eccStream, "config", true);
                }

                // Single throws if no dialog language, or more than one, matches the active
                // fieldbus language key.
                instance.EcMainDialogViewModel.LangMan.ActiveLanguageKey =
                    instance.EcMainDialogViewModel.LangMan.Languages.Single(
                        l => (int)l.Key == VPFieldbusEtherCATLanguageManager.Instance.ActiveLanguageKey.Key);

                if (instance.EcBusconfiguration != null)
                {
                    // With no device after loading, one is created from the EMI picked above and
                    // named after the bus system; otherwise the first loaded device is used.
                    if (instance.EcMainDialogViewModel.IoDevicesVm.Configuration.Devices.Count == 0)
                    {
                        EcDevice ecDevice = instance.EcMainDialogViewModel.AddDevice(instance.EcEmiProperties);
                        ecDevice.Name = instance.EcBusconfiguration.NameOfBussystem;
                        instance.EthercatDevice = ecDevice;
                    }
                    else
                    {
                        instance.EthercatDevice = instance.EcMainDialogViewModel.IoDevicesVm.Configuration.Devices[0];
                    }

                    // OnMasterChanged later detaches and re-attaches this same handler when it
                    // switches to a new first device.
                    instance.EthercatDevice.GenericNotificationEvent +=
                        instance.EcBusconfiguration.EcDeviceGenericNotificationEvent;
                }

                // Tree changes go to OnMasterChanged, which rebinds EthercatDevice whenever
                // Devices[0] is a different object.
                instance.EcMainDialogViewModel.TreeViewChanged += instance.OnMasterChanged;

                // True means the Closing handler cancels the close for S7 masters, so the user's
                // close only hides the window.
                instance.CancelArgument = true;

                // Without a WPF Application no view is created, and the instance is returned
                // without being added to EthercatModels. As a result, FindModel, KillAllInstances
                // and language updates never see it.
                if (Application.Current == null)
                {
                    return;
                }

                instance.EcMainDialogView = new MainDialog();
                instance.EcMainDialogView.DataContext = instance.EcMainDialogViewModel;
                // F1 opens the help topic through the shared GetHelpCommand.
                instance.EcMainDialogView.InputBindings.Add(new KeyBinding(this.GetHelpCommand, Key.F1, ModifierKeys.None));

                // Close raises Closing, so a close requested by the view model can still end up as
                // a hide for S7 masters.
                instance.EcMainDialogViewModel.RequestClose += (a, b) =>
                {
                    instance.EcMainDialogView.Close();
                };

                instance.EcMainDialogViewModel.RequestShow += (a, b) =>
                {
                    instance.EcMainDialogView.Show();
                };

                // On first load, a configuration that is not stand-alone recalculates the
                // addresses and notifies the mediator. A VPSystemException is ignored silently
                // here, while any other exception is shown.
                instance.EcMainDialogView.Loaded += (a, b) =>
                {
                    if (configuration != null && !configuration.IsStandAlone)
                    {
                        try
                        {
                            configuration.AdressManager.UpdateAcontisModelAddresses();

                            if (instance.ViewMediator != null)
                            {
                                instance.ViewMediator.Invoke(EVPEventType.SlaveAddressChanged, null);
                            }
                        }
                        catch (VPSystemException)
                        {
                        }
                        catch (Exception ex)
                        {
                            new VPSystemException(this, "CalcAddress", VPFieldbusEtherCATLanguageManager.Instance.GetText(61750014), ex)
                                .ShowError();
                        }
                    }

                    instance.EcMainDialogViewModel.SelectFirstDevice();

                    // Must run before the next statement, which copies the PG/OP address that this
                    // call sets into CustomIpAddress.
                    UpdateConfiguratorIpAddress(configuration, instance);

                    instance.EcMainDialogViewModel.DevicePropertiesTabViewModel.CustomIpAddress =
                        instance.EcMainDialogViewModel.DevicePropertiesTabViewModel.PgOpEthernetIpAddress;

                    // The selected master is put into offline mode and connected remotely right
                    // after the window loads.
                    if (instance.EcMainDialogViewModel.SelectedDeviceTreeNode != null)
                    {
                        instance.EcMainDialogViewModel.SelectedDeviceTreeNode.MasterGeneralViewModel.CurrentMode = EcDeviceCfgSettings.MasterMode.EOffline;
                        instance.EcMainDialogViewModel.SelectedDeviceTreeNode.MasterGeneralViewModel.IsRemoteConnected =true;
                        instance.EcMainDialogViewModel.SelectedDeviceTreeNode.MasterGeneralViewModel.RemoteConnect();
                    }
                };

                // Non-S7 master elements (including null) get no special handling, so their window
                // simply closes.
                instance.EcMainDialogView.Closing += (sender, cancelEventArgs) =>
                {
                    if (masterElement is IVPS7SEthercatMasterElement)
                    {
                        // The close is cancelled only while CancelArgument is true; KillInstance
                        // sets it false first, so a real shutdown is not blocked.
                        cancelEventArgs.Cancel = instance.CancelArgument;

                        var busComponent = ((IVPS7SEthercatMasterElement)masterElement).ItemOwner as VPBusComponent;
                        if (busComponent != null)
                        {
                            // The project is flagged as changed only when the bus component is
                            // attached to a UI owner.
                            if (busComponent.ItemUI?.ItemUIOwner != null)
                            {
                                busComponent.SetObjectAsChanged();
                                (((IVPS7SEthercatMasterElement)masterElement).OwnerProject as Pelnolia.VPSystem.VPTypes.Interfaces.IVPObject)?.OnObjectChanged(EVPStatusChangeType.Changed);
                            }
                        }

                        // Runs even when the close is not cancelled: the dialog is returned to
                        // configuration mode and hidden.
                        ChangeToConfigurationMode(instance);
                        instance.EcMainDialogView.Hide();
                    }
                };

                // Each time the window becomes visible (NewValue true) and the configuration is
                // not stand-alone, the addresses are refreshed, unlike the Loaded handler, which
                // shows VPSystemException errors instead of swallowing them.
                instance.EcMainDialogView.IsVisibleChanged += (sender, args) =>
                {
                    if (configuration != null && !configuration.IsStandAlone && (bool)args.NewValue)
                    {
                        try
                        {
                            configuration.AdressManager.UpdateAcontisModelAddresses();
                        }
                        catch (VPSystemException ex)
                        {
                            ex.ShowError();
                        }
                        catch (Exception ex)
                        {
                            new VPSystemException(this, "CalcAddress", VPFieldbusEtherCATLanguageManager.Instance.GetText(61750014), ex)
                                .ShowError();
                        }

                        // Notifies through the model referenced by the configuration, not through
                        // the local instance.
                        configuration.EthercatModelInstance.ViewMediator?.Invoke(EVPEventType.SlaveAddressChanged, null);

                        UpdateConfiguratorIpAddress(configuration, instance);

                        if (configuration.EthercatModelInstance.OutputController != null)
                        {
                            VPBindingManager.Instance.OutputManager.ActivateOutputController(configuration.EthercatModelInstance.OutputController.ControllerId);
                        }
                    }
                };
                
                // Tracked only after all wiring is complete and only when a WPF Application
                // exists.
                EthercatModels.Add(instance);

            });

            return instance;
        }


        /// <summary>
        /// For an S7 configuration, reads the master IP and the IP of the first Ethernet element of
        /// the first CP component under the CPU's owner. Any failure, for example First finding no
        /// CP or a null ViewMediator, is swallowed. In that case the selection flags and the
        /// UpdateIpAddresses notification are skipped as well.
        /// </summary>
        private static void UpdateConfiguratorIpAddress(IVPEthercatConfiguration configuration, VPEthercatModel instance)
        {
            try
            {
                var s7sConfiguration = configuration as IVPS7SEthercatConfiguration;
                if (s7sConfiguration != null)
                {

                    instance.EcMainDialogViewModel.DevicePropertiesTabViewModel.EcMastersystemIpAddress =
                        instance.EcMasterElement.IpAddressAsString;

                    instance.EcMainDialogViewModel.DevicePropertiesTabViewModel.PgOpEthernetIpAddress =
                        s7sConfiguration
                                .Cpu
                                .ItemOwner
                                .SubItems
                                .OfType<VPComponentCp>()
                                .First()
                                .SubItems
                                .OfType<IVPElementCpEthernet>()
                                .First()
                                .IpAddressAsString;
                }

                // PG/OP is made the selected address source whenever the S7 lookup succeeded or
                // the configuration is not an S7 one.
                instance.EcMainDialogViewModel.DevicePropertiesTabViewModel.IsEcMasterSystemSelected = false;
                instance.EcMainDialogViewModel.DevicePropertiesTabViewModel.IsCustomIpAddressSelected = false;
                instance.EcMainDialogViewModel.DevicePropertiesTabViewModel.IsPgOpSelected = true;

                instance.ViewMediator.Invoke(EVPEventType.UpdateIpAddresses, null);
            }
            catch
            {
            }
        }


        /// <summary>
        /// SetMode is called only when the dialog is not already in configuration mode.
        /// </summary>
        private void ChangeToConfigurationMode(VPEthercatModel instance)
        {
            if (instance.EcMainDialogViewModel.CurrOpMode != OperationMode.EConfig)
            {
                instance.EcMainDialogViewModel.SetMode(OperationMode.EConfig);
            }
        }

        /// <summary>
        /// Quit a single EtherCAT GUI instance.
        /// </summary>
        /// <param name="instance">instance of an EtherCAT GUI instance</param>
        public void KillInstance(VPEthercatModel instance)
        {
            // A null instance is ignored.
            if (instance == null)
            {
                return;
            }

            // Cleared before any close so that the Closing handler does not cancel it.
            instance.CancelArgument = false;
            instance.EcMainDialogViewModel.OnExit(false);

            // Skipped when the instance has no bus configuration.
            instance.EcBusconfiguration?.AdressManager.Dispose();

            // The window is closed on its own dispatcher thread.
            this.CloseWindowInGuiThread(instance.EcMainDialogView);

            // The instance leaves the collection, so later lookups and language updates skip it.
            if (this.EthercatModels.Contains(instance))
            {
                this.EthercatModels.Remove(instance);
            }
        }
        /// <summary>
        /// On the dispatcher thread the window closes at once. From any other thread the close is
        /// queued with BeginInvoke, so the window may still be open when KillInstance returns.
        /// </summary>
        private void CloseWindowInGuiThread(MainDialog dialog)
        {
            if (dialog == null)
            {
                return;
            }

            if (dialog.Dispatcher.CheckAccess())
            {
                dialog.Close();
                return;
            }

            dialog.Dispatcher.BeginInvoke(new VPCloseDelegate(dialog.Close), null);
        }
        private delegate void VPCloseDelegate();

        /// <summary>
        /// Maps the active VP language key to a dialog language; if none matches, no model is
        /// changed.
        /// </summary>
        private void OnChangeLanguage(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "ActiveLanguageKey")
            {
                var activeLangitem = EcLanguageManager.Instance.Languages.FirstOrDefault(langItem => langItem.Key ==
                                                                          VPLanguageManager.Instance.ActiveLanguageKey.Key);

                if (activeLangitem != null)
                {
                    foreach (var ecModel in this.EthercatModels)
                    {
                        ecModel.EcMainDialogViewModel.SetLanguage(activeLangitem, false);
                    }
                }
            }
        }

        /// <summary>
        /// Quit all existing running instances of an EtherCAT GUI.
        /// </summary>
        public void KillAllInstances()
        {
            // A copy is iterated because KillInstance removes items from EthercatModels, and
            // changing a collection while it is enumerated throws.
            foreach (var instance in this.EthercatModels.ToList())
            {
                this.KillInstance(instance);
            }

            // Clears any instance that KillInstance did not remove.
            this.EthercatModels.Clear();
        }

        /// <summary>
        /// Searches the running models for the given model.
        /// </summary>
        /// <param name="model">The model.</param>
        /// <returns>
        /// Found VPEcSlaveVm (the found AddressManager instance)
        /// </returns>
        public VPEcSlaveVm FindEcSlaveVm(object model)
        {
            // Only a VariableViewModel with a process variable can be resolved; anything else
            // yields null.
            var variableModel = model as VariableViewModel;
            if (variableModel == null)
            {
                return null;
            }

            if (variableModel.ProcessVariable == null)
            {
                return null;
            }

            // The first model whose address manager knows the process variable wins; models
            // without a bus configuration are skipped.
            foreach (var ecModel in EthercatModels)
            {
                var ecSlaveVm = ecModel.EcBusconfiguration?.AdressManager.FindSlaveFromProcessVariable(variableModel.ProcessVariable);
                if (ecSlaveVm != null)
                {
                    return ecSlaveVm;
                }
            }
            
            return null;
        }

        /// <summary>
        /// Searches the running models for the given model.
        /// </summary>
        /// <param name="acontisModel">The acontis model.</param>
        /// <returns>Found VPEthercatModel (the found AddressManager owner)</returns>
        public VPEthercatModel FindModel(MainDialogViewModel acontisModel)
        {
            // Returns the first tracked model whose dialog view model equals the given one, or
            // null if none does.
            return EthercatModels.FirstOrDefault(ecModel => ecModel.EcMainDialogViewModel == acontisModel);
        }

        /// <summary>
        /// Get help command
        /// </summary>
        public ICommand GetHelpCommand
        {
            // Created once on first access; the command can always execute.
            get { return _getHelpCommand ?? (_getHelpCommand = new VPDelegateCommand(x => true, x => ShowHelp())); }
        }

        private void ShowHelp()
        {
            // Every instance opens this same fixed help topic.
            VPHelpProvider.ShowHelpTopic("s7s.EthercatManager");
        }
    }
}
