using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using EcCore;
using EcEniEngine;
using EcViewModel.DialogService;

namespace EcViewModel.DialogsVM
{
    /// <summary>
    /// View model of the alias edit dialog (AliasEditDialog): a new name for bits of a process
    /// variable, at a bit offset within it and of a data type of the slave.
    /// </summary>
    public class AliasEditDialogViewModel : ViewModelBase
    {
        private RelayCommand _okCommand, _cancelCommand;

        public AliasEditDialogViewModel(EcSlave slave)
        {
            DialogResult = DialogResult.ECancel;
            Datatypes = EcEniSlaveCoe.CoeGenOdDataTypes(slave.EniSlave);
            SelectedDatatype = Datatypes.FirstOrDefault();
        }

        public DialogResult DialogResult { get; private set; }

        /// <summary>
        /// The variable that gets the alias.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// The alias name.
        /// </summary>
        public string NewName { get; set; }

        /// <summary>
        /// Bit offset of the alias within the variable.
        /// </summary>
        public uint NewOffset { get; set; }

        public List<EcEniSlaveCoe.OdDataType> Datatypes { get; private set; }

        public EcEniSlaveCoe.OdDataType SelectedDatatype { get; set; }

        public ICommand OkCommand
        {
            get { return _okCommand ?? (_okCommand = new RelayCommand(param => Close(DialogResult.EOk), param => !string.IsNullOrEmpty(NewName) && SelectedDatatype != null)); }
        }

        public ICommand CancelCommand
        {
            get { return _cancelCommand ?? (_cancelCommand = new RelayCommand(param => Close(DialogResult.ECancel), param => CanClose)); }
        }

        private void Close(DialogResult result)
        {
            DialogResult = result;
            OnRequestClose();
        }
    }
}
