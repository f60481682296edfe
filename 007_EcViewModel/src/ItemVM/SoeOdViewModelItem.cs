/*
 * Provides one editable row of the SoE dictionary list, bound through UpdateCommand and
 * ResetCommand. Online, Update writes ValueToWrite to the slave through the parent SoeOdViewModel.
 * Offline, Update stores the value as an SoE init command, creating one if needed, and Reset
 * deletes that command. After an offline change the row reloads its display values and bold state
 * from the helper methods. Each offline change sets the parent's ChangedItemValues flag, so the
 * parent's next notification or merge leaves the rows alone.
 */
using EcCore;
using System;
using System.Collections.Generic;
using EcViewModel.DialogsVM;
using EcViewModel.TreeVM;
using System.Collections;
using System.Windows;
using System.Windows.Input;

namespace EcViewModel.ItemVM
{
    public class SoeOdViewModelItemBase : ViewModelBase
    {
        protected DeviceViewModel DeviceVm;
        protected SoeOdViewModel Parent;

        private RelayCommand _updateCommand;
        public ICommand UpdateCommand
        {
            get
            {
                // Created on first use, so a single command instance is handed to bindings.
                return _updateCommand
                       ?? (_updateCommand =
                           new RelayCommand(
                               (param) => { Update(); }, (param) => CanUpdate));
            }
        }

        private RelayCommand _resetCommand;
        public ICommand ResetCommand
        {
            get
            {
                return _resetCommand
                       ?? (_resetCommand =
                           new RelayCommand(
                               (param) => { Reset(); }, (param) => CanReset));
            }
        }

        public string Name { set; get; }
        public object Value { set; get; }
        public byte Chn { set; get; }
        public IEnumerable EnumValues { set; get; }
        public bool Online { set; get; }
        public object SoeEntry { set; get; }
        /// <summary>
        /// Non-null only when SoeEntry came from the configuration (offline rows). SoeOdEntryDiag
        /// is non-null only for live rows.
        /// </summary>
        public EcSlaveCfgSoe.OdEntry SoeOdEntry { get { return SoeEntry as EcSlaveCfgSoe.OdEntry; } }
        public EcSlaveDiagSoe.OdEntry SoeOdEntryDiag { get { return SoeEntry as EcSlaveDiagSoe.OdEntry; } }
        public EcEtherCatState State { set; get; }

        private string _valueAsString;
        public string ValueAsString
        {
            get { return _valueAsString; }
            set
            {
                if (_valueAsString != value)
                {
                    _valueAsString = value;
                    OnPropertyChanged("ValueAsString");
                }
            }
        }

        public class MyEnum
        {
            public string Name { get; set; }
            public uint Value { get; set; }
            public override string ToString()
            {
                return Name;
            }
        }

        private object _valueToWrite;
        public object ValueToWrite
        {
            get { return _valueToWrite; }
            set
            {
                // Values are compared as object references, so assigning a newly boxed equal
                // number still raises PropertyChanged.
                if (_valueToWrite != value)
                {
                    _valueToWrite = value;
                    OnPropertyChanged("ValueToWrite");
                }
            }
        }

        private FontWeight _fontWeight;
        public FontWeight FontWeight
        {
            get { return _fontWeight; }
            set
            {
                if (_fontWeight != value)
                {
                    _fontWeight = value;
                    OnPropertyChanged("FontWeight");
                }
            }
        }

        /// <summary>
        /// Online rows have no configuration entry, so the search returns null and editing is
        /// allowed. Offline, an existing init command must be editable.
        /// </summary>
        public bool CanUpdate
        {
            get
            {
                var initCmdViewModel = Parent.SearchInitCommand(SoeOdEntry);
                if (initCmdViewModel == null)
                    return true;
                if (initCmdViewModel.IsEditable)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Reset needs both an allowed edit and an init command whose value converts back through
        /// the entry, which is the same test that makes the row bold.
        /// </summary>
        public bool CanReset
        {
            get
            {
                var entry = SoeOdViewModelSoeOdTypeHelper.ConvertSoeOdEntryToModified(SoeOdEntry, Parent.SearchInitCommand(SoeOdEntry));
                if (CanUpdate && entry)
                    return true;
                return false;
            }
        }

        public SoeOdViewModelItemBase(DeviceViewModel deviceVm, SoeOdViewModel parent)
        {
            DeviceVm = deviceVm;
            Parent = parent;
        }

        private void Update() 
        {
            if (Online)
            {
                Mouse.OverrideCursor = Cursors.Wait;
                uint errorCode;
                string errorText;
                // The wait cursor covers the synchronous write, and a failure shows message 3612
                // with the slave's error text and code.
                var ret = Parent.UpdateEntryToSlave(Chn, SoeOdEntryDiag, _valueToWrite, out errorCode, out errorText);
                Mouse.OverrideCursor = null;
                if (!ret)
                    DeviceVm.ShowMasterError(3612, errorText, errorCode);
            }
            else
            {
                // Set before the init commands change, so the following notification does not
                // rebuild the rows.
                Parent.ChangedItemValues = true;

                var initCmdViewModel = Parent.SearchInitCommand(SoeOdEntry);
                if (initCmdViewModel == null)
                {
                    initCmdViewModel = Parent.NewInitCommand(SoeOdEntry);
                    Parent.ChangedItemValues = true;
                }

                initCmdViewModel.ValueToWrite = _valueToWrite;
                // The value is handed to the init command item, which then runs its ReturnCommand.
                initCmdViewModel.ReturnCommand.Execute(null);

                // When the stored command holds no value that converts, the command is removed and
                // the default display restored.
                if (!SoeOdViewModelSoeOdTypeHelper.ConvertSoeOdEntryToModified(SoeOdEntry, Parent.SearchInitCommand(SoeOdEntry)))
                {
                    Reset();
                    return;
                }

                Value = SoeOdViewModelSoeOdTypeHelper.ConvertSoeOdEntry(SoeOdEntry, Parent.SearchInitCommand(SoeOdEntry));
                ValueToWrite = SoeOdViewModelSoeOdTypeHelper.ConvertSoeOdEntry(SoeOdEntry, Parent.SearchInitCommand(SoeOdEntry));
                ValueAsString = SoeOdViewModelSoeOdTypeHelper.ConvertSoeOdEntryToString(SoeOdEntry, Parent.SearchInitCommand(SoeOdEntry));
                FontWeight = SoeOdViewModelSoeOdTypeHelper.ConvertSoeOdEntryToFontWeight(SoeOdEntry, Parent.SearchInitCommand(SoeOdEntry));
                // CanReset depends on the new init command state, so bindings must query it again.
                OnPropertyChanged("CanReset");
            }
        }
        /// <summary>
        /// Deletes the init command, then reloads the values from the entry's defaults, since the
        /// search now returns null, and sets normal weight.
        /// </summary>
        private void Reset()
        {
            Parent.ChangedItemValues = true;
            Parent.DeleteInitCommand(SoeOdEntry);
            Value = SoeOdViewModelSoeOdTypeHelper.ConvertSoeOdEntry(SoeOdEntry, Parent.SearchInitCommand(SoeOdEntry));
            ValueToWrite = SoeOdViewModelSoeOdTypeHelper.ConvertSoeOdEntry(SoeOdEntry, Parent.SearchInitCommand(SoeOdEntry));
            ValueAsString = SoeOdViewModelSoeOdTypeHelper.ConvertSoeOdEntryToString(SoeOdEntry, Parent.SearchInitCommand(SoeOdEntry));
            FontWeight = SoeOdViewModelSoeOdTypeHelper.ConvertSoeOdEntryToFontWeight(SoeOdEntry, Parent.SearchInitCommand(SoeOdEntry));
        }

    }

    public class SoeOdViewModelItem : SoeOdViewModelItemBase
    {
        public uint Index { set; get; }
        public string IndexAsString { set; get; }

        /// <summary>
        /// Row defaults: for example, index 32 gives IndexAsString "0x0020". Online and State are
        /// copied from the parent once, when the row is created.
        /// </summary>
        public SoeOdViewModelItem(DeviceViewModel deviceVm, SoeOdViewModel parent, uint index, string name) : base(deviceVm, parent)
        {
            Index = index;
            IndexAsString = string.Format("0x{0:X4}", index);
            Name = name;
            Value = null;
            ValueToWrite = null;
            ValueAsString = "";
            Online = parent.Online;
            State = parent.State;
            SoeEntry = null;
        }
    }
}
