using System.IO;
using System.Linq;
using EcCore;
using EcViewModel.DialogService;
using EcViewModel.DialogsVM;
using EcViewModel.TreeVM;
using EcViewPlugin;

namespace EcViewModel
{
    /// <summary>
    /// Main menu of the main dialog: file entries with the recently used files, the operation
    /// mode and the expert mode. Update rebuilds it for the current state and lets the plug-ins
    /// remove entries (PluginManager.UpdateMenu); they find the entries by LanguageId's text.
    /// </summary>
    public class MainMenuViewModel : MenuItemViewModel
    {
        /// <summary>
        /// The recent files list is cut to this many entries.
        /// </summary>
        private const int MaxRecentFiles = 8;
        private readonly MainDialogViewModel _mainDialogVm;

        public MainMenuViewModel(MainDialogViewModel mainDialogVm)
        {
            _mainDialogVm = mainDialogVm;
        }

        /// <summary>
        /// A non-empty recentFile moves to the top of the recent files first.
        /// </summary>
        public void Update(string recentFile)
        {
            var recentFiles = _mainDialogVm.RecentFiles;
            if (!string.IsNullOrEmpty(recentFile))
            {
                // Remove then Insert moves an already listed file to the top instead of listing it
                // twice: [a, b, c] with b becomes [b, a, c].
                recentFiles.Remove(recentFile);
                recentFiles.Insert(0, recentFile);
                // With 9 entries RemoveRange(8, 1) drops the oldest one.
                if (recentFiles.Count > MaxRecentFiles)
                    recentFiles.RemoveRange(MaxRecentFiles, recentFiles.Count - MaxRecentFiles);
            }

            // The mode is captured once; the commands below use this snapshot, so after a mode
            // change Update must rebuild the menu for them to follow.
            bool configMode = _mainDialogVm.CurrOpMode == OperationMode.EConfig;
            var file = new MenuItemViewModel { FallbackText = "File", LanguageId = 1 };
            file.MenuItems.Add(new MenuItemViewModel { FallbackText = "Load...", LanguageId = 3, MenuIconFromRessources = "open.png", Command = new RelayCommand(p => Load(), p => configMode) });
            file.MenuItems.Add(new MenuItemViewModel
            {
                FallbackText = "Save",
                MenuIconFromRessources = "save.png",
                Command = new RelayCommand(p => _mainDialogVm.SaveConfiguration(_mainDialogVm.CurrentOpenFile),
                    p => configMode && !string.IsNullOrEmpty(_mainDialogVm.CurrentOpenFile))
            });
            file.MenuItems.Add(new MenuItemViewModel { FallbackText = "Save As...", LanguageId = 5, Command = new RelayCommand(p => SaveAs(), p => configMode && _mainDialogVm.IoDevicesVm != null) });
            file.MenuItems.Add(Separator);
            // Device is looked up on each call, so the entry follows the current tree selection.
            file.MenuItems.Add(new MenuItemViewModel { FallbackText = "Import ENI", LanguageId = 245, MenuIconFromRessources = "open.png", Command = new RelayCommand(p => Device.ImportEni(), p => Device != null && Device.CanImportEni) });
            file.MenuItems.Add(new MenuItemViewModel { FallbackText = "Export ENI", LanguageId = 204, MenuIconFromRessources = "export.png", Command = new RelayCommand(p => Device.GenerateEni(), p => Device != null && Device.CanGenerateEni) });
            file.MenuItems.Add(Separator);
            file.MenuItems.Add(new MenuItemViewModel { FallbackText = "ESI Files...", Command = new RelayCommand(p => ShowDialog(new EditEsiFilesDialogViewModel(_mainDialogVm.AppInstance.EsiManager, _mainDialogVm)), p => configMode) });
            file.MenuItems.Add(new MenuItemViewModel { FallbackText = "EMI Files...", Command = new RelayCommand(p => ShowDialog(new EditEmiFilesDialogViewModel(_mainDialogVm.AppInstance.EmiManager)), p => configMode) });
            file.MenuItems.Add(new MenuItemViewModel { FallbackText = "Project Template...", Command = new RelayCommand(p => EditProjectTemplate(), p => configMode) });
            // Shown only if capture files were visible when the menu was built.
            if (_mainDialogVm.IsCaptureFileVisible)
                file.MenuItems.Add(new MenuItemViewModel { FallbackText = "Diagnosis Data Settings...", Command = new RelayCommand(p => ShowDialog(new CaptureFileDialogViewModel())) });
            if (recentFiles.Count > 0)
                file.MenuItems.Add(Separator);
            // Iterates a copy of the recent files list.
            foreach (var recent in recentFiles.ToList())
            {
                // Each command keeps its own path.
                string path = recent;
                file.MenuItems.Add(new MenuItemViewModel
                {
                    Text = Path.GetFileName(path),
                    Command = new RelayCommand(p => _mainDialogVm.LoadConfiguration(path, true), p => configMode && File.Exists(path))
                });
            }
            file.MenuItems.Add(Separator);
            file.MenuItems.Add(new MenuItemViewModel { FallbackText = "Exit", Command = new RelayCommand(p => _mainDialogVm.Exit()) });

            var mode = new MenuItemViewModel { FallbackText = "Mode" };
            mode.MenuItems.Add(new MenuItemViewModel { FallbackText = "Config Mode", IsCheckable = true, IsChecked = configMode, Command = new RelayCommand(p => _mainDialogVm.SetMode(OperationMode.EConfig)) });
            mode.MenuItems.Add(new MenuItemViewModel { FallbackText = "Diagnosis Mode", IsCheckable = true, IsChecked = !configMode, Command = new RelayCommand(p => _mainDialogVm.SetMode(OperationMode.EDiagnose)) });
            mode.MenuItems.Add(Separator);
            mode.MenuItems.Add(new MenuItemViewModel { FallbackText = "Expert Mode", IsCheckable = true, IsChecked = _mainDialogVm.IsExpertModeOn, Command = new RelayCommand(p => _mainDialogVm.IsExpertModeOn = !_mainDialogVm.IsExpertModeOn) });

            var help = new MenuItemViewModel { FallbackText = "Help" };
            help.MenuItems.Add(new MenuItemViewModel { FallbackText = "About...", Command = new RelayCommand(p => ShowDialog(new AboutDialogViewModel())) });

            // The menu is rebuilt from scratch; plug-ins run last so they see every entry and can
            // remove any of them.
            MenuItems.Clear();
            MenuItems.Add(file);
            MenuItems.Add(mode);
            MenuItems.Add(help);
            _mainDialogVm.PluginManager.UpdateMenu(EcViewPluginBase.EMenuType.EMain, this);
        }

        /// <summary>
        /// The device of the selected node, else the first device.
        /// </summary>
        private DeviceViewModel Device
        {
            get { return _mainDialogVm.SelectedDeviceTreeNodeRecursive ?? _mainDialogVm.GetFirstDevice(); }
        }

        private string ConfigurationFilter
        {
            // The extension fills the format argument of the localized filter text.
            get { return string.Format(LangMan[LangId.FileOpenDialogFilter].Text, EcDefaultSettings.CfgFileExtension); }
        }

        private void ShowDialog(ViewModelBase dialogVm)
        {
            ServiceLocator.Resolve<IDialogService>().ShowDialog(_mainDialogVm, dialogVm);
        }

        private void Load()
        {
            var dialog = new OpenFileDialogViewModel { Filter = ConfigurationFilter };
            // Loads only if the dialog was confirmed and a file name was chosen.
            if (ServiceLocator.Resolve<IDialogService>().ShowOpenFileDialog(_mainDialogVm, dialog) && !string.IsNullOrEmpty(dialog.FileName))
                _mainDialogVm.LoadConfiguration(dialog.FileName, true);
        }

        private void SaveAs()
        {
            var dialog = new SaveFileDialogViewModel { FileName = _mainDialogVm.CurrentOpenFile, Filter = ConfigurationFilter };
            // Update runs only after a successful save, so a failed save never enters the recent
            // files.
            if (ServiceLocator.Resolve<IDialogService>().ShowSaveFileDialog(_mainDialogVm, dialog) && !string.IsNullOrEmpty(dialog.FileName)
                && _mainDialogVm.SaveConfiguration(dialog.FileName))
                Update(dialog.FileName);
        }

        /// <summary>
        /// The dialog starts with the project template settings; OK stores its values there, which
        /// the scan and the appending of slaves then use.
        /// </summary>
        private void EditProjectTemplate()
        {
            // The dialog gets copies of the settings; cancelling leaves them as they were.
            var settings = ViewModelSettings.ProjectTemplate;
            var dialogVm = new ProjectTemplateDialogViewModel(_mainDialogVm)
            {
                Activate = settings.Activate,
                ProjectTemplatePath = settings.Path,
                IgnoreRevision = settings.IgnoreRevision
            };
            ShowDialog(dialogVm);
            if (dialogVm.DialogResult != DialogResult.EOk)
                return;
            settings.Activate = dialogVm.Activate;
            settings.Path = dialogVm.ProjectTemplatePath;
            settings.IgnoreRevision = dialogVm.IgnoreRevision;
        }
    }
}
