/*
 * Edits the settings of the group headed by one slave: name, id, pinned process-image offsets and
 * hot-connect identification. The constructor looks up the group once. Every setter writes
 * straight into that shared group object and then pushes it back to the device's group data, so
 * edits reach the device data as they are made, not when OK is pressed. Getters and setters fall
 * back to defaults and do nothing while disposing or when no group was found. IDataErrorInfo
 * reports one validation message, for a zero identification value on a hot-connect group.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using EcCore;
using EcEniEngine;
using EcResources.Logger;

namespace EcViewModel.DialogsVM
{
    public class GroupDialogViewModel : EcViewModel.ViewModelBase, IDataErrorInfo
    {        
        #region Private Properties

        private ICommand _okCommand;
        private ICommand _cancelCommand;       

        private EcSlave Slave { get; set; }
        private EcDeviceCfgGroups.Group GroupSettings { get; set; }
       
        #endregion

        #region Constructor

        public GroupDialogViewModel( EcSlave slave )
        {
            // When the assertion reports true, the constructor stops here and leaves Slave and
            // GroupSettings unset; the null checks in the properties cover that state.
            if (InternalError.AssertArgument(slave != null, "GroupDialogViewModel: slave is null"))
                return;

            DialogTitle = this.LangMan[2323].Text;
            DialogResult = EcViewModel.DialogService.DialogResult.ECancel;
            Slave = slave;
            
            // Null when the slave heads no group, which turns every property into a no-op with
            // default values.
            GroupSettings = this.Slave.Device.GroupsData.GetGroupByHeadSlave(this.Slave);
        }
        #endregion

        protected bool CanOk { get { return true;  } }        
       
        #region Commands

        public ICommand OkCommand
        {
            get { return _okCommand ?? (_okCommand = new RelayCommand(param => Ok(), param=> CanOk)); }
        }

        public ICommand CancelCommand
        {
            get { return _cancelCommand ?? (_cancelCommand = new RelayCommand(param => Cancel(), param => CanClose)); }
        }

        #endregion


        #region Methods

        protected override void OnDispose()
        {
            base.OnDispose();
            _okCommand = null;
			_cancelCommand = null;
        }

        private void Ok()
        {
            DialogResult = DialogService.DialogResult.EOk;
            OnRequestClose();
        }

        private void Cancel()
        {            
            OnRequestClose();
        }

        private void MarkProcessImageAsModified()
        {
            // Called after every accepted change; passes the whole group object back to the
            // device's group data, with the second argument true.
            this.Slave.Device.GroupsData.Update(GroupSettings, true);
        }

        #endregion

        public DialogService.DialogResult DialogResult { get; private set; }
        public string DialogTitle { get; set; }

        public bool PinnedGroup
        {
            get
            {
                if (IsDisposing || GroupSettings is null) return false;
                return GroupSettings.PinGroup;
            }

            set
            {
                if( this.IsDisposing || GroupSettings is null )
                    return;

                if( value == GroupSettings.PinGroup )
                    return;

                GroupSettings.PinGroup = value;
                MarkProcessImageAsModified();
                // An empty property name makes WPF bindings re-read all properties, so the enabled
                // states that depend on this value refresh too.
                this.OnPropertyChanged("");
            }
        }

        public bool IsPinnedGroupEnabled
        {
            get
            {
                // Pinning is offered only when the device layout has no protocol headers and at
                // least one member slave has input or output variables.
                return Slave.Device.IsProcessImageLayoutFeatureSet(EcEniDevice.SettingsProcessImageLayout.EWithProtocolHeaders) == false &&
                        (IsPinnedInputOffsetEnabled || IsPinnedOutputOffsetEnabled);
            }
        }

        
		public bool IsPinnedInputOffsetEnabled
		{
			get { return IsPinnedOffsetEnabled(true); }
		}

        public UInt32 PinnedInputOffset
        {
            get
            {
                if( IsDisposing || GroupSettings is null )
                    return 0;

                return GroupSettings.PdiInOffset;                
            }

            set
            {
                if( IsDisposing || GroupSettings is null )
                    return;

                if( value == GroupSettings.PdiInOffset )
                    return;

                // Unlike the other setters, the two offset setters raise no change notification.
                GroupSettings.PdiInOffset = value;
                MarkProcessImageAsModified();
            }
        }

		public bool IsPinnedOutputOffsetEnabled
		{
            get { return IsPinnedOffsetEnabled(false); }
		}

        public UInt32 PinnedOutputOffset
        {
            get
            {
                if( IsDisposing || GroupSettings is null )
                    return 0;

                return GroupSettings.PdiOutOffset;
            }

            set
            {
                if( IsDisposing || GroupSettings is null )
                    return;

                if( value == GroupSettings.PdiOutOffset )
                    return;

                GroupSettings.PdiOutOffset = value;
                MarkProcessImageAsModified();
            }
        }

        public bool HotConnectGroup
        {
            get
            {
                if (IsDisposing || GroupSettings is null)
                    return false;
                // A group counts as hot-connect exactly when it holds an identification value, so
                // clearing the value turns hot connect off.
                return GroupSettings.HcIdentificationValue.HasValue;
            }

            set
            {
                if (IsDisposing || GroupSettings is null)
                    return;

                if (value == GroupSettings.HcIdentificationValue.HasValue)
                    return;
                // The slave's own identification value wins when present. Convert.ToUInt16 throws
                // when that value is outside 0 to 65535.
                if (Slave.SettingsData.Settings.IdentificationValue != null)
                {
                    if (value == true)
                        GroupSettings.HcIdentificationValue = Convert.ToUInt16(Slave.SettingsData.Settings.IdentificationValue);
                    else
                        GroupSettings.HcIdentificationValue = null;
                }
                else 
                {
                    // Enabling only reaches here when the group had no value, so
                    // IdentificationValue returns 0 and 0 is stored; the indexer then flags it
                    // until the user enters a nonzero value.
                    GroupSettings.HcIdentificationValue = (value == true) ? (ushort?)IdentificationValue : null;                    
                }

                MarkProcessImageAsModified();
                this.OnPropertyChanged("");
            }
        }

        public bool IsHotConnectGroupEnabled
        {
            get
            {
                if (IsDisposing || Slave == null || GroupSettings == null)
                    return false;

                // EbusSlaves must not be member of a HcGroup
                if (Slave.IsInputPortTypeEbus())
                    return false;

                // Floating groups should not be changed! Generated from GroupManager during IO-Mapping.
                if (Slave.Device.GroupsData.IsFloatingHcGroup(GroupSettings))
                    return false;

                return true;
            }
        }

        public string IdentificationOffset
        {
            // always hex, lowest address (usually IP-Core) used for identification scheme is expected
            // to be displayed here:
            get
            {                                
                // Pads to four hex digits, so an address of 304 shows as "0x0130".
                return string.Format("0x{0:X4}",  Slave.SettingsData.Settings.IdentificationAdo);
            }
        }

        public UInt32 IdentificationValue
        {
            get
            {                
                if( IsDisposing || GroupSettings is null || !GroupSettings.HcIdentificationValue.HasValue )
                    return 0;

                return GroupSettings.HcIdentificationValue.Value;
            }

            set
            {
                // Writing is only possible while hot connect is on; otherwise the input is
                // dropped.
                if( IsDisposing || GroupSettings is null || !GroupSettings.HcIdentificationValue.HasValue )
                    return;

                if( value == GroupSettings.HcIdentificationValue.Value )
                    return;

                // In an unchecked context the cast keeps only the low 16 bits, so 70000 would be
                // stored as 4464.
                GroupSettings.HcIdentificationValue = (UInt16)value;
                MarkProcessImageAsModified();
                this.OnPropertyChanged( "IdentificationValue" );
            }
        }

        public string GroupName
        {
            get
            {
                if( IsDisposing || GroupSettings is null )
                    return "";

                return GroupSettings.Name;
            }

            set
            {
                if( IsDisposing || GroupSettings is null )
                    return;

                if( value == GroupSettings.Name )
                    return;

                GroupSettings.Name = value;
                MarkProcessImageAsModified();
                this.OnPropertyChanged( "GroupName" );
            }
        }

        public UInt16 MsuId
        {
            get
            {
                if( IsDisposing || GroupSettings is null )
                    return 0;

                return GroupSettings.MsuId;
            }

            set
            {
                if( IsDisposing || GroupSettings is null )
                    return;

                if( value == GroupSettings.MsuId )
                    return;

                GroupSettings.MsuId = value;
                MarkProcessImageAsModified();
                this.OnPropertyChanged( "MsuId" );
            }
        }

        public string Error
        {
            // Null means there is no object-level error; validation is per property, through the
            // indexer.
            get { return null; }
        }

        public string this[string propertyName]
        {
            get
            {
                // Only IdentificationValue is validated: zero on a hot-connect group yields text
                // 2314, and every other case is valid.
                if (propertyName.Equals("IdentificationValue") &&
                    HotConnectGroup &&
                    IdentificationValue == 0)
                {
                    return LangMan[2314].Text;
                }                    
                return null;
            }
        }        

		private bool IsPinnedOffsetEnabled(bool forInput)
		{
			if (IsDisposing || GroupSettings == null)
				return false;

			// Member ids with no matching slave on the device are skipped.
			var members = new List<EcSlave>();
			foreach(var member in GroupSettings.Members)
			{
				var memberSlave = Slave.Device.Slaves.FirstOrDefault(s => s.UniqueId == member);
				if (memberSlave != null)
				{
					members.Add(memberSlave);
				}
			}

			// Returns true as soon as any member has a variable of the requested direction; a
			// group whose only member has outputs gives false for input and true for output.
			foreach (var slave in members)
			{
				foreach (EcSlaveCfgVariables.Variable variable in slave.VariablesData.Variables)
				{
					if (variable.IsInput == forInput)
						return true;
				}
			}

			return false;
		}

	}
}
