/*
 * Wraps one diagnostic EEPROM entry for display and editing: Value and ValueAsString show what was
 * read, ValueToWrite holds the user's edit, and UpdateCommand writes it through
 * Parent.WriteItemValue, which rereads the whole list on success.
 */
using System;
using System.Windows;
using System.Windows.Input;

using EcCore;

using EcResources;
using EcViewModel.DialogService;


namespace EcViewModel.ItemVM
{
    public class DiagSlaveEepromViewModelItem : ViewModelBase
    {
        private object _value;
        private object _valueToWrite;
        private string _valueAsString;

        private RelayCommand _updateCommand;


        /// <summary>
        /// Serves as UpdateCommand's CanExecute: false without an entry or for a read-only entry.
        /// </summary>
        public bool CanUpdate => Item != null && Item.ReadOnly == false;

        public string Name { get; set; }
        public string Type { get; set; }
        public DiagSlaveEepromViewModel Parent { get; set; }
        public string Index { get; set; }

        public EcSlaveDiagEeprom.Entry Item { get; set; }

        public object Value
        {
            get
            {
                return _value;
            }
            set
            {
                // object != compares references, so a newly boxed but equal number still counts as
                // a change and raises the notification; ValueAsString compares by value instead.
                if (_value != value)
                {
                    _value = value;
                    OnPropertyChanged("Value");
                }
            }
        }

        public string ValueAsString
        {
            get
            {
                return _valueAsString;
            }
            set
            {
                if (!Equals(_valueAsString, value))
                {
                    _valueAsString = value;
                    OnPropertyChanged("ValueAsString");
                }
            }
        }

        public object ValueToWrite
        {
            get
            {
                return _valueToWrite;
            }
            set
            {
                if (_valueToWrite != value)
                {
                    _valueToWrite = value;
                    OnPropertyChanged("ValueToWrite");
                }
            }
        }

        #region Commands
        public ICommand UpdateCommand
        {
            get
            {
                return _updateCommand ?? (_updateCommand = new RelayCommand(param => Update(), param => CanUpdate));
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Every offset except 4 needs a Yes in the confirmation box, and No or Cancel writes
        /// nothing. The edited _valueToWrite is sent, not Value, and a failed write is reported by
        /// the parent through ShowMasterError.
        /// </summary>
        private void Update()
        {
            // Eeprom offset 4 is written without confirmation
            if (Item.Offset != 0x4)
            {
                var retMD = ServiceLocator.Resolve<IDialogService>().ShowMessageBox(Parent.DeviceVm.MainDialogVm,
                    LangMan[3433].Text, EcCore.EcDefaultSettings.ProductName,
                    MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
                if (retMD != MessageBoxResult.Yes)
                {
                    return;
                }
            }

            // write value to PROM
            Parent.WriteItemValue(Item, _valueToWrite);
        }
        #endregion
    }
}
