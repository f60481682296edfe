using System.Windows.Input;
using EcViewModel.DialogService;

namespace EcViewModel.DialogsVM
{
    /// <summary>
    /// ViewModel class for the dialog that edits a cyclic task: comment and cycle time, chosen
    /// from the master's cycle time list.
    /// </summary>
    public class CyclicTaskEditDialogViewModel : ViewModelBase
    {
        private RelayCommand _okCommand, _cancelCommand;

        public CyclicTaskEditDialogViewModel()
        {
            DialogResult = DialogResult.ECancel;
        }

        public DialogResult DialogResult { get; private set; }

        public string Comment { get; set; }

        public string CycleTime { get; set; }

        public string[] CycleTimeList { get; set; }

        public ICommand OkCommand
        {
            get { return _okCommand ?? (_okCommand = new RelayCommand(param => Close(DialogResult.EOk), param => !string.IsNullOrEmpty(CycleTime))); }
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
