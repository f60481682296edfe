using System.Windows.Input;
using EcCore;
using EcViewModel.DialogService;

namespace EcViewModel.DialogsVM
{
    /// <summary>
    /// Edits one entry of a process data object; OK writes the fields back into the entry.
    /// </summary>
    public class PdoEntryEditDialogViewModel : ViewModelBase
    {
        private readonly EcSlaveCfgPdo.PdoEntry _entry;
        private RelayCommand _okCommand, _cancelCommand;

        public PdoEntryEditDialogViewModel(EcSlaveCfgPdo.PdoEntry entry)
        {
            _entry = entry;
            // Starts as cancel, so a dialog closed any way other than OK reports ECancel.
            DialogResult = DialogResult.ECancel;
            Name = entry.Name;
            Index = entry.Index;
            Subindex = entry.Subindex;
            BitLen = entry.BitLen;
            Datatype = entry.Datatype;
            Comment = entry.Comment;
        }

        public DialogResult DialogResult { get; private set; }
        public string Name { get; set; }
        public uint Index { get; set; }
        public uint? Subindex { get; set; }
        public uint BitLen { get; set; }
        public string Datatype { get; set; }
        public string Comment { get; set; }

        public ICommand OkCommand
        {
            // OK stays disabled while Name is null or empty.
            get { return _okCommand ?? (_okCommand = new RelayCommand(param => Ok(), param => !string.IsNullOrEmpty(Name))); }
        }

        public ICommand CancelCommand
        {
            get { return _cancelCommand ?? (_cancelCommand = new RelayCommand(param => Close(DialogResult.ECancel), param => CanClose)); }
        }

        private void Ok()
        {
            // The entry is only written here; until OK the edits live in this view model's copies,
            // so cancelling leaves the entry unchanged.
            _entry.Name = Name;
            _entry.Index = Index;
            _entry.Subindex = Subindex;
            _entry.BitLen = BitLen;
            _entry.Datatype = Datatype;
            _entry.Comment = Comment;
            Close(DialogResult.EOk);
        }

        private void Close(DialogResult result)
        {
            // DialogResult is set before the close request, so a caller reading it once the dialog
            // is gone sees the final result.
            DialogResult = result;
            OnRequestClose();
        }
    }
}
