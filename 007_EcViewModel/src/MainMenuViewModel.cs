using System.IO;
using System.Linq;
using EcViewPlugin;

namespace EcViewModel
{
    /// <summary>
    /// Main menu of the main dialog: file entries with the recently used files, the operation
    /// mode and the expert mode. Update rebuilds it for the current state and lets the plug-ins
    /// remove entries (PluginManager.UpdateMenu).
    /// </summary>
    public class MainMenuViewModel : MenuItemViewModel
    {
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
                recentFiles.Remove(recentFile);
                recentFiles.Insert(0, recentFile);
                if (recentFiles.Count > MaxRecentFiles)
                    recentFiles.RemoveRange(MaxRecentFiles, recentFiles.Count - MaxRecentFiles);
            }

            bool configMode = _mainDialogVm.CurrOpMode == OperationMode.EConfig;
            var file = new MenuItemViewModel { FallbackText = "File" };
            file.MenuItems.Add(new MenuItemViewModel
            {
                FallbackText = "Save",
                MenuIconFromRessources = "save.png",
                Command = new RelayCommand(p => _mainDialogVm.SaveConfiguration(_mainDialogVm.CurrentOpenFile),
                    p => configMode && !string.IsNullOrEmpty(_mainDialogVm.CurrentOpenFile))
            });
            if (recentFiles.Count > 0)
                file.MenuItems.Add(Separator);
            foreach (var recent in recentFiles.ToList())
            {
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

            MenuItems.Clear();
            MenuItems.Add(file);
            MenuItems.Add(mode);
            _mainDialogVm.PluginManager.UpdateMenu(EcViewPluginBase.EMenuType.EMain, this);
        }
    }
}
