using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using EcCore;
using EcViewModel.TreeVM;

namespace EcViewModel.ItemVM
{
    /// <summary>
    /// ViewModel class for the process variables of a device, a slave or an MDP slot; online
    /// lists the variables read from the running slaves (watchlist), offline the configured ones.
    /// </summary>
    public class VariablesViewModel : ViewModelBase
    {
        private readonly DeviceViewModel _deviceVm;
        private readonly EcSlave _slave;
        private readonly MdpSlotViewModel _slotVm;
        private readonly bool _online;
        private ObservableCollection<VariableViewModel> _variables;
        private bool _isRefreshPending = true;

        public VariablesViewModel(DeviceViewModel deviceVm, bool online = false)
            : this(deviceVm, null, null, online)
        {
        }

        public VariablesViewModel(DeviceViewModel deviceVm, EcSlave slave, MdpSlotViewModel slotVm, bool online = false)
        {
            _deviceVm = deviceVm;
            _slave = slave;
            _slotVm = slotVm;
            _online = online;
        }

        public ObservableCollection<VariableViewModel> Variables
        {
            get { return _variables; }
            private set
            {
                _variables = value;
                OnPropertyChanged("Variables");
            }
        }

        public override void OnActivation()
        {
            if (_isRefreshPending)
            {
                _isRefreshPending = false;
                Update();
            }
        }

        public override void OnGenericDeviceNotification(NotificationCode code, object data, string msg)
        {
            if (code != NotificationCode.EOnUpdateTree && code != NotificationCode.EOnVariablesTabChanged)
            {
                return;
            }
            if (_deviceVm.MainDialogVm != null && _deviceVm.MainDialogVm.IsActiveView(this))
            {
                Update();
            }
            else
            {
                _isRefreshPending = true;
            }
        }

        /// <summary>
        /// Builds the variable list of the slot, the slave or all slaves of the device.
        /// </summary>
        public void Update()
        {
            IEnumerable<EcSlaveCfgVariables.Variable> variables;
            if (_slotVm != null)
            {
                variables = _slotVm.ParentVm.Slave.MdpData.GetProcessVariables(_slotVm.SlotVm, _online);
            }
            else if (_slave != null)
            {
                variables = ReadVariables(_slave);
            }
            else
            {
                variables = _deviceVm.Device.Device.Slaves.SelectMany(ReadVariables);
            }
            Variables = new ObservableCollection<VariableViewModel>(variables.Select(v => new VariableViewModel(v)));
        }

        private IEnumerable<EcSlaveCfgVariables.Variable> ReadVariables(EcSlave slave)
        {
            return (_online ? EcSlaveDiagVariables.CreateVariables(slave) : slave.VariablesData.Variables) ?? Enumerable.Empty<EcSlaveCfgVariables.Variable>();
        }
    }
}
