/*
 * Base view model for an object dictionary row that holds the displayed value, the value the user
 * wants to write, and the write and reset commands. Writes take one of two paths. Online, the
 * value is sent straight to the slave through the parent. Offline, it is stored as an init command
 * in the parent, after which Value, ValueToWrite, ValueAsString and FontWeight are recomputed
 * through CoeOdViewModelCoeOdTypeHelper. CanUpdate decides writability from the access flags for
 * the current state, and CanReset additionally needs a pending init command that differs from the
 * entry.
 */
using EcCore;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Input;
using EcEniEngine;
using EcResources;
using EcViewModel.TreeVM;

namespace EcViewModel.ItemVM
{
    public class CoeOdViewModelItemBase : ViewModelBase
    {
        #region Private members

        protected DeviceViewModel DeviceVm;
        protected CoeOdViewModel Parent;
        private string _valueAsString;
        private object _valueToWrite;
        private FontWeight _fontWeight;

        private RelayCommand _updateCommand;
        private RelayCommand _resetCommand;

        #endregion

        #region Commands

        public ICommand UpdateCommand
        {
            get
            {
                // Created once on first access; the can-execute delegate re-reads CanUpdate each
                // time it is queried.
                return _updateCommand ?? (_updateCommand = new RelayCommand(
                           param => this.Update(),
                           param => this.CanUpdate));
            }
        }

        public ICommand ResetCommand
        {
            get
            {
                return _resetCommand ?? (_resetCommand = new RelayCommand(
                           param => this.Reset(),
                           param => this.CanReset));
            }
        }

        #endregion

        #region Public properties

        public string Name { get; set; }
        public object Value { get; set; }
        public string Unit { get; set; }
        public IEnumerable EnumValues { get; set; }
        public bool Online { get; set; }
        public string Flags { get; set; }
        public List<EcEniSlaveCoe.ECoeOdFlags> Flags2 { get; set; }
        public string TypeAsString { get; set; }
        public object CoeEntry { get; set; }
        public EcEtherCatState State { get; set; }
        /// <summary>
        /// CoeEntry may hold a configuration or a diagnosis sub entry, and each of these views
        /// returns null for the other kind; the offline path uses the configuration view, while the
        /// online write uses the diagnosis view.
        /// </summary>
        public EcSlaveCfgCoe.OdSubEntry CoeOdEntry => CoeEntry as EcSlaveCfgCoe.OdSubEntry;
        public EcSlaveDiagCoe.OdSubEntry CoeOdEntryDiag => CoeEntry as EcSlaveDiagCoe.OdSubEntry;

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

        public object ValueToWrite
        {
            get { return _valueToWrite; }
            set
            {
                // Object inequality compares references, so assigning a separately boxed equal
                // number still raises the change notification.
                if (_valueToWrite != value)
                {
                    _valueToWrite = value;
                    OnPropertyChanged("ValueToWrite");
                }
            }
        }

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

        public bool CanUpdate
        {
            get
            {
                EcEniSlaveCoe.CoeOdSubEntry entry = CoeEntry as EcEniSlaveCoe.CoeOdSubEntry;
                // Outside a standalone application, entries whose name matches this pattern are
                // never writable; a null MainDialogViewModel skips this check.
                if (Parent.MainDialogViewModel?.IsStandaloneApplication == false && entry?.Name != null)
                {
                    if (Regex.IsMatch(
                            entry.Name,
                            @"Parameter PELNOLIA [0-9]{3}-[0-9][A-Z]{2}[0-9]{2}"))
                    {
                        return false;
                    }
                }

                if (Flags2 == null)
                {
                    return false;
                }

                // Online, only the write flag for the current state counts, and in any state other
                // than Op, PreOp or SafeOp the entry is not writable. Offline, the PreOp write
                // flag alone decides.
                if (Online)
                {
                    List<EcEniSlaveCoe.ECoeOdFlags> flagsData = Flags2;
                    if (State == EcEtherCatState.EOp)
                    {
                        if (flagsData.Contains(EcEniSlaveCoe.ECoeOdFlags.EOpAccessWrite))
                        {
                            return true;
                        }
                    }
                    else if (State == EcEtherCatState.EPreop)
                    {
                        if (flagsData.Contains(EcEniSlaveCoe.ECoeOdFlags.EPreOpAccessWrite))
                        {
                            return true;
                        }
                    }
                    else if (State == EcEtherCatState.ESafeop)
                    {
                        if (flagsData.Contains(EcEniSlaveCoe.ECoeOdFlags.ESafeOpAccessWrite))
                        {
                            return true;
                        }
                    }
                }
                else
                {
                    if (Flags2.Contains(EcEniSlaveCoe.ECoeOdFlags.EPreOpAccessWrite))
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        public bool CanReset
        {
            get
            {
                // Reset is offered only when the entry is writable and an init command holds a
                // value whose formatted text differs from the entry's current text.
                return CanUpdate && CoeOdViewModelCoeOdTypeHelper.ConvertCoeOdEntryToModified(CoeOdEntry, Parent.SearchInitCommand(CoeOdEntry));
            }
        }

        #endregion

        public CoeOdViewModelItemBase(DeviceViewModel deviceVm,
            CoeOdViewModel parent)
        {
            DeviceVm = deviceVm;
            Parent = parent;
        }

        #region Private methods

        private void Update()
        {
            if (Online)
            {
                // The wait cursor covers the synchronous slave write and is cleared before any
                // error dialog is shown.
                Mouse.OverrideCursor = Cursors.Wait;
                bool erg = Parent.UpdateEntryToSlave(CoeOdEntryDiag, _valueToWrite, out uint errCode, out string errStr);
                Mouse.OverrideCursor = null;
                if (!erg)
                {
                    // On failure, the row's values are left untouched and the master error is
                    // shown with the returned text and code.
                    DeviceVm.ShowMasterError(3612, errStr, errCode);
                    return;
                }
            }
            else
            {
                Parent.ChangedItemValues = true;

                // Offline, the value is kept as an init command: an existing one is reused,
                // otherwise one is created for this entry.
                InitCmdsViewModelCoeItem initCmd = Parent.SearchInitCommand(CoeOdEntry);
                if (initCmd == null)
                {
                    initCmd = Parent.NewInitCommand(CoeOdEntry);
                    Parent.ChangedItemValues = true;
                }

                initCmd.ValueToWrite = _valueToWrite;
                // If, after the init command takes the value, it equals the entry's current value,
                // nothing counts as modified, so Reset deletes the init command.
                initCmd.ReturnCommand.Execute(null);
                if (!CoeOdViewModelCoeOdTypeHelper.ConvertCoeOdEntryToModified(CoeOdEntry, Parent.SearchInitCommand(CoeOdEntry)))
                {
                    Reset();
                    return;
                }

                // Each property is recomputed from the init command found now, so the display
                // follows what the parent stores rather than the raw input.
                Value = CoeOdViewModelCoeOdTypeHelper.ConvertCoeOdEntry(CoeOdEntry, Parent.SearchInitCommand(CoeOdEntry));
                ValueToWrite = CoeOdViewModelCoeOdTypeHelper.ConvertCoeOdEntry(CoeOdEntry, Parent.SearchInitCommand(CoeOdEntry));
                ValueAsString = CoeOdViewModelCoeOdTypeHelper.ConvertCoeOdEntryToString(CoeOdEntry, Parent.SearchInitCommand(CoeOdEntry));
                FontWeight = CoeOdViewModelCoeOdTypeHelper.ConvertCoeOdEntryToFontWeight(CoeOdEntry, Parent.SearchInitCommand(CoeOdEntry));
                OnPropertyChanged("CanReset");
            }
        }

        private void Reset()
        {
            Parent.ChangedItemValues = true;
            // Once the init command is removed, the helper falls back to the entry's own value, so
            // the row shows the unmodified value in normal weight.
            Parent.DeleteInitCommand(CoeOdEntry);
            Value = CoeOdViewModelCoeOdTypeHelper.ConvertCoeOdEntry(CoeOdEntry, Parent.SearchInitCommand(CoeOdEntry));
            ValueToWrite = CoeOdViewModelCoeOdTypeHelper.ConvertCoeOdEntry(CoeOdEntry, Parent.SearchInitCommand(CoeOdEntry));
            ValueAsString = CoeOdViewModelCoeOdTypeHelper.ConvertCoeOdEntryToString(CoeOdEntry, Parent.SearchInitCommand(CoeOdEntry));
            FontWeight = CoeOdViewModelCoeOdTypeHelper.ConvertCoeOdEntryToFontWeight(CoeOdEntry, Parent.SearchInitCommand(CoeOdEntry));
        }

        public EcEniCoeOdDataType GetValueType()
        {
            // Reports EUnknown when there is no configuration entry or it has no value, even if
            // the entry carries a type.
            if (CoeOdEntry == null || CoeOdEntry.Value == null)
            {
                return EcEniCoeOdDataType.EUnknown;
            }
            return CoeOdEntry.Type;
        }
        #endregion

        #region MyEnum
        /// <summary>
        /// Name and number pair whose ToString returns Name, so bound lists display the text.
        /// </summary>
        public class MyEnum
        {
            public string Name { get; set; }
            public uint Value { get; set; }

            public override string ToString()
            {
                return Name;
            }
        }
        #endregion

    }
}
