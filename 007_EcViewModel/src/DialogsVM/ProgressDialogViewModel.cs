using System;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Windows.Threading;

namespace EcViewModel.DialogsVM
{
    /// <summary>
    /// Progress dialog that runs one action on a worker thread and closes when it is done;
    /// cancel closes the dialog at once and leaves the action to end in the background.
    /// </summary>
    public class ProgressDialogViewModel : ViewModelBase
    {
        private readonly Action _action;
        private RelayCommand _cancelCommand;

        public ProgressDialogViewModel(string text, Action action)
        {
            Text = text;
            _action = action;
        }

        public string Text { get; private set; }

        public bool IsCancelled { get; private set; }

        public bool IsDone { get; private set; }

        /// <summary>
        /// Exception the action ended with, or null.
        /// </summary>
        public Exception Error { get; private set; }

        public ICommand CancelCommand
        {
            get { return _cancelCommand ?? (_cancelCommand = new RelayCommand(param => Cancel(), param => !IsDone && CanClose)); }
        }

        /// <summary>
        /// Starts the action; the dialog is closed through the dispatcher when it ends.
        /// </summary>
        public void Start(Dispatcher dispatcher)
        {
            Task.Run(() =>
            {
                try
                {
                    _action();
                }
                catch (Exception ex)
                {
                    Error = ex;
                }
                dispatcher.BeginInvoke(new Action(() =>
                {
                    IsDone = true;
                    OnRequestClose();
                }));
            });
        }

        private void Cancel()
        {
            IsCancelled = true;
            OnRequestClose();
        }
    }
}
