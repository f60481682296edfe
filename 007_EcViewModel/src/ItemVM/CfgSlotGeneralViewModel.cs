/*
 * Exposes one modular-device slot for display: the slot name and number, the assigned module's
 * name, type, class and identifier, vendor and ESI text taken from the parent slave's "General"
 * view model, and an editable custom module name. The constructor loads the custom name from the
 * parent slave's MdpData and marks a refresh as pending, so the first activation raises change
 * notifications for the slot- and module-dependent properties. Tab-change and tree-update
 * notifications refresh at once when this view is active and otherwise wait for the next
 * activation. Disposal clears both references, so the getters fall back to empty strings or false.
 */
namespace EcViewModel.ItemVM
{
    using EcCore;
    using System;
    using System.Linq;
    using System.Windows;

    public class CfgSlotGeneralViewModel : ViewModelBase
    {
        /// <summary>
        /// Set by the constructor and by notifications that arrive while the view is inactive.
        /// OnActivation consumes it, so a hidden view is updated once, when it is shown.
        /// </summary>
        bool _isRefreshPending;
        /// <summary>
        /// Cached custom name. The getter hides it while no module is assigned, but the field keeps
        /// its value.
        /// </summary>
        string _customModuleName;

        public EcCore.EcSlaveCfgMdp.Slot SlotVm { get; private set; }
        public EcViewModel.TreeVM.MdpSlaveViewModel ParentVm { get; private set; }

        public string SlaveVendor
        {
            get
            {
                if (this.ParentVm == null)
                    return "";

                // The as cast yields null when the "General" entry is of another type, and the
                // getter then returns an empty string.
                EcViewModel.ItemVM.CfgSlaveGeneralViewModel p = this.ParentVm.ViewModels["General"] as EcViewModel.ItemVM.CfgSlaveGeneralViewModel;
                if (p == null)
                    return "";

                return p.SlaveVendor;
            }
        }

        public string SlaveEsi
        {
            get
            {
                if (this.ParentVm == null)
                    return "";

                EcViewModel.ItemVM.CfgSlaveGeneralViewModel p = this.ParentVm.ViewModels["General"] as EcViewModel.ItemVM.CfgSlaveGeneralViewModel;
                if (p == null)
                    return "";

                return p.SlaveEsi;
            }
        }

        public string SlotName
        {
            get
            {
                if (this.SlotVm == null)
                    return "";

                string name = this.SlotVm.Name;
                // Cuts at the first colon and skips it plus one more character. For example, "Slot
                // 1: Analog In" becomes "Analog In".
                if (name.IndexOf(':') != -1)
                    return name.Substring(name.IndexOf(':') + 2);
                return name;
            }
        }

        public string SlotNr
        {
            get
            {
                if (this.SlotVm == null)
                    return "";

                // Pads the number to three digits, so Nr 7 gives "007".
                return string.Format("{0:000}", this.SlotVm.Nr);
            }
        }

        public string CustomModuleName
        {
            get 
            {
                if (this.SlotVm == null || !this.SlotVm.IsModuleAssigned)
                    return "";

                return _customModuleName;
            }
            set
            {
                if (this.SlotVm == null)
                    return;

                // Only a real change is written to MdpData and announced, so setting the same
                // value again does nothing.
                if (_customModuleName != value)
                {
                    // Update custom name.
                    this._customModuleName = value;
                    // Writes the new name through to the parent slave's MdpData for this slot. The
                    // false argument is passed as given.
                    this.ParentVm.Slave.MdpData.SetCustomModuleName(this.SlotVm, value, false);
                    OnPropertyChanged("CustomModuleName");
                }
            }
        }

        public bool IsCustomModuleNameEnabled
        {
            get
            {
                if (this.SlotVm == null || !this.SlotVm.IsModuleAssigned)
                    return false;

                return true;
            }
        }

        public string ModuleName
        {
            get
            {
                if (this.SlotVm == null || this.SlotVm.ModuleEntry == null)
                    return "";

                return this.SlotVm.ModuleEntry.ModuleName;
            }
        }

        public string ModuleType
        {
            get
            {
                if (this.SlotVm == null || this.SlotVm.ModuleEntry == null)
                    return "";

                return this.SlotVm.ModuleEntry.ModuleType;
            }
        }

        public string ModuleClass
        {
            get
            {
                if (this.SlotVm == null || this.SlotVm.ModuleEntry == null)
                    return "";

                return this.SlotVm.ModuleEntry.ModuleClass;
            }
        }

        public string ModuleIdent
        {
            get
            {
                if (this.SlotVm == null || this.SlotVm.ModuleEntry == null)
                    return "";

                // The same argument fills both placeholders. For example, an ident of 4096 gives
                // "0x00001000 (4096)".
                return string.Format("0x{0:X8} ({0})", this.SlotVm.ModuleEntry.ModuleIdent);
            }
        }



        public CfgSlotGeneralViewModel(EcViewModel.TreeVM.MdpSlaveViewModel parentVm, EcCore.EcSlaveCfgMdp.Slot slotVm)
        {
            this.ParentVm = parentVm;

            // Keep a reference to the slot.
            this.SlotVm = slotVm;

            // The stored name is read only here. Update only raises notifications, so a name
            // changed elsewhere in MdpData is not reloaded.
            this._customModuleName = this.ParentVm.Slave.MdpData.GetCustomModuleNameOfSlot(this.SlotVm);

            _isRefreshPending = true;
        }

        /// <summary>
        /// Called when [dispose].
        /// </summary>
        protected override void OnDispose()
        {
            // Afterwards the getters return empty values and device notifications return early.
            this.ParentVm = null;
            this.SlotVm = null;

            base.OnDispose();
        }

        /// <summary>
        /// Called when [activated].
        /// Updates the view if a refresh is pending.
        /// </summary>
        public override void OnActivation()
        {
            if (_isRefreshPending)
            {
                // Cleared before updating, so each pending state causes exactly one refresh.
                _isRefreshPending = false;
                this.Update();
            }
        }

        /// <summary>
        /// Called when [generic device notification] from device
        /// </summary>
        /// <param name="code">The code.</param>
        /// <param name="data">The data.</param>
        /// <param name="msg">The message.</param>
        public override void OnGenericDeviceNotification(EcCore.NotificationCode code, object data, string msg)
        {
            if (this.ParentVm == null)
                return;

            // Without a main dialog, the code cannot check whether this view is active, so the
            // notification is dropped and the pending flag is left unchanged.
            if (this.ParentVm.DeviceVm.MainDialogVm == null)
                return;

            if (code == NotificationCode.EOnMdpTabChanged ||
                code == NotificationCode.EOnUpdateTree)
            {
                // Only an inactive view defers the refresh, by setting the flag that OnActivation
                // consumes.
                if (this.ParentVm.DeviceVm.MainDialogVm.IsActiveView(this))
                    this.Update();
                else
                    _isRefreshPending = true;
            }
            
        }
        /// <summary>
        /// Update Info UI
        /// </summary>
        private void Update()
        {
            // Raises every slot- and module-dependent property so the view rereads them.
            OnPropertyChanged("SlotName");
            OnPropertyChanged("ModuleName");
            OnPropertyChanged("ModuleType");
            OnPropertyChanged("ModuleClass");
            OnPropertyChanged("ModuleIdent");
            OnPropertyChanged("IsCustomModuleNameEnabled");
            // Raised together with IsCustomModuleNameEnabled because both getters depend on
            // whether a module is assigned.
            OnPropertyChanged("CustomModuleName");
        }
    }
}
