using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using EcCore;
using EcViewModel.DialogService;
using EcViewModel.DialogsVM;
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
        private VariableViewModel _selectedVariable;
        /// <summary>
        /// Starts true so the first activation builds the list; Variables stays null until then.
        /// </summary>
        private bool _isRefreshPending = true;
        private RelayCommand _editCommand, _addAliasCommand;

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

        public VariableViewModel SelectedVariable
        {
            get { return _selectedVariable; }
            set
            {
                _selectedVariable = value;
                OnPropertyChanged("SelectedVariable");
            }
        }

        /// <summary>
        /// Renames the selected variable (VariableEditDialog).
        /// </summary>
        public ICommand EditCommand
        {
            get { return _editCommand ?? (_editCommand = new RelayCommand(param => Edit(), param => CanEdit)); }
        }

        /// <summary>
        /// Adds an alias to the selected variable (AliasEditDialog).
        /// </summary>
        public ICommand AddAliasCommand
        {
            get { return _addAliasCommand ?? (_addAliasCommand = new RelayCommand(param => AddAlias(), param => CanEdit)); }
        }

        /// <summary>
        /// Offline, a variable of a PDO entry can be renamed and get aliases.
        /// </summary>
        private bool CanEdit
        {
            // Edit and AddAlias use SelectedVariable and its PdoEntry without further checks, so
            // they depend on this condition. Online nothing can be edited.
            get { return !_online && SelectedVariable != null && SelectedVariable.ProcessVariable.PdoEntry != null; }
        }

        private void Edit()
        {
            var variable = SelectedVariable.ProcessVariable;
            var emi = variable.Slave.Device.Emi;
            // The EMI option decides whether the full or the short name is edited; WriteName gets
            // the same flag so it knows which form it receives.
            bool completeName = emi.MasterGrp["EditCompleteVariableName"].GetAsBoolean(EcEmiProperty.EObject.EValue);
            string name = completeName ? variable.FullName : variable.Name;
            var dialogVm = new VariableEditDialogViewModel(variable.Slave)
            {
                EditMode = true,
                ShowCreateAsArray = false,
                ShowComments = emi.FeaturesGrp["ShowVariableComments"].GetAsBoolean(EcEmiProperty.EObject.EValue),
                Name = name,
                Comment = variable.Comment
            };
            // Only rename and comment are offered, but the data type is selected so the dialog
            // shows the current one.
            dialogVm.SelectDataTypeByName(variable.DataType);
            ServiceLocator.Resolve<IDialogService>().ShowDialog(_deviceVm.MainDialogVm, dialogVm);
            if (dialogVm.DialogResult != DialogResult.EOk)
            {
                return;
            }
            // The name is written only if it differs from the form the dialog started with.
            if (dialogVm.Name != name)
            {
                variable.Slave.VariablesData.WriteName(variable, dialogVm.Name, completeName);
            }
            // The comment is only written when the dialog showed the comment field.
            if (dialogVm.ShowComments && dialogVm.Comment != variable.Comment)
            {
                variable.Slave.VariablesData.WriteComment(variable, dialogVm.Comment);
            }
        }

        private void AddAlias()
        {
            var variable = SelectedVariable.ProcessVariable;
            // The alias dialog starts with the variable's full name.
            var dialogVm = new AliasEditDialogViewModel(variable.Slave) { Name = variable.FullName };
            ServiceLocator.Resolve<IDialogService>().ShowDialog(_deviceVm.MainDialogVm, dialogVm);
            if (dialogVm.DialogResult == DialogResult.EOk)
            {
                variable.Slave.VariablesData.AddAlias(variable.Pdo, variable.PdoEntry, dialogVm.NewOffset, dialogVm.NewName, dialogVm.SelectedDatatype);
            }
        }

        public override void OnActivation()
        {
            // A refresh deferred while the view was hidden runs once, on the next activation.
            if (_isRefreshPending)
            {
                _isRefreshPending = false;
                Update();
            }
        }

        public override void OnGenericDeviceNotification(NotificationCode code, object data, string msg)
        {
            // The cyclic notification only re-reads values of the existing list, never rebuilds
            // it, and only online and while this view is shown.
            if (code == NotificationCode.ECyclicSlower)
            {
                // Online the values of the shown list follow the process image.
                if (_online && Variables != null && _deviceVm.MainDialogVm != null && _deviceVm.MainDialogVm.IsActiveView(this))
                {
                    foreach (var variable in Variables)
                    {
                        variable.ReadValue();
                    }
                }
                return;
            }
            // Only tree and variables tab changes rebuild the list; all other codes are ignored.
            if (code != NotificationCode.EOnUpdateTree && code != NotificationCode.EOnVariablesTabChanged)
            {
                return;
            }
            // A hidden view, or one without a main dialog, is marked pending and rebuilt when
            // activated.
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
            // Precedence is slot, then slave, then all slaves of the device.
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
            // The list is replaced, not updated, so bindings get one change notification.
            Variables = new ObservableCollection<VariableViewModel>(variables.Select(v => new VariableViewModel(v, _online)));
        }

        private IEnumerable<EcSlaveCfgVariables.Variable> ReadVariables(EcSlave slave)
        {
            // A null result becomes an empty sequence, so Update's SelectMany and Select never see
            // null.
            return (_online ? EcSlaveDiagVariables.CreateVariables(slave) : slave.VariablesData.Variables) ?? Enumerable.Empty<EcSlaveCfgVariables.Variable>();
        }
    }
}
