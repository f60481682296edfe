using System.Windows.Input;
using EcViewModel.DialogService;

namespace EcViewModel.DialogsVM
{
    /// <summary>
    /// Settings of the diagnosis data files (capture files): folder, file name with the IP
    /// address, and how many files automatic saving keeps. OK writes them to ViewModelSettings.
    /// </summary>
    public class CaptureFileDialogViewModel : ViewModelBase
    {
        private string _folder;
        private RelayCommand _okCommand, _cancelCommand, _browseCommand;

        public CaptureFileDialogViewModel()
        {
            // Cancel is the default, so closing the window any other way reports a cancel.
            DialogResult = DialogResult.ECancel;
            // The settings are copied in. Edits stay in this view model until Ok writes them back.
            _folder = ViewModelSettings.CaptureFileSettings.Folder;
            AddIpAddressToFileName = ViewModelSettings.CaptureFileSettings.AddIpAddressToFileName;
            AutomaticMaxCount = ViewModelSettings.CaptureFileCollectSettings.AutomaticMaxCount;
        }

        public DialogResult DialogResult { get; private set; }

        public string Folder
        {
            get { return _folder; }
            // Raises a change so that a path picked through Browse reaches the view. The other two
            // properties raise nothing.
            set { _folder = value; OnPropertyChanged("Folder"); }
        }

        public bool AddIpAddressToFileName { get; set; }

        public ushort AutomaticMaxCount { get; set; }

        public ICommand BrowseCommand
        {
            get { return _browseCommand ?? (_browseCommand = new RelayCommand(param => Browse())); }
        }

        public ICommand OkCommand
        {
            // OK is unavailable while the folder is null or empty.
            get { return _okCommand ?? (_okCommand = new RelayCommand(param => Ok(), param => !string.IsNullOrEmpty(Folder))); }
        }

        public ICommand CancelCommand
        {
            get { return _cancelCommand ?? (_cancelCommand = new RelayCommand(param => OnRequestClose(), param => CanClose)); }
        }

        private void Browse()
        {
            var dialog = new FolderBrowserDialogViewModel { SelectedPath = Folder };
            // On cancel the current folder is kept.
            if (ServiceLocator.Resolve<IDialogService>().ShowFolderBrowserDialog(this, dialog))
                Folder = dialog.SelectedPath;
        }

        private void Ok()
        {
            // Settings are written before DialogResult is set and the window closes, so the caller
            // sees them saved.
            ViewModelSettings.CaptureFileSettings.Folder = Folder;
            ViewModelSettings.CaptureFileSettings.AddIpAddressToFileName = AddIpAddressToFileName;
            ViewModelSettings.CaptureFileCollectSettings.AutomaticMaxCount = AutomaticMaxCount;
            DialogResult = DialogResult.EOk;
            OnRequestClose();
        }
    }
}
