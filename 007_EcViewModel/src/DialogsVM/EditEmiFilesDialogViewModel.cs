using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using EcCore;
using EcViewModel.DialogService;

namespace EcViewModel.DialogsVM
{
    /// <summary>
    /// Lists the master unit descriptions (EMI files) that are loaded, and adds or removes files.
    /// </summary>
    public class EditEmiFilesDialogViewModel : ViewModelBase
    {
        private readonly EcEmiManager _emiManager;
        private RelayCommand _addCommand, _deleteCommand, _cancelCommand;

        public EditEmiFilesDialogViewModel(EcEmiManager emiManager)
        {
            _emiManager = emiManager;
            // A snapshot of names. Files and _emiManager.Emis are separate lists and must be
            // changed together.
            Files = new ObservableCollection<string>(emiManager.Emis.Select(emi => emi.FileName));
        }

        public ObservableCollection<string> Files { get; private set; }

        public string SelectedFile { get; set; }

        public ICommand AddCommand
        {
            get { return _addCommand ?? (_addCommand = new RelayCommand(param => Add())); }
        }

        public ICommand DeleteCommand
        {
            // Delete is available only while a file is selected.
            get { return _deleteCommand ?? (_deleteCommand = new RelayCommand(param => Delete(), param => SelectedFile != null)); }
        }

        public ICommand CancelCommand
        {
            get { return _cancelCommand ?? (_cancelCommand = new RelayCommand(param => OnRequestClose(), param => CanClose)); }
        }

        /// <summary>
        /// A file without name or description, or one that repeats a loaded one, is not taken.
        /// </summary>
        private void Add()
        {
            var dialog = new OpenFileDialogViewModel { Filter = "EMI files (*.emi)|*.emi" };
            // A cancelled file dialog adds nothing.
            if (!ServiceLocator.Resolve<IDialogService>().ShowOpenFileDialog(this, dialog))
                return;
            var emi = new EcEmi();
            emi.Load(dialog.FileName);
            if (!_emiManager.CanLoadEmi(emi))
                return;
            // Save runs before the name check. If FileName is still null after Save, the EMI stays
            // out of both lists.
            emi.Save();
            if (emi.FileName == null)
                return;
            _emiManager.Emis.Add(emi);
            Files.Add(emi.FileName);
        }

        private void Delete()
        {
            // The stored file is deleted first. Then every EMI with that name goes from the
            // manager, and the name goes from the list.
            EcAppInstance.GlobalIoManager.DeleteEmi(SelectedFile);
            _emiManager.Emis.RemoveAll(emi => emi.FileName == SelectedFile);
            Files.Remove(SelectedFile);
            // Clearing the selection makes Delete unavailable until a new file is picked.
            SelectedFile = null;
        }
    }
}
