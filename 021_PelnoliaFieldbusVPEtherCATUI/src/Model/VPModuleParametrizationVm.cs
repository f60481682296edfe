/*
 * View model that exposes the parameter group of the selected EtherCAT slave or MDP slot and lets
 * the user restore its defaults. OnUserSelectionChanged must be called when the tree selection
 * changes. It rebuilds _activeParameterModel from the selected slave node, or from the selected
 * slot through its owning slave and configured slot module. The restore command works on that same
 * field, so it does nothing until a selection has produced a model.
 */
using System;
using System.Linq;
using EcCore;
using EcEniEngine;
using EcViewModel.TreeVM;
using EcViewPlugin;
using Pelnolia.Fieldbus.VPEtherCAT.Model;
using Pelnolia.Fieldbus.VPEtherCAT.Model.ModuleParameter;
using Pelnolia.Fieldbus.VPEtherCAT.UI.Languages;
using Pelnolia.S7System.S7Configuration;
using Pelnolia.VPSystem.VPException;
using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPManagement.DialogFactory;
using Pelnolia.VPSystem.VPTypes.BaseTypes;
using Pelnolia.VPSystem.VPTypes.Enumeration;
using EcResources;
using EcResources.Language;

namespace Pelnolia.Fieldbus.VPEtherCAT.UI.Model
{
    class VPModuleParametrizationVm : VPViewModelBase
    {
        VPDeviceParameterModel _activeParameterModel;

        #region accessors
        VPEthercatModel OwnerModel { get; set; }

        /// <summary>
        /// Null when no parameter model is active, so bound views receive no group.
        /// </summary>
        public IVPS7ParameterGroup ConfigurableParameters { get { return (_activeParameterModel == null) ? null : _activeParameterModel.ParameterGroup; } }

        public VPDelegateCommand RestoreDefaultParameterCommand { get; set; }
        #endregion


        #region Creation
        public VPModuleParametrizationVm(VPEthercatModel model)
        {
            OwnerModel = model;

            RestoreDefaultParameterCommand = new VPDelegateCommand(OnRestoreDefaultParameters);
        }

        #endregion

        #region event handling
        void OnRestoreDefaultParameters(object obj)
        {
            if (_activeParameterModel != null)
            {
                // Asks for confirmation first; any answer other than OK leaves the values
                // untouched.
                if ((EVPDialogButtonTypes.OkButton != VPDialogProviderFactory.ShowUserRequestDialog(
                        VPEtherCATLanguageManager.Instance.GetText(61500035), VPEtherCATLanguageManager.Instance.GetText(61500036), null, null, EVPMessageButtons.OkCancel, "/Pelnolia.Icons;component/Basic/Help_128.png", null)))
                {
                    return;
                }

                _activeParameterModel.RestoreDefaultValues();

                // Setting the field to null and back raises two notifications with different
                // values, so bindings re-read the group even though its reference is unchanged.
                var vmTemp = _activeParameterModel;
                _activeParameterModel = null;
                RaisePropertyChanged("ConfigurableParameters");
                _activeParameterModel = vmTemp;
                RaisePropertyChanged("ConfigurableParameters");
            }
        }
        #endregion


        /// <summary>
        /// Returns true only when a parameter model was found. It returns false when nothing
        /// parameterizable is selected, or when building the model throws, in which case it shows
        /// an error naming the slave or slot.
        /// </summary>
        public bool OnUserSelectionChanged()
        {
            EcSlave slave = null;
            MdpSlotViewModel mdpSlot = null;
            // Cleared first so a failed or empty lookup never leaves the previous selection's
            // parameters active.
            _activeParameterModel = null;
            try
            {
                // A selected slave node takes precedence; the slot branch is tried only when no
                // slave node is selected.
                if (OwnerModel.EcMainDialogViewModel.SelectedSlaveTreeNode != null)
                {
                    slave = OwnerModel.EcMainDialogViewModel.SelectedSlaveTreeNode.Slave;
                    if (slave != null)
                    {
                        this._activeParameterModel = VPParameterModelFactory.GeSlaveParameterModel(slave);
                    }
                }
                else if ((mdpSlot = OwnerModel.EcMainDialogViewModel.SelectedMdpSlotTreeNode) != null)
                {
                    this._activeParameterModel = GetParameterModel();
                }

                if (_activeParameterModel != null)
                {
                    RaisePropertyChanged("ConfigurableParameters");
                    return true;
                }

                RaisePropertyChanged("ConfigurableParameters");
            }
            catch (Exception)
            {
                var deviceName = string.Empty;

                _activeParameterModel = null;

                // The name comes from whichever of slave or slot was assigned before the
                // exception; otherwise it stays empty.
                if (slave != null)
                {
                    deviceName = slave.Name ?? string.Empty;
                }
                else if (mdpSlot != null)
                {
                    deviceName = mdpSlot.SlotVm.Name ?? string.Empty;
                }

                new VPSystemException(this,
                    EcLanguageManager.Instance.GetText(3201),
                    String.Format(EcLanguageManager.Instance.GetText(29149), deviceName)).ShowError();
            }

            return false;
        }

        /// <summary>
        /// Finds the slave whose MDP modules contain the selected slot's module entry, then the
        /// configured slot-module pair with the slot's number, and returns null if no pair matches.
        /// First throws when no slave matches, and OnUserSelectionChanged reports that as an error.
        /// </summary>
        private VPDeviceParameterModel GetParameterModel()
        {
            var selectedMdpNode = OwnerModel.EcMainDialogViewModel.SelectedMdpSlotTreeNode;
            var slave = OwnerModel.EthercatDevice.Slaves.First(s => s.MdpData.Modules.Any(m => m.ModuleEntries.Contains(selectedMdpNode.SlotVm.ModuleEntry)));

            var configuredSlotModule = slave.EniSlave.SlaveConfig.Settings.SlotModulePairs.FirstOrDefault(m => m.UsedSlotNumber == selectedMdpNode.SlotVm.Nr);

            return configuredSlotModule == null ? null : VPParameterModelFactory.GetModuleParameterModel(slave, configuredSlotModule);
        }
    }
}
