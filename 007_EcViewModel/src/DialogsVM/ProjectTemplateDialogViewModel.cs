/*
 * Lets the user choose whether to apply a project template and which configuration file it is,
 * then on OK loads and checks that file before closing. DialogResult starts as ECancel and becomes
 * EOk only after OK succeeds, so the caller reads it after the close request. LoadProjectTemplate
 * is static and takes the main dialog view model, which supplies the language texts and owns the
 * progress and message dialogs. A failed load shows an error box and keeps this dialog open, and
 * Browse fills ProjectTemplatePath through the dialog service's open-file dialog.
 */
using System;
using System.Windows;
using System.Windows.Input;

using EcResources;
using EcViewModel.DialogService;
using EcCore;

namespace EcViewModel.DialogsVM
{
    public class ProjectTemplateDialogViewModel : ViewModelBase
    {
        /// <summary>
        /// Owner for the child dialogs and the source of the language texts used while loading.
        /// </summary>
        readonly MainDialogViewModel _mainDialogVm;
        ICommand _okCommand;
        ICommand _cancelCommand;
        ICommand _browseCommand;

        string _projectTemplatePath;
        bool _activate;
        bool _ignoreRevision;

        public DialogResult DialogResult
        {
            get;
            private set;
        }

        /// <summary>
        /// OK is allowed when templates are off, or when they are on and a path is set; this
        /// reduces to !Activate or a non-empty path. With Activate on and an empty path, OK is
        /// disabled.
        /// </summary>
        public bool CanOk
        {
            get 
            {
                return ((!this.Activate) ||
                        (this.Activate && !string.IsNullOrEmpty(this.ProjectTemplatePath)));
            }
        }

        public bool CanBrowse
        {
            get
            {
                return true;
            }
        }

        public string ProjectTemplatePath
        {
            get 
            { 
                return _projectTemplatePath; 
            }

            set
            {
                if (_projectTemplatePath != value)
                {
                    _projectTemplatePath = value;
                    OnPropertyChanged("ProjectTemplatePath");
                }
            }
        }

        public bool Activate
        {
            get
            {
                return _activate;
            }
            set
            {
                if (_activate != value)
                {
                    _activate = value;
                    OnPropertyChanged("Activate");
                }
            }
        }

        public bool IgnoreRevision
        {
            get
            {
                return _ignoreRevision;
            }
            set
            {
                if (_ignoreRevision != value)
                {
                    _ignoreRevision = value;
                    OnPropertyChanged("IgnoreRevision");
                }
            }
        }

        public ProjectTemplateDialogViewModel(MainDialogViewModel mainDialogVm)
            : base()
        {
            this.DialogResult = DialogResult.ECancel;
            _mainDialogVm = mainDialogVm;
        }

        #region ICommands

        // Ok
        public ICommand OkCommand
        {
            get
            {
                return _okCommand ?? (_okCommand = new RelayCommand(param => Ok(),
                                                                       param => this.CanOk));
            }
        }

        // Cancel
        public ICommand CancelCommand
        {
            get
            {
                return _cancelCommand ?? (_cancelCommand = new RelayCommand(param => Cancel(),
                                                                           param => this.CanClose));
            }
        }

        // Browse
        public ICommand BrowseCommand
        {
            get
            {
                return _browseCommand ?? (_browseCommand = new RelayCommand(param => Browse(),
                                                                           param => this.CanBrowse));
            }
        }

        #endregion

        protected override void OnDispose()
        {
            base.OnDispose();
            _cancelCommand = null;
        }

        // Used in the Dialog Main also ...
        public static bool LoadProjectTemplate(MainDialogViewModel mainDialogVm, string path)
        {
            // Returns true without parsing when the loaded bytes are a read-only configuration.
            // Otherwise the bytes are parsed under a progress dialog, and either a null byte array
            // or a null parse result counts as an error.
            bool error = false;

            byte[] configFile = EcConfiguration.LoadConfigurationIntoMemory(path);
            if (configFile != null)
            {
                if (!EcConfiguration.IsReadOnlyConfigurationLoaded(configFile))
                {
                    EcConfiguration config = null;
                    // config is captured by the delegate and checked right after Show returns; if
                    // the action has not assigned it by then, the load is reported as failed.
                    ProgressDialogViewModelHelper.Show(mainDialogVm, mainDialogVm.LangMan[LangId.DialogMainLoadingTemplate].Text, new Action(delegate
                    {
                        config = EcConfiguration.LoadConfigurationForRead(configFile, true);
                    }), false);

                    if (config == null)
                    {
                        error = true;
                    }
                }
            }
            else
            {
                error = true;
            }

            // Every failure path shows the same read-not-possible message, titled with the product
            // name and with a stop icon, and returns false.
            if (error)
            {
                IDialogService dialogService = ServiceLocator.Resolve<IDialogService>();
                dialogService.ShowMessageBox(mainDialogVm,
                                             mainDialogVm.LangMan[LangId.DialogLoadConfigurationReadNotPossible].Text,
                                             EcDefaultSettings.ProductName,
                                             MessageBoxButton.OK,
                                             MessageBoxImage.Hand);
                return false;
            }

            return true;
        }

        #region ICommand Methods

        void Ok()
        {
            // The template is loaded only when Activate is set. A failed load returns early, so
            // DialogResult stays ECancel and the dialog stays open for another choice.
            if (this.Activate && !LoadProjectTemplate(_mainDialogVm, this.ProjectTemplatePath))
            {
                return;
            }
            this.DialogResult = DialogResult.EOk;
            this.OnRequestClose();
        }

        void Cancel()
        {
            this.OnRequestClose();
        }

        void Browse()
        {
            // The filter is built by inserting the configuration file extension into the localized
            // filter format.
            IOpenFileDialog dlg = new OpenFileDialogViewModel();
            dlg.FileName = "";
            dlg.Title = LangMan[LangId.ProjectTemplateSelectOpenFileDialog].Text;
            dlg.Filter = String.Format(LangMan[LangId.FileOpenDialogFilter].Text, EcDefaultSettings.CfgFileExtension);
            dlg.Multiselect = false;

            IDialogService dialogService = ServiceLocator.Resolve<IDialogService>();
            // The path changes only when the user confirms and a non-empty file name comes back,
            // so cancelling keeps the previous path.
            if (dialogService.ShowOpenFileDialog(_mainDialogVm, dlg))
            {
                if (!String.IsNullOrEmpty(dlg.FileName))
                {
                    this.ProjectTemplatePath = dlg.FileName;
                }
            }
        }

        #endregion
    }
}
