/*
 * Shows, in a dialog, one row per item from a line-crossing analysis of a device, each with its
 * auto-increment address, bus slave type and a colour that marks crossed lines. Show runs
 * EcLineCrossedAnalyzer.Create on the device behind a progress dialog and opens the list only when
 * that step reports success. The private constructor turns the analyzer items into display rows.
 */
namespace EcViewModel.DialogsVM
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Input;
    using System.Windows.Media;

    using EcCore;

    using EcViewModel.DialogService;

    using EcResources.Language;

    public class LineCrossedDialogViewModel : ViewModelBase
    {
        public class LineCrossedDialogItem
        {
            public string AutoIncAddress { get; set; }
            public string BusSlaveType { get; set; }
            public Brush Color { get; set; }
        }

        private IEnumerable<LineCrossedDialogItem> _files;

        public IEnumerable<LineCrossedDialogItem> Files
        {
            get { return this._files; }
            set
            {
                if (this._files != value)
                {
                    this._files = value;
                    this.OnPropertyChanged("Files");
                }
            }
        }

        public static void Show(MainDialogViewModel mainDialogVm, EcDevice device)
        {
            if (EcResources.Logger.InternalError.AssertArgument(mainDialogVm != null, "LineCrossedDialogViewModel: mainDialogVm is null!")) return;
            if (EcResources.Logger.InternalError.AssertArgument(device != null, "LineCrossedDialogViewModel: device is null!")) return;

            List<EcLineCrossedAnalyzer.Item> files = null;
            // The lambda fills files from inside the progress dialog; the list dialog opens only
            // when ProgressDialogViewModelHelper.Show returns true.
            if (ProgressDialogViewModelHelper.Show(mainDialogVm, mainDialogVm.LangMan[903].Text, () => files = EcLineCrossedAnalyzer.Create(device), true))
            {
                var dlgVm = new LineCrossedDialogViewModel(files);

                ServiceLocator.Resolve<IDialogService>().ShowDialog(mainDialogVm, dlgVm);
            }
        }

        private LineCrossedDialogViewModel(IEnumerable<EcLineCrossedAnalyzer.Item> files)
        {
            // Rows whose line is crossed are drawn red and the rest black. ToList builds the rows
            // once, so the view does not re-run the projection each time it enumerates.
            this.Files = files.Select(file => new LineCrossedDialogItem
            {
                AutoIncAddress = file.AutoIncAddress,
                BusSlaveType = file.BusSlaveType,
                Color = new SolidColorBrush(file.LineCrossed ? Colors.Red : Colors.Black),
            }).ToList();
        }

        private ICommand _cancelCommand;

        public ICommand CancelCommand
        {
            get
            {
                return this._cancelCommand ?? (this._cancelCommand = new RelayCommand(param => this.Cancel(), param => this.CanClose));
            }
        }

        protected override void OnDispose()
        {
            base.OnDispose();

            this._cancelCommand = null;
        }

        /// <summary>
        /// Closing needs no result, because the dialog only displays data.
        /// </summary>
        private void Cancel()
        {
            this.OnRequestClose();
        }
    }
}
