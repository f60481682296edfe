/*
 * Lets the user choose a variables export format and a target file, then runs the export for a
 * device. Show picks the format without asking when only one exists or when a format type is
 * passed in. Otherwise it shows this view model as a dialog and maps the chosen localized name
 * back to a format by position. It then asks for a file name unless one was given, and calls the
 * exporter.
 */
using System.Linq;
using System.Windows.Input;
using EcCore;
using EcViewModel.DialogService;
using EcResources.Language;

namespace EcViewModel.DialogsVM
{
    public class ExportVariablesDialogViewModel : ViewModelBase
    {
        #region Private Properties

        private ICommand _okCommand;
        private ICommand _cancelCommand;
        public string Version { get; set; }
        public string ProductName { get; set; }

        #endregion

        #region Constructor
        public ExportVariablesDialogViewModel()
        {
            // Filters holds the localized name of each format in the same order as
            // VariablesExportFormats, so index i in one matches index i in the other; ExportFormat
            // relies on this.
            Filters = ViewModelSettings.VariablesExportFormats.Select(format => EcLanguageManager.Instance[format.Name].Text).ToArray();
            // Preselects the first format; an empty format list makes this index throw.
            SelectedFilter = Filters[0];
        }

        #endregion

        protected bool CanOk { get { return true;  } }
        public bool OkPressed { get; set; }
        public string SelectedFilter { get; set; }        
        public string[] Filters { get; set; }
        
        #region Commands

        public ICommand OkCommand
        {
            get { return _okCommand ?? (_okCommand = new RelayCommand(param => Ok(), param=> CanOk)); }
        }

        public ICommand CancelCommand
        {
            get { return _cancelCommand ?? (_cancelCommand = new RelayCommand(param => Cancel(), param => CanClose)); }
        }

        #endregion


        #region Methods

        protected override void OnDispose()
        {
            base.OnDispose();
            _okCommand = null;
			_cancelCommand = null;
        }

        private void Ok()
        {
            // Show checks this flag after the dialog returns; it stays false on Cancel or any
            // other close.
            OkPressed = true;
            OnRequestClose();
        }

        private void Cancel()
        {            
            OnRequestClose();
        }

        public VariablesExportFormat ExportFormat()
        {
            // Matches by display text, so when two formats share a localized name the first one
            // wins; an unmatched selection falls back to the first format.
            for (var i = 0; i < Filters.Length; ++i)
            {
                if(Filters[i] == SelectedFilter)
                {
                    return ViewModelSettings.VariablesExportFormats[i];
                }
            }
            return ViewModelSettings.VariablesExportFormats[0];
        }    
    

        public static void Show(MainDialogViewModel mainDialogVm, EcDevice device, string fileName, string formatName)
        {
            var format = ViewModelSettings.VariablesExportFormats[0];

            // With a single format there is nothing to choose, so both the dialog and formatName
            // are skipped.
            if (ViewModelSettings.VariablesExportFormats.Count > 1)
            {
                if (formatName != null)
                {
                    foreach (var defFormat in ViewModelSettings.VariablesExportFormats)
                    {
                        // formatName is compared with the format Type, not the localized name; if
                        // nothing matches, the first format is kept.
                        if (defFormat.Type.Equals(formatName))
                        {
                            format = defFormat;
                            break;
                        }
                    }
                }
                else
                {
                    var dialog = new ExportVariablesDialogViewModel();
                    ServiceLocator.Resolve<IDialogService>().ShowDialog(mainDialogVm, dialog);

                    if (dialog.OkPressed == false) return;

                    format = dialog.ExportFormat();
                }
            }

            ISaveFileDialog dialog2 = new SaveFileDialogViewModel();
            dialog2.FileName = format.FileName;
            dialog2.Title = EcLanguageManager.Instance[format.Name].Text;
            dialog2.Filter = EcLanguageManager.Instance[format.Filter].Text;

            // A given file name skips the save dialog; a cancelled save dialog ends without
            // exporting.
            if (fileName == null)
            {
                if (ServiceLocator.Resolve<IDialogService>().ShowSaveFileDialog(mainDialogVm, dialog2) == false) return;

                fileName = dialog2.FileName;
            }

            EcExportVariables.Export(device, format.Type, fileName);
        }
        #endregion
    }
}
