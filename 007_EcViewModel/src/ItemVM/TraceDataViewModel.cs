/*
 * Shows a device's trace-data variables as a list of row view models and, when online, a rolling
 * value chart for the selected row. Offline the rows come from the device's configured trace
 * variables, and New, Edit, Delete and the move methods change that configuration, setting
 * ListSelectionHelper.LastAction first; online the rows are read from the device itself. Update
 * rebuilds the list and is run from activation and from device notifications. On each
 * ECyclicSlower notification, every row's value is read, appended to a 50-entry history kept per
 * row, and the selected row's history is turned into chart points. Each row view model keeps a
 * Parent reference and sends all of its commands through it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;

using EcCore;
using EcEniEngine;

using EcViewModel.DialogService;
using EcViewModel.DialogsVM;
using EcViewModel.TreeVM;

namespace EcViewModel.ItemVM
{
    public class TraceDataViewModel : ViewModelBase
    {
        /// <summary>
        /// Length of each per-row history: histories start as this many zeros and drop their oldest
        /// entry once a new one makes them longer, so the chart always gets 50 samples.
        /// </summary>
        private const ushort CountOfChartEntries = 50;

        /// <summary>
        /// One chart point; X is set only for boolean charts, otherwise it stays 0 and only Y
        /// carries the sample.
        /// </summary>
        public class StatisticElem
        {
            public double X { get; set; }
            public double Y { get; set; }
        };

        private readonly DeviceViewModel _deviceVm;
        private readonly EcDevice _device;

        private ObservableCollection<TraceDataVariableViewModel> _variables;
        private TraceDataVariableViewModel _selectedVariable;
        private ObservableCollection<StatisticElem> _selectedStatistic;
        /// <summary>
        /// One rolling history per row, in the same order as Variables; replaced on every online
        /// Update with one zero-filled history per row.
        /// </summary>
        private ObservableCollection<double>[] _statistic;
        private bool _isBooleanChart;

        /// <summary>
        /// Set at construction and when a list-changing notification arrives while this view is not
        /// active; OnActivation clears it and runs the deferred Update.
        /// </summary>
        private bool _isRefreshPending;
        private RelayCommand _newCommand;

        public ListSelectionHelper ListSelectionHelper { get; private set; }

        public ObservableCollection<TraceDataVariableViewModel> Variables
        {
            get { return _variables; }
            set
            {
                if (_variables != value)
                {
                    _variables = value;
                    OnPropertyChanged("Variables");
                }
            }
        }

        public TraceDataVariableViewModel SelectedVariable
        {
            get { return _selectedVariable; }
            set
            {
                if (_selectedVariable != value)
                {
                    _selectedVariable = value;
                    OnPropertyChanged("SelectedVariable");
                }
            }
        }

        public ObservableCollection<StatisticElem> Statistic
        {
            get { return _selectedStatistic; }
            set
            {
                if (_selectedStatistic != value)
                {
                    _selectedStatistic = value;
                    OnPropertyChanged("Statistic");
                }
            }
        }

        /// <summary>
        /// Any operation mode other than EConfig counts as online; while disposing this is false
        /// without reading _deviceVm.
        /// </summary>
        public bool Online { get { return !IsDisposing && _deviceVm.MainDialogVm.CurrOpMode != OperationMode.EConfig; } }

        public bool Expert { get { return !IsDisposing && _deviceVm.MainDialogVm.IsExpertModeOn; } }

        public Visibility IsEditVariablesVisible { get { return Online ? Visibility.Collapsed : Visibility.Visible; } }

        public bool IsBooleanChart
        { 
            get { return _isBooleanChart; }
            set
            {
                if(_isBooleanChart != value)
                {
                    _isBooleanChart = value;
                    OnPropertyChanged("IsBooleanChart");
                }
            }
        }

        /// <summary>
        /// False whenever the device's ShowVariableChart feature is off; otherwise the same as
        /// Online.
        /// </summary>
        public bool IsChart { get { return !_deviceVm.Device.Emi.FeaturesGrp["ShowVariableChart"].GetAsBoolean() ? false : Online; } }

        public bool CanNew { get { return true; } }

        /// <summary>
        /// Two localized texts: index 0 is text 20015, index 1 is text 20016.
        /// </summary>
        public List<String> BoolEnumValues { get; set; }

        /// <summary>
        /// Data type and count from the last dialog closed with OK; New and Edit use them to
        /// prefill the dialog.
        /// </summary>
        public EcEniSlaveCoe.OdDataType LastSelectedDatatype { get; set; }
        public UInt32 LastSelectedCount { get; set; }

        /// <summary>
        /// Only the selection helper and BoolEnumValues are set here; _deviceVm, _device, the
        /// histories and Variables stay null.
        /// </summary>
        public TraceDataViewModel() : base()
        {
            ListSelectionHelper = new ListSelectionHelper() { SupportUpdateListSelection = true };
            BoolEnumValues = new List<String>() { LangMan[20015].Text, LangMan[20016].Text };
        }

        /// <summary>
        /// A single zero-filled history gives Statistic 50 zero points before the first Update; the
        /// pending flag makes the first activation build the list.
        /// </summary>
        public TraceDataViewModel(DeviceViewModel deviceVm) : base()
        {
            ListSelectionHelper = new ListSelectionHelper() { SupportUpdateListSelection = true };
            BoolEnumValues = new List<String>() { LangMan[20015].Text, LangMan[20016].Text };
            _deviceVm = deviceVm;
            _device = deviceVm.Device.Device;
            CreateEmptyStatistic(1);
            Statistic = CreateStatistic(_statistic[0]);

            Variables = new ObservableCollection<TraceDataVariableViewModel>();
            _isRefreshPending = true;
        }

        /// <summary>
        /// Each row is disposed before the collection is cleared; afterwards Variables is null.
        /// </summary>
        protected override void OnDispose()
        {
            base.OnDispose();

            foreach (TraceDataVariableViewModel tdvm in Variables)
            {
                tdvm.Dispose();
            }
            Variables.Clear();
            Variables = null;
        }

        public ICommand NewCommand
        {
            get
            {
                return _newCommand ??
                  (_newCommand = new RelayCommand(param =>
                  {
                      New();
                  }, param => { return CanNew; }));
            }
        }

        /// <summary>
        /// The new list replaces Variables and the selection only when ListSelectionHelper.Update
        /// reports a change. When online, the histories are reset to zeros with one per row even if
        /// the list is unchanged, so the chart starts over after each Update.
        /// </summary>
        public void Update()
        {
            ObservableCollection<TraceDataVariableViewModel> lst = CreateVariablesList();
            if (ListSelectionHelper.Update(
                Variables as IEnumerable<ListSelectionHelper.IItem>,
                lst as IEnumerable<ListSelectionHelper.IItem>,
                SelectedVariable as ListSelectionHelper.IItem))
            {
                Variables = lst;
                SelectedVariable = ListSelectionHelper.SelectedItem as TraceDataVariableViewModel;
            }

            if (Online)
            {
                CreateEmptyStatistic(Variables.Count);
            }
        }

        /// <summary>
        /// Online, the variables come from EcDeviceDiagTraceData.CreateVariables and their
        /// BitOffset is used as is; offline they are the configured ones, and the absolute offset
        /// is computed. Size is bytes.bits, so BitSize 12 gives "1.4". Offset pads the direction to
        /// 4 and the byte to 10 characters, so input offset 83 gives "  IN :        10.3". A row is
        /// editable only when the LockVariables feature is off and the variable is an output.
        /// </summary>
        public ObservableCollection<TraceDataVariableViewModel> CreateVariablesList()
        {
            ReadOnlyCollection<EcDeviceCfgTraceData.Variable> varlist = Online
                ? EcDeviceDiagTraceData.CreateVariables(_device)
                : _device.TraceData.Variables.AsReadOnly();

            ObservableCollection<TraceDataVariableViewModel> variables = new ObservableCollection<TraceDataVariableViewModel>();
            foreach (EcDeviceCfgTraceData.Variable variable in varlist)
            {
                UInt32 offset = Online ? variable.BitOffset : EcDeviceCfgTraceData.CalcAbsoluteBitOffsetOfVariable(_device, variable);

                variables.Add(new TraceDataVariableViewModel
                {
                    Parent = this,
                    Variable = variable,
                    Name = variable.Name,
                    Datatype = variable.DataType,
                    Size = (variable.BitSize / 8) + "." + (variable.BitSize % 8),
                    Offset = String.Format("{0,4} :{1,10}.{2:0}", variable.IsInput ? "IN" : "OUT", (offset / 8), (offset % 8)),
                    IsEditable = !_deviceVm.Device.Emi.FeaturesGrp["LockVariables"].GetAsBoolean() && !variable.IsInput,
                    Value = "0",
                    ValueToWrite = "0"
                });
            }
            return variables;
        }

        /// <summary>
        /// Replaces the whole array instead of clearing it; count 0 gives an empty array, so the
        /// cyclic loop records no samples.
        /// </summary>
        private void CreateEmptyStatistic(int count)
        {
            ObservableCollection<double>[] dataList = new ObservableCollection<double>[count];
            for (int i = 0; i < dataList.Length; i++)
            {
                dataList[i] = new ObservableCollection<double>();
                for (int j = 0; j < CountOfChartEntries; j++)
                {
                    dataList[i].Add(0);
                }
            }
            _statistic = dataList;
        }

        /// <summary>
        /// Without conversion each sample becomes a point with only Y set. With conversion, X
        /// counts the samples, and a change of value adds an extra point at the previous X, which
        /// makes steps: 0,0,1,1 gives (0,0),(1,0),(1,1),(2,1),(3,1). The -1 start value marks that
        /// there is no previous sample, so a sample of -1 is handled the same way.
        /// </summary>
        private static ObservableCollection<StatisticElem> CreateStatistic(IEnumerable<double> data, bool convertToBoolean = false)
        {
            ObservableCollection<StatisticElem> statistic = new ObservableCollection<StatisticElem>();
            if(convertToBoolean)
            {
                int cnt = 0;
                double lvalue = -1;
                foreach (double value in data)
                {
                    if(lvalue != -1 && lvalue != value)
                    {
                        statistic.Add(new StatisticElem { Y = value, X = cnt - 1});
                    }
                    statistic.Add(new StatisticElem { Y = value, X = cnt++ });
                    lvalue = value;
                }
            }
            else
                foreach (double value in data)
                {
                    statistic.Add(new StatisticElem { Y = value });
                }

            return statistic;
        }

        /// <summary>
        /// Tries candidate names in order and keeps those no configured variable has (exact,
        /// case-sensitive match), returning once it has count names; the loop only ends through
        /// that return. With count 0 the bare prefix is tried first and one name is still returned.
        /// With count 2 and existing "Var 0" and "Var 2", the result is "Var 1" and "Var 3".
        /// </summary>
        public String[] GenerateNewVariableNames(String namePrefix, UInt32 count)
        {
            List<String> names = new List<String>();
            for (int i = 0;; i++)
            {
                String name = (i == 0 && count == 0) ? namePrefix : String.Format(namePrefix + " {0}", i);
                if (!_device.TraceData.Variables.Any(e => { return e.Name != null && e.Name.Equals(name); }))
                {
                    names.Add(name);
                    if (names.Count >= count)
                    {
                        return names.ToArray();
                    }
                }
            }
        }

        public EcSlave GetSlave()
        {
            return null;
        }

        /// <summary>
        /// Opens the variable dialog prefilled with the last type and count, and does nothing
        /// unless the user confirms with OK.
        /// </summary>
        public void New()
        {
            TraceVariableEditDialogViewModel dlgvm = new TraceVariableEditDialogViewModel()
            {
                Name = "Unknown"
            };
            if (LastSelectedDatatype != null)
            {
                dlgvm.SelectDataTypeByName(LastSelectedDatatype.Name);
            }
            if (LastSelectedCount > 0)
            {
                dlgvm.Count = LastSelectedCount;
            }

            ServiceLocator.Resolve<IDialogService>().ShowDialog(_deviceVm.MainDialogVm, dlgvm);

            if (dlgvm.DialogResult != DialogResult.EOk)
            {
                return;
            }
            LastSelectedDatatype = dlgvm.SelectedDatatype;
            LastSelectedCount = dlgvm.Count;

            // One variable is added per generated name, so a dialog count of 0 still adds one
            // variable. Each BitOffset is the largest existing BitOffset plus 1, or 0 for an empty
            // list, and is worked out again for each variable added: with a largest offset of 7
            // and two names, the expected offsets are 8 and 9.
            foreach (String vname in GenerateNewVariableNames(LangMan[1260].Text, dlgvm.Count))
            {
                ListSelectionHelper.LastAction = ListSelectionHelper.ELastAction.EAddedItem;
                _device.TraceData.AddVariable(new EcDeviceCfgTraceData.Variable() {
                    Name = vname,
                    BitOffset = (_device.TraceData.Variables.Count > 0 ? _device.TraceData.Variables.Max((s => { return s.BitOffset; })) + 1 : 0),
                    BitSize = dlgvm.SelectedDatatype.BitSize,
                    DataType = dlgvm.SelectedDatatype.Name
                });
            }
        }

        public bool CanEdit(EcDeviceCfgTraceData.Variable variable)
        {
            return variable != null;
        }

        public bool CanDelete(EcDeviceCfgTraceData.Variable variable)
        {
            return variable != null;
        }

        /// <summary>
        /// The dialog is first prefilled from the remembered type and count, and then the
        /// variable's own data type overrides the selection; if several types match, the last one
        /// wins.
        /// </summary>
        public void Edit(TraceDataVariableViewModel vvm)
        {
            if (CanEdit(vvm.Variable) == false)
            {
                return;
            }

            TraceVariableEditDialogViewModel dlgvm = new TraceVariableEditDialogViewModel()
            {
                Name = vvm.Name,
                EditMode = true,
            };
            if (LastSelectedDatatype != null)
            {
                dlgvm.SelectDataTypeByName(LastSelectedDatatype.Name);
            }
            if (LastSelectedCount > 0)
            {
                dlgvm.Count = LastSelectedCount;
            }
            foreach(EcEniSlaveCoe.OdDataType type in dlgvm.Datatypes)
            {
                if(type.Name.Equals(vvm.Variable.DataType))
                {
                    dlgvm.SelectedDatatype = type;
                }
            }
            ServiceLocator.Resolve<IDialogService>().ShowDialog(_deviceVm.MainDialogVm, dlgvm);

            if (dlgvm.DialogResult != DialogResult.EOk)
            {
                return;
            }
            // Only the name is written back to the variable; the confirmed type and count are only
            // remembered for later dialogs.
            LastSelectedDatatype = dlgvm.SelectedDatatype;
            LastSelectedCount = dlgvm.Count;

            vvm.Variable.Name = dlgvm.Name;

            _device.TraceData.EditVariable(vvm.Variable);
        }

        /// <summary>
        /// Only a Yes answer removes the variable; No and Cancel leave it. LastAction is set just
        /// before the removal.
        /// </summary>
        public void Delete(EcDeviceCfgTraceData.Variable variable)
        {
            if (ServiceLocator.Resolve<IDialogService>().ShowMessageBox(_deviceVm.MainDialogVm,
                    LangMan[1224].Text,
                    EcDefaultSettings.ProductName,
                    MessageBoxButton.YesNoCancel, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                ListSelectionHelper.LastAction = ListSelectionHelper.ELastAction.EDeletedItem;
                _device.TraceData.RemoveVariable(variable);
            }
        }

        /// <summary>
        /// The null check is borrowed from CanDelete; the configuration then decides whether the
        /// step stays in range.
        /// </summary>
        public bool CanMove(EcDeviceCfgTraceData.Variable variable, Int32 step)
        {
            if (!CanDelete(variable))
            {
                return false;
            }

            return _device.TraceData.CanMoveVariable(variable, step);
        }

        /// <summary>
        /// Step -1 moves the variable one place toward the start; MoveDown uses +1.
        /// </summary>
        public void MoveUp(EcDeviceCfgTraceData.Variable variable)
        {
            ListSelectionHelper.LastAction = ListSelectionHelper.ELastAction.EMovedItem;
            _device.TraceData.MoveVariable2(variable, -1);
        }

        public void MoveDown(EcDeviceCfgTraceData.Variable variable)
        {
            ListSelectionHelper.LastAction = ListSelectionHelper.ELastAction.EMovedItem;
            _device.TraceData.MoveVariable2(variable, +1);
        }

        /// <summary>
        /// Runs the Update that was deferred while the view was inactive, and only once per pending
        /// flag.
        /// </summary>
        public override void OnActivation()
        {
            if (_isRefreshPending)
            {
                _isRefreshPending = false;
                Update();
            }
        }

        /// <summary>
        /// Nothing happens without a main dialog. Adding a slave or changing the trace-data tab
        /// always refreshes; a tree update or a change of the variables tab refreshes only when
        /// this view is active, and otherwise defers the refresh to activation.
        /// </summary>
        public override void OnGenericDeviceNotification(NotificationCode code, Object data, String msg)
        {
            if (_deviceVm.MainDialogVm == null)
            {
                return;
            }

            switch (code)
            {
                case NotificationCode.EOnAddSlave:
                case NotificationCode.EOnTraceDataTabChanged:
                    Update();
                    break;

                case NotificationCode.EOnUpdateTree:
                case NotificationCode.EOnVariablesTabChanged:
                    if (_deviceVm.MainDialogVm.IsActiveView(this))
                    {
                        Update();
                    }
                    else
                    {
                        _isRefreshPending = true;
                    }
                    break;

                case NotificationCode.ECyclicSlower:
                    // Samples only while online, when histories exist and this view is active, so
                    // inactive views keep their old chart.
                    if (Online && _statistic != null && _deviceVm.MainDialogVm.IsActiveView(this))
                    {
                        int index = 0;
                        foreach (TraceDataVariableViewModel tdvm in Variables)
                        {
                            EcDeviceDiagTraceData trace = EcDeviceDiagTraceData.Create(_device);
                            tdvm.Value = trace.ReadValue(tdvm.Variable);

                            // A row that has focus keeps its ValueToWrite, so text being typed is
                            // not replaced by the value read from the device.
                            if (!tdvm.HasFocus && !tdvm.Value.Equals(tdvm.ValueToWrite))
                            {
                                tdvm.ValueToWrite = tdvm.Value;
                            }

                            // Histories are sized at the last online Update, so rows past that
                            // count are read but not recorded.
                            if (_statistic != null && index < _statistic.Length)
                            {
                                double value;
                                // A value that does not parse is recorded as 0, because TryParse
                                // sets the out value to 0 on failure; booleans arrive as "1" or
                                // "0" from ValueAsString.
                                Double.TryParse(tdvm.ValueAsString, out value);
                                _statistic[index].Add(value);
                                if (_statistic[index].Count > CountOfChartEntries)
                                {
                                    _statistic[index].RemoveAt(0);
                                }
                            }
                            ++index;
                        }

                        // update statistic
                        for (int i = 0; i < _variables.Count; i++)
                        {
                            // Finds the selected row's index to choose its history; with no
                            // selection, Statistic keeps its old points.
                            if (_variables[i] == _selectedVariable)
                            {
                                if (_statistic == null || _statistic.Length <= i)
                                {
                                    break;
                                }
                                // A BOOL row gets the step-shaped points, and IsBooleanChart tells
                                // the view which chart form to use.
                                if(_selectedVariable.Datatype.Equals("BOOL"))
                                {
                                    Statistic = CreateStatistic(_statistic[i], true);
                                    IsBooleanChart = true;
                                } else
                                {
                                    Statistic = CreateStatistic(_statistic[i]);
                                    IsBooleanChart = false;
                                }
                                break;
                            }
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// On failure, master error 1229 is shown and false is returned, so the row's Update leaves
        /// Value unchanged.
        /// </summary>
        public bool WriteItemValueAsObj(TraceDataVariableViewModel variable, Object newObject)
        {
            if (EcDeviceDiagTraceData.Create(_device).WriteValue(variable.Variable, newObject) == false)
            {
                _deviceVm.ShowMasterError(1229);
                return false;
            }
            return true;
        }
    }


    /// <summary>
    /// One row of the trace-data list. Parent must be set before any command or Can property is
    /// used, because they all call it; CreateVariablesList sets it.
    /// </summary>
    public class TraceDataVariableViewModel : ViewModelBase, ListSelectionHelper.IItem
    {
        private Object _value;
        private Object _valueToWrite;

        private RelayCommand _updateCommand;
        private RelayCommand _moveUpCommand;
        private RelayCommand _moveDownCommand;
        private RelayCommand _editCommand;
        private RelayCommand _deleteCommand;

        public ICommand UpdateCommand
        {
            get
            {
                return _updateCommand ??
                  (_updateCommand = new RelayCommand(param =>
                  {
                      Update();
                  }, param => { return CanUpdate; }));
            }
        }

        public ICommand MoveUpCommand
        {
            get
            {
                return _moveUpCommand ??
                  (_moveUpCommand = new RelayCommand(param =>
                  {
                      MoveUp();
                  }, param => { return CanMoveUp; }));
            }
        }

        public ICommand MoveDownCommand
        {
            get
            {
                return _moveDownCommand ??
                  (_moveDownCommand = new RelayCommand(param =>
                  {
                      MoveDown();
                  }, param => { return CanMoveDown; }));
            }
        }

        public ICommand EditCommand
        {
            get
            {
                return _editCommand ??
                  (_editCommand = new RelayCommand(param =>
                  {
                      Edit();
                  }, param => { return CanEdit; }));
            }
        }

        public ICommand DeleteCommand
        {
            get
            {
                return _deleteCommand ??
                  (_deleteCommand = new RelayCommand(param =>
                  {
                      Delete();
                  }, param => { return CanDelete; }));
            }
        }

        /// <summary>
        /// Offline, Update opens the edit dialog, so it follows CanEdit; online it writes to the
        /// device, so only editable rows allow it.
        /// </summary>
        public bool CanUpdate { get { return !Parent.Online ? CanEdit : IsEditable; } }

        public bool CanMoveUp { get { return Parent.CanMove(Variable, -1); } }

        public bool CanMoveDown { get { return Parent.CanMove(Variable, +1); } }

        public bool CanEdit { get { return Parent.CanEdit(Variable); } }

        public bool CanDelete { get { return Parent.CanDelete(Variable); } }

        public TraceDataViewModel Parent { get; set; }
        public EcDeviceCfgTraceData.Variable Variable { get; set; }
        public String Name { get; set; }
        public String Datatype { get; set; }
        public String Size { get; set; }
        public String Offset { get; set; }
        public bool IsEditable { get; set; }
        /// <summary>
        /// While true, cyclic refreshes leave ValueToWrite untouched.
        /// </summary>
        public bool HasFocus { get; set; }
        public Object Value
        { 
            get { return _value; }
            // The comparison is by reference because the field is typed object. ValueAsString is
            // also announced because it is derived from Value.
            set { if (_value != value) { _value = value; OnPropertyChanged("Value"); OnPropertyChanged("ValueAsString"); } }
        }

        /// <summary>
        /// Null gives "0" and booleans give "1" or "0", so every value can be parsed as a number
        /// for the chart history.
        /// </summary>
        public String ValueAsString
        {
            get
            {
                String v = "0";
                if (Value != null)
                {
                    if(Value is bool)
                    {
                        v = ((bool)Value)?"1":"0";
                    } else
                    {
                        v = Value.ToString();
                    }
                } 
                return v;
            }
        }

        public Object ValueToWrite
        {
            get { return _valueToWrite; }
            set { if (_valueToWrite != value) { _valueToWrite = value; OnPropertyChanged("ValueToWrite"); } }
        }

        /// <summary>
        /// The selection key is the BitOffset padded to four digits, so 7 gives "0007"; offsets of
        /// 10000 or more give more digits.
        /// </summary>
        public String ToListSelectionItem()
        {
            return String.Format("{0:D4}", Variable.BitOffset);
        }

        public void UpdateListSelectionItem(ListSelectionHelper.IItem item)
        {
            ListSelectionHelper.CopyItemProperties(item, this);
        }

        /// <summary>
        /// Online, ValueToWrite is written to the device and copied into Value only on success.
        /// ValueToWrite is announced either way, so a bound editor reads it again. Offline, the
        /// edit dialog opens instead.
        /// </summary>
        private void Update()
        {
            if (Parent.Online)
            {
                if (Parent.WriteItemValueAsObj(this, ValueToWrite))
                {
                    Value = ValueToWrite;
                }
                OnPropertyChanged("ValueToWrite");
            }
            else
            {
                Edit();
            }
        }

        private void MoveUp()
        {
            Parent.MoveUp(Variable);
        }

        private void MoveDown()
        {
            Parent.MoveDown(Variable);
        }

        private void Edit()
        {
            Parent.Edit(this);
        }

        private void Delete()
        {
            Parent.Delete(Variable);
        }
    }
}
