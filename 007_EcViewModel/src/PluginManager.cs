/*
 * Loads view plug-in assemblies from the install directory and relays the host's events, menus,
 * tabs and dependency checks to each of them in load order. LoadPlugins must run first: it stores
 * the main dialog view model that nearly every other method uses, and it fills the plug-in list
 * that the fan-out methods walk. Each plug-in keeps its main object and one workspace per tab
 * page; UpdateWorkspaces and UpdateMenu merge these into the host's collections and then strip
 * entries named in OEM data or reported by plug-ins. The reverse channel is IEcViewPluginChanged,
 * whose ExecuteCmd lets a plug-in drive configuration loading, connection, export and settings. A
 * per-device cache suppresses repeat dependency updates.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Windows.Controls;
using EcCore;
using EcEniEngine;
using EcResources;
using EcViewModel.ItemVM;
using EcViewModel.TreeTabVM.RootVM;
using EcViewPlugin;
using Logger = EcResources.Logger;

namespace EcViewModel
{
    /// <summary>
    /// Acts as the plug-in notification target, passed to each plug-in through SetPluginNotify, so
    /// plug-ins call back into SendPluginNotification, LoadString and ExecuteCmd.
    /// </summary>
    public class PluginManager : IEcViewPluginChanged
    {
        /// <summary>
        /// Plug-ins in the order they loaded; all fan-out methods walk this order, and
        /// GetCmdLineUsageText returns the first non-null result from it.
        /// </summary>
        private readonly List<Plugin> _plugins = new List<Plugin>();
        /// <summary>
        /// One entry per device seen by OnUpdateDependencies; an entry leaves only through
        /// OnRemoveFromDevice.
        /// </summary>
        private readonly List<UpdateDependencyCacheElem> _updateDependenciesCache = new List<UpdateDependencyCacheElem>();

        /// <summary>
        /// Stays null until LoadPlugins runs; SendPluginNotification and parts of ExecuteCmd check
        /// it, while most other members dereference it directly.
        /// </summary>
        private MainDialogViewModel _mainDialogVm;

        /// <summary>
        /// Stores the view model before the search-mask check, so callbacks still have it even when
        /// plug-in loading is turned off by an empty mask.
        /// </summary>
        public void LoadPlugins(MainDialogViewModel mainDialogVm)
        {
            _mainDialogVm = mainDialogVm;

            if (String.IsNullOrEmpty(ViewModelSettings.PluginSearchMask))
                return;

            string installDir = EcDefaultFileIo.GetInstallDir();

            // Materialized with ToArray, so the directory listing is complete before any plug-in
            // assembly is loaded.
            string[] files = Directory.EnumerateFiles(installDir, ViewModelSettings.PluginSearchMask).ToArray();
            foreach (string file in files)
            {
                // Never load our viewplugin directly
                if (!file.Equals(installDir + "EcViewPlugin.dll"))
                    LoadPlugin(file);
            }
        }

        /// <summary>
        /// Returns the plug-in's own view for a workspace that some plug-in owns, and otherwise
        /// hands back the workspace unchanged, so callers can use it on any tab.
        /// </summary>
        public ViewModelBase FindViewByTabViewModel(ViewModelBase workspace)
        {
            foreach (var plugin in _plugins)
            {
                // Matches by reference against the workspace view models created in LoadPlugin;
                // the first owning plug-in answers.
                if (plugin.Workspaces.Any(pluginWs => pluginWs.WorkspaceVm == workspace))
                    return (ViewModelBase) plugin.Main.FindViewByTabViewModel(workspace);
            }

            return workspace;
        }

        /// <summary>
        /// Drops the device's dependency-cache entry so a removed device is not kept alive by the
        /// cache and a later device starts with a cleared trigger.
        /// </summary>
        public void OnRemoveFromDevice(EcDevice device)
        {
            var item = _updateDependenciesCache.FirstOrDefault(e => e.Device == device);
            if (item != null)
            {
                _updateDependenciesCache.Remove(item);
                item.Device = null;
            }
        }

        /// <summary>
        /// Lets every plug-in react to a dependency update of a configured device and, if any
        /// plug-in changed something, runs one further update of the device itself. The cache flag
        /// makes the call that follows a change return at once and clears the flag, so a plug-in
        /// change triggers at most one extra pass instead of an endless round of updates.
        /// </summary>
        public void OnUpdateDependencies(EcDevice device)
        {
            // Devices no longer in the configuration are ignored, which also keeps them out of the
            // cache.
            if (!_mainDialogVm.AppInstance.Configuration.Devices.Any(d => d == device))
                return;

            var item = _updateDependenciesCache.FirstOrDefault(e => e.Device == device);
            if (item == null)
            {
                item = new UpdateDependencyCacheElem
                {
                    Device = device
                };
                _updateDependenciesCache.Add(item);
            }

            // A set trigger means the previous call for this device reported a change; this call
            // is consumed and skipped.
            if (item.Trigger)
            {
                item.Trigger = false;
                return;
            }

            bool changed = false;

            // The property set reflects live diagnostic variables when the device is connected and
            // configured variables otherwise.
            List<IEcViewEditCustomProperties> cpl = GetCustomProperties(device, device.IsConnected);

            foreach (Plugin pluginEx in _plugins)
            {
                // Every plug-in is called even after one reports a change; the result is an OR
                // over all of them.
                if (pluginEx.Main.OnUpdateDependencies(cpl, device.IsConnected))
                    changed = true;
            }

            if (changed)
            {
                // The flag is set whenever a plug-in reported a change, even if caching is off and
                // no further update runs here, so the next call for this device is skipped either
                // way.
                item.Trigger = true;
                
                if (device.GetCaching() != EcDevice.ECaching.EOff)
                    device.UpdateDependencies(false);
            }
        }

        /// <summary>
        /// Builds the flat list that plug-ins inspect: the device entry first, then one entry per
        /// variable of every slave, then per slave its own entry followed by one entry per MDP
        /// slot. For a device with two slaves of three variables each and no MDP support the list
        /// holds 1 + 6 + 2 = 9 entries.
        /// </summary>
        private static List<IEcViewEditCustomProperties> GetCustomProperties(EcDevice device, bool online)
        {
            List<IEcViewEditCustomProperties> customPropertyList = new List<IEcViewEditCustomProperties>();
            customPropertyList.Add(new EcViewEditCustomProperties(device.CustomProperties, device));

            // Variables
            foreach (EcSlave slave in device.Slaves)
            {
                // Online, the variables are newly created from the slave's diagnostic data;
                // offline, the stored configuration variables are used.
                foreach (EcSlaveCfgVariables.Variable variable in online
                    ? EcSlaveDiagVariables.CreateVariables(slave)
                    : slave.VariablesData.Variables)
                {
                    // Variable entries are views over the slave's custom properties built by the
                    // helper, not separate lists, so edits go to the slave.
                    IEcCustomPropertyList cp = EcCustomPropertyList.CreateVariablesHelper(slave.CustomProperties, variable);
                    customPropertyList.Add(new EcViewEditCustomProperties(cp, variable));
                }
            }

            // Slaves and Mdp
            foreach (EcSlave slave in device.Slaves)
            {
                customPropertyList.Add(new EcViewEditCustomProperties(slave.CustomProperties, slave));

                // Slot entries are added only for slaves whose ENI data supports MDP and which are
                // not imported safety slaves.
                if (slave.IsSupportedByEniSlave(EcEniSlave.EFeature.EMdp) &&
                    !slave.IsImportedSafetySlave)
                {
                    foreach (EcSlaveCfgMdp.Slot slot in slave.MdpData.Slots)
                    {
                        IEcCustomPropertyList cp = EcCustomPropertyList.CreateMdpSlavesHelper(slave.CustomProperties, slot.Nr);
                        customPropertyList.Add(new EcViewEditCustomProperties(cp, slave, slot));
                    }
                }
            }

            return customPropertyList;
        }

        /// <summary>
        /// Asks the plug-ins whether the configured variables are in an error state and reports the
        /// outcome through the main dialog's error handling. Only variable entries are built here,
        /// always from stored configuration data, unlike GetCustomProperties.
        /// </summary>
        public void OnVerifyDependencies(EcDevice device)
        {
            bool hasError = false;

            // needs to be done in the emi worker thread
            List<IEcViewEditCustomProperties> cpl = new List<IEcViewEditCustomProperties>();

            // Variables
            foreach (EcSlave slave in device.Slaves)
            {
                foreach (EcSlaveCfgVariables.Variable variable in slave.VariablesData.Variables)
                {
                    IEcCustomPropertyList cp = EcCustomPropertyList.CreateVariablesHelper(slave.CustomProperties, variable);
                    cpl.Add(new EcViewEditCustomProperties(cp, variable));
                }
            }

            // Stops at the first plug-in that reports an error; later plug-ins are not asked.
            foreach (Plugin pluginEx in _plugins)
            {
                if (pluginEx.Main.CheckErrorStates(cpl))
                {
                    hasError = true;
                    break;
                }
            }

            // The three Handle calls keep a fixed order, with the middle one issued only when a
            // plug-in reported an error.
            _mainDialogVm.ErrorStates.Handle(3, 0);
            if (hasError)
                _mainDialogVm.ErrorStates.Handle(3, 2);
            _mainDialogVm.ErrorStates.Handle(3, 1);
        }

        /// <summary>
        /// Removes the first workspace whose path, the given prefix plus "/" plus its display name,
        /// equals search, and reports whether one was found. Returning at once after Remove keeps
        /// the enumeration from continuing over the changed collection. With name "UserDiag/Slave"
        /// and display name "Process Data" the compared path is "UserDiag/Slave/Process Data".
        /// </summary>
        public bool RemoveFromTabs(string name, ObservableCollection<WorkspaceViewModel> workspaces, string search)
        {
            foreach (WorkspaceViewModel workspace in workspaces)
            {
                string tmp = (name.Length > 0) ? name + "/" + workspace.DisplayName : workspace.DisplayName;

                if (tmp.Equals(search))
                {
                    workspaces.Remove(workspace);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Adds the plug-in workspaces that fit the current view, lets each plug-in reorder the
        /// list, then removes tabs named in the OEM "HideFromTabs" entry. masterMode selects the
        /// node kind: 0 master, 1 slave, 2 MDP slot; any other value shows no plug-in tab and is
        /// named as master when hiding.
        /// </summary>
        public void UpdateWorkspaces(ObservableCollection<WorkspaceViewModel> workspaces, int masterMode, bool configMode, bool expertMode)
        {
            foreach (Plugin plugin in _plugins)
            {
                foreach (PluginWorkspace pluginWorkspace in plugin.Workspaces)
                {
                    // A workspace must support the node kind, then either config or diagnosis
                    // mode, then either expert or user level; because configMode and expertMode
                    // each pick one branch, a workspace is added at most once per call.
                    if ((pluginWorkspace.ShowInMasterMode && masterMode == 0) ||
                        (pluginWorkspace.ShowInSlaveMode && masterMode == 1) ||
                        (pluginWorkspace.ShowInMdpMode && masterMode == 2))
                    {
                        // The non-short-circuit & gives the same result as && for two booleans.
                        if (pluginWorkspace.ShowInConfigMode & configMode)
                        {
                            if (pluginWorkspace.ShowInExpertMode & expertMode)
                                workspaces.Add(pluginWorkspace.WorkspaceVm);

                            if (pluginWorkspace.ShowInUserMode && !expertMode)
                                workspaces.Add(pluginWorkspace.WorkspaceVm);
                        }
                        
                        if (pluginWorkspace.ShowInDiagMode && !configMode)
                        {
                            if (pluginWorkspace.ShowInExpertMode & expertMode)
                                workspaces.Add(pluginWorkspace.WorkspaceVm);

                            if (pluginWorkspace.ShowInUserMode && !expertMode)
                                workspaces.Add(pluginWorkspace.WorkspaceVm);
                        }
                    }
                }

                // After each plug-in's workspaces are added, that plug-in sorts the whole list,
                // including host tabs and earlier plug-ins' tabs, so a later plug-in sees and can
                // reorder everything before it.
                var wsList = workspaces.Cast<object>().ToList();
                plugin.Main.SortWorkspaces(wsList, masterMode, configMode, expertMode);
                // The collection is rebuilt in the sorted order; the sort works on a copy, so
                // ObservableCollection listeners see one clear followed by adds.
                workspaces.Clear();
                foreach (object ws in wsList)
                    workspaces.Add((WorkspaceViewModel) ws);
            }

            // Remove from workspaces
            string str;
            // Names the node kind for the tab paths used by HideFromTabs; values other than 1 and
            // 2 count as master.
            switch (masterMode)
            {
                case 1:
                    str = "Slave";
                    break;
                case 2:
                    str = "Slot";
                    break;
                default:
                    str = "Master";
                    break;
            }

            // Example: expert diagnosis of a slave gives prefix "ExpertDiag/" and base path
            // "ExpertDiag/Slave".
            string prefix = (expertMode ? "Expert" : "User") + (configMode ? "Config" : "Diag") + "/";
            str = prefix + str;

            // Each semicolon-separated entry removes at most one tab, the first whose full path
            // matches.
            foreach (string name in EcOemDataManager.Instance.Get("HideFromTabs").Split(';'))
            {
                string tmp = name;
                if (tmp.StartsWith("*/"))
                    tmp = prefix + tmp.Substring(2);

                RemoveFromTabs(str, workspaces, tmp);
            }
        }

        public void UpdateEmiFiles()
        {
            foreach (Plugin plugin in _plugins)
            {
                plugin.Main.UpdateEmiFiles();
            }
        }

        /// <summary>
        /// Walks the menu tree depth-first, building each entry's path from its parent's path plus
        /// its text with underscores removed, and deletes the first entry whose path equals search.
        /// Example: under "ConfigDevice", an item "_File" holding "_Save" has the path
        /// "ConfigDevice/File/Save". Returns true once an entry is removed, which stops all outer
        /// levels.
        /// </summary>
        public bool RemoveFromMenu(string name, MenuItemViewModel parent, MenuItemViewModel menu, string search)
        {
            if (name.Equals(search))
            {
                // The top-level call passes no parent, so the removed entry is always one found
                // during the recursion, whose parent is the menu being walked.
                parent.MenuItems.Remove(menu);

                // Removes at most one separator left stray by the removal: a leading one, a
                // trailing one, or the second of two adjacent ones, checked in that order per
                // index; Count is re-read each pass because the list has just shrunk.
                for (int i = 0; i < parent.MenuItems.Count; i++)
                {
                    if (i == 0 && parent.MenuItems[i].IsSeperator)
                    {
                        parent.MenuItems.Remove(parent.MenuItems[i]);
                        break;
                    }

                    if (i == parent.MenuItems.Count - 1 && parent.MenuItems[i].IsSeperator)
                    {
                        parent.MenuItems.Remove(parent.MenuItems[i]);
                        break;
                    }

                    if (i > 0 && parent.MenuItems[i - 1].IsSeperator && parent.MenuItems[i].IsSeperator)
                    {
                        parent.MenuItems.Remove(parent.MenuItems[i]);
                        break;
                    }
                }

                return true;
            }

            foreach (MenuItemViewModel subMenu in menu.MenuItems)
            {
                // Separators and other entries without text take no part in path matching and are
                // not descended into.
                if (subMenu.Text != null)
                {
                    string tmp = (name.Length > 0) ? name + "/" + subMenu.Text.Replace("_", "") : subMenu.Text.Replace("_", "");

                    if (RemoveFromMenu(tmp, menu, subMenu, search))
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Handed to plug-ins during UpdateMenu; instead of changing the menu it records the paths
        /// of entries a plug-in asks to delete, in the same "type/parent/child" form that
        /// RemoveFromMenu matches, so the host does the removals afterwards.
        /// </summary>
        public class EcViewMenuModifier : IEcViewMenuModifier
        {
            /// <summary>
            /// The menu type name, such as "ConfigDevice" or "Main", that begins every recorded
            /// path.
            /// </summary>
            private readonly string _type;

            /// <summary>
            /// Recorded paths; UpdateMenu reads them after all plug-ins ran.
            /// </summary>
            public List<string> Deleted { get; private set; }

            public EcViewMenuModifier(string type)
            {
                _type = type;
                Deleted = new List<string>();
            }

            #region IEcViewMenuModifier Members

            /// <summary>
            /// Returns the child entries as plain objects so plug-ins need not know
            /// MenuItemViewModel; anything else yields null.
            /// </summary>
            public object[] GetItems(object menu /* MenuItemViewModel */)
            {
                MenuItemViewModel menuItemVM = menu as MenuItemViewModel;
                if (menuItemVM == null)
                    return null;

                return menuItemVM.MenuItems.Cast<object>().ToArray();
            }

            public string GetName(object menu /* MenuItemViewModel */)
            {
                MenuItemViewModel menuItem = menu as MenuItemViewModel;
                if (menuItem == null)
                    return null;

                // The plug-in matches entries with the language text of their id, which the shown
                // text replaces by its fallback where the language data has none.
                return menuItem.LanguageId > 0 ? menuItem.LangMan[menuItem.LanguageId].Text : menuItem.Text;
            }

            /// <summary>
            /// Records the path of the child under its parent and reports success; separators,
            /// either side, and entries without text are reported as removed while nothing is
            /// recorded.
            /// </summary>
            public bool Remove(object menu /* MenuItemViewModel */, object menuToRemove /* MenuItemViewModel */)
            {
                MenuItemViewModel menuItemViewModel = menu as MenuItemViewModel;
                MenuItemViewModel menuItemViewModelToRemove = menuToRemove as MenuItemViewModel;
                if (menuItemViewModel == null || menuItemViewModelToRemove == null)
                    return false;

                if (menuItemViewModel.IsSeperator || menuItemViewModelToRemove.IsSeperator || menuItemViewModelToRemove.Text == null)
                    return true;

                // Only the direct parent's text goes into the path, so the entry is found later
                // only if that parent sits directly below the menu root; a top-level parent
                // without text yields "type/child".
                string tmp = _type + "/";
                if (menuItemViewModel.Text != null)
                    tmp += menuItemViewModel.Text.Replace("_", "") + "/";
                tmp += menuItemViewModelToRemove.Text.Replace("_", "");

                Deleted.Add(tmp);

                return true;
            }

            /// <summary>
            /// Finds the first direct child with the given language id and records its path like
            /// Remove; returns false when the parent is not a menu item or no child has that id.
            /// </summary>
            public bool RemoveByLangId(object menu /* MenuItemViewModel */, int langId)
            {
                MenuItemViewModel menuItemViewModel = menu as MenuItemViewModel;
                if (menuItemViewModel == null)
                    return false;

                MenuItemViewModel menuItemViewModelToRemove = menuItemViewModel.MenuItems.FirstOrDefault(m => m.LanguageId == langId);
                if (menuItemViewModelToRemove == null)
                    return false;

                string tmp = _type + "/";
                if (menuItemViewModel.Text != null)
                    tmp += menuItemViewModel.Text.Replace("_", "") + "/";
                tmp += menuItemViewModelToRemove.Text.Replace("_", "");

                Deleted.Add(tmp);

                return true;
            }

            #endregion
        }

        /// <summary>
        /// Gives every plug-in a modifier for this menu type, then removes the entries the plug-ins
        /// recorded followed by those listed in the OEM "HideFromMenu" entry. Unknown menu types
        /// are named "Main", so their OEM entries are written as "Main/...".
        /// </summary>
        public void UpdateMenu(EcViewPluginBase.EMenuType type, MenuItemViewModel menu)
        {
            string str;
            switch (type)
            {
                case EcViewPluginBase.EMenuType.EConfigDevice:
                    str = "ConfigDevice";
                    break;
                case EcViewPluginBase.EMenuType.EDiagDevice:
                    str = "DiagDevice";
                    break;
                case EcViewPluginBase.EMenuType.EConfigSlave:
                    str = "ConfigSlave";
                    break;
                case EcViewPluginBase.EMenuType.EDiagSlave:
                    str = "DiagSlave";
                    break;
                case EcViewPluginBase.EMenuType.EXmlFilter:
                    str = "XmlFilter";
                    break;
                default:
                    str = "Main";
                    break;
            }

            EcViewMenuModifier modifier = new EcViewMenuModifier(str);

            foreach (Plugin plugin in _plugins)
            {
                plugin.Main.UpdateMenu(modifier, type, menu);
            }

            // Remove from menu
            List<string> tmp = new List<string>();
            tmp.AddRange(modifier.Deleted);
            // OEM entries use the same path form as recorded ones, for example
            // "DiagSlave/Tools/Export", and each removes at most one matching entry.
            tmp.AddRange(EcOemDataManager.Instance.Get("HideFromMenu").Split(';'));

            foreach (string name in tmp)
            {
                RemoveFromMenu(str, null, menu, name);
            }
        }

        /// <summary>
        /// Only the first plug-in that supplies usage text is used; plug-ins returning null are
        /// skipped and null results when none supplies any.
        /// </summary>
        public string GetCmdLineUsageText()
        {
            foreach (Plugin plugin in _plugins)
            {
                string str = plugin.Main.GetCmdLineUsageText(); 
                if (str != null)
                    return str;
            }

            return null;
        }

        /// <summary>
        /// Every plug-in sees the full argument list; nothing here checks whether an argument was
        /// already handled by another plug-in.
        /// </summary>
        public void CheckCmdLineArgs(string[] args, bool guiIsVisible)
        {
            foreach (Plugin plugin in _plugins)
            {
                plugin.Main.CheckCmdLineArgs(args, guiIsVisible);
            }
        }

        public void OnNewConfiguration()
        {
            foreach (Plugin plugin in _plugins)
            {
                plugin.Main.OnNewConfiguration();
            }
        }

        public void OnLoadConfiguration()
        {
            foreach (Plugin plugin in _plugins)
            {
                plugin.Main.OnLoadConfiguration();
            }
        }

        public void OnSaveConfiguration()
        {
            foreach (Plugin plugin in _plugins)
            {
                plugin.Main.OnSaveConfiguration();
            }
        }

        public void OnGuiLoaded()
        {
            foreach (Plugin plugin in _plugins)
            {
                plugin.Main.OnGuiLoaded();
            }
        }

        /// <summary>
        /// Holds one tab page from a plug-in, its workspace view model, its full type name for
        /// recreation, and the visibility flags copied from the page when it loaded.
        /// </summary>
        private class PluginWorkspace
        {
            public WorkspaceViewModel WorkspaceVm { get; set; }
            public EcViewPluginUserControl TabPage { get; set; }
            public string TabPageName { get; set; }

            public bool ShowInMasterMode { get; set; }
            public bool ShowInSlaveMode { get; set; }
            public bool ShowInMdpMode { get; set; }

            public bool ShowInConfigMode { get; set; }
            public bool ShowInDiagMode { get; set; }

            public bool ShowInUserMode { get; set; }
            public bool ShowInExpertMode { get; set; }
        }

        /// <summary>
        /// Binds a plug-in's main object to the assembly it came from, so its tab pages can be
        /// created again from that assembly, and to the workspaces built from those pages.
        /// </summary>
        private class Plugin
        {
            public Plugin()
            {
                Workspaces = new List<PluginWorkspace>();
            }

            public EcViewPluginBase Main { get; set; }

            public Assembly PluginAssembly { get; set; }

            public List<PluginWorkspace> Workspaces { get; private set; }
        }

        private void LoadPlugin(string file)
        {
            string name = Path.GetFileNameWithoutExtension(file);
            Assembly assembly = Assembly.UnsafeLoadFrom(file);

            EcViewPluginBase main = (EcViewPluginBase) assembly.CreateInstance(name + ".EcPluginMain");
            if (main == null)
                return;

            Plugin plugin = new Plugin
            {
                Main = main, 
                PluginAssembly = assembly
            };

            // The plug-in gets its notify target and startup call before it joins the list, and
            // its tab pages are created only after OnStartup, so they can rely on whatever startup
            // prepared.
            plugin.Main.SetPluginNotify(this);
            plugin.Main.OnStartup();
            _plugins.Add(plugin);

            string[] tabs = main.GetTabPlugins();
            if (tabs != null)
            {
                foreach (string tab in tabs)
                {
                    EcViewPluginUserControl tabPage = (EcViewPluginUserControl) assembly.CreateInstance(name + "." + tab);
                    // Tab names that resolve to no type are skipped without error.
                    if (tabPage != null)
                    {
                        tabPage.Main = plugin.Main;

                        PluginWorkspace pluginWs = new PluginWorkspace
                        {
                            TabPage = tabPage,
                            TabPageName = name + "." + tab,
                            ShowInMasterMode = tabPage.ShowInMasterMode,
                            ShowInSlaveMode = tabPage.ShowInSlaveMode,
                            ShowInMdpMode = tabPage.ShowInMdpMode,
                            ShowInConfigMode = tabPage.ShowInConfigMode,
                            ShowInDiagMode = tabPage.ShowInDiagMode,
                            ShowInUserMode = tabPage.ShowInUserMode,
                            ShowInExpertMode = tabPage.ShowInExpertMode
                        };
                        // The workspace view model needs the main dialog model stored in
                        // LoadPlugins, and the page receives it as its data context before
                        // OnLoaded runs.
                        pluginWs.WorkspaceVm = new PluginTabViewModel(_mainDialogVm, tabPage);
                        tabPage.PluginDataContext = pluginWs.WorkspaceVm;
                        tabPage.OnLoaded();
                        plugin.Workspaces.Add(pluginWs);
                    }
                }
            }
        }

        /// <summary>
        /// Sends a plug-in's message to the device of the selected tree node as a generic
        /// notification; it is dropped when plug-ins are not set up yet or no device node is
        /// selected. A non-null message becomes a one-element array.
        /// </summary>
        public void SendPluginNotification(object data, string msg)
        {
            if (_mainDialogVm == null)
                return;

            if (_mainDialogVm.SelectedDeviceTreeNodeRecursive == null)
                return;

            GenericNotificationEventArgs args = new GenericNotificationEventArgs
            {
                Code = NotificationCode.EOnPluginNotify, 
                Data = data,
                Msgs = (msg != null) ? new[] {msg} : null
            };

            _mainDialogVm.SelectedDeviceTreeNodeRecursive.Device.SendGenericNotification(this, args);
        }

        /// <summary>
        /// Resolves a language id through the main dialog's language manager; it needs LoadPlugins
        /// to have run.
        /// </summary>
        public string LoadString(int langId)
        {
            return _mainDialogVm.LangMan[langId].Text;
        }

        /// <summary>
        /// Performs a command sent by a plug-in. Commands are tested one after another, not as a
        /// chain of else branches, so a command that does not return falls through to the final
        /// null; ELoadConfiguration, EScanBus, EEnableDiagMode, EGetEmiFeature,
        /// EGetViewModelSettings and EEnableGatewayMasters return their own results.
        /// </summary>
        public object ExecuteCmd(EcCmd cmd, object[] data)
        {
            // A new configuration only adds a master unit when no device exists yet, using the
            // first available EMI.
            if (cmd == EcCmd.ENewConfiguration && _mainDialogVm.AppInstance.Configuration.Devices.Count == 0)
            {
                WelcomePageViewModel.AddMasterUnitCommand cmdAddMasterUnit = new WelcomePageViewModel.AddMasterUnitCommand(_mainDialogVm, _mainDialogVm.AppInstance.EmiManager.Emis[0]);
                cmdAddMasterUnit.Execute(null);
            }

            if (cmd == EcCmd.ELoadConfiguration)
            {
                // data holds the configuration file, then optionally an EMI file, a command-line
                // argument of the form KEY=VALUE, and a local ENI file.
                string file = (string) data[0];
                string emiFile = data.Length > 1 ? (string) data[1] : null;
                string cmdLineArg = data.Length > 2 ? (string) data[2] : null;
                string localEniFile = data.Length > 3 ? (string)data[3] : null;

                // A missing configuration file is created first from the EMI: a device is built,
                // the tree is refreshed and selected, and the configuration is saved to the
                // requested name so the load below finds it.
                if (!File.Exists(file) && emiFile != null)
                {
                    // Create new device
                    EcEmi emi = new EcEmi { FileName = emiFile };
                    emi.Load(emiFile);

                    EcAppInstance app = _mainDialogVm.AppInstance;
                    EcDevice device = EcDevice.CreateDevice(app.Configuration, emi);
                    app.Configuration.AddDevice(device);

                    _mainDialogVm.UpdateTreeView();
                    _mainDialogVm.SelectFirstDevice();

                    _mainDialogVm.SaveConfiguration(file);
                }

                bool isLoaded = _mainDialogVm.LoadConfiguration(file, true);

                // Parse command line
                if (isLoaded && cmdLineArg != null)
                {
                    // With a command-line argument, success also requires the requested connection
                    // to start; anything malformed leaves the result false.
                    isLoaded = false;

                    // Exactly one "=" is required; the value is split on ":" into server parts for
                    // all three forms.
                    string[] myArgs = cmdLineArg.Split('=');
                    if (myArgs.Length == 2)
                    {
                        string[] server = myArgs[1].Split(':');
                        if (myArgs[0].Equals("CAPTURE"))
                        {
                            CfgMasterGeneralViewModel masterGeneralVm = (CfgMasterGeneralViewModel)_mainDialogVm.SelectedDeviceTreeNode.ViewModels["General"];

                            // Example: "CAPTURE=C:\logs\bus.pcap:5" first splits into ["C",
                            // "\logs\bus.pcap", "5"]; after the drive separator is masked and
                            // restored, server[0] is "C:\logs\bus.pcap" and server[1] is "5".
                            if (server.Length >= 3)
                            {
                                // This is a network path of form '\\server\<path>', fix :<drive>\\ to :<drive>\@DRIVESEP\ so it will be parsed correctly
                                server = myArgs[1].Replace(":\\", "@DRIVESEP").Split(':');
                                // restore drive prefix
                                server[0] = server[0].Replace("@DRIVESEP", ":\\");

                                if (File.Exists(server[0]))
                                {
                                    EcDevice device = _mainDialogVm.SelectedDeviceTreeNode.Device.Device;
                                    
                                    device.SettingsData.Settings.CaptureFile = server[0];
                                    uint temp;
                                    // An index that does not parse as an unsigned number leaves
                                    // the stored capture index unchanged while the file is still
                                    // used.
                                    if (uint.TryParse(server[1], out temp))
                                        device.SettingsData.Settings.CaptureFileIdx = temp;

                                    // The settings are written before the mode switch, so the
                                    // capture connection reads the new file and index.
                                    device.SettingsData.Write(device.SettingsData.Settings, false);
                                    
                                    masterGeneralVm.CurrentMode = EcDeviceCfgSettings.MasterMode.EOffline;
                                    masterGeneralVm.CaptureFileConnect();

                                    isLoaded = true;
                                }
                            }
                        }
                        else if (myArgs[0].Equals("REMOTE"))
                        {
                            CfgMasterGeneralViewModel masterGeneralVm = (CfgMasterGeneralViewModel)_mainDialogVm.SelectedDeviceTreeNode.ViewModels["General"];

                            // REMOTE expects exactly host:port:instance, for example
                            // "REMOTE=plc01:6000:0"; an IPv6 literal has more colons and is not
                            // accepted.
                            if (server.Length == 3)
                            {
                                IPAddress address;
                                // A host name is resolved through DNS and the first IPv4 address
                                // is used; a lookup failure or a host with only IPv6 addresses
                                // leaves the connection unstarted.
                                if (!IPAddress.TryParse(server[0], out address))
                                {
                                    address = null;
                                    IPHostEntry hostEntry;
                                    try
                                    {
                                        hostEntry = Dns.GetHostEntry(server[0]);
                                    }
                                    catch (Exception)
                                    {
                                        hostEntry = null;
                                    }

                                    if (hostEntry != null && hostEntry.AddressList != null)
                                    {
                                        foreach (IPAddress ip in hostEntry.AddressList)
                                        {
                                            if (ip.AddressFamily == AddressFamily.InterNetwork)
                                            {
                                                address = ip;
                                                break;
                                            }
                                        }
                                    }
                                }

                                if (address != null)
                                {
                                    // Port and instance are stored as given without parsing; only
                                    // the address is normalized to its text form.
                                    _mainDialogVm.SelectedDeviceTreeNode.Device.Emi.RemoteSystemGrp["IPAddress"].Value = address.ToString();
                                    _mainDialogVm.SelectedDeviceTreeNode.Device.Emi.RemoteSystemGrp["Port"].Value = server[1];
                                    _mainDialogVm.SelectedDeviceTreeNode.Device.Emi.RemoteSystemGrp["MasterInstance"].Value = server[2];

                                    masterGeneralVm.CurrentMode = EcDeviceCfgSettings.MasterMode.EOffline;
                                    masterGeneralVm.RemoteConnect();

                                    isLoaded = true;
                                }
                            }
                        }
                        else
                        {
                            CfgMasterGeneralViewModel masterGeneralVm = (CfgMasterGeneralViewModel)_mainDialogVm.SelectedDeviceTreeNode.ViewModels["General"];

                            int idx = 0;
                            IPAddress ip;
                            if (IPAddress.TryParse(server[0], out ip))
                            {
                                // The break leaves only the address loop, so when several adapters
                                // carry the address the last of them is chosen.
                                for (int i = 0; i < masterGeneralVm.NetworkAdapters.Count; i++)
                                {
                                    var ipProperties = masterGeneralVm.NetworkAdapters[i].NetworkAdapter.GetIPProperties();
                                    if (ipProperties != null)
                                    {
                                        foreach (var ipAddress in ipProperties.UnicastAddresses)
                                        {
                                            if (ipAddress.Address.AddressFamily != AddressFamily.InterNetwork)
                                                continue;

                                            if (ipAddress.Address.Equals(ip))
                                            {
                                                idx = i;
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                            if (masterGeneralVm.NetworkAdapters.Count > idx)
                            {
                                // In EcLyser mode a local connection is made only when a local ENI
                                // file was supplied, and that file is passed to the view model.
                                if (!ViewModelSettings.UseEcLyserMode || !String.IsNullOrEmpty(localEniFile))
                                {
                                    masterGeneralVm.SelectedNetworkAdapter = masterGeneralVm.NetworkAdapters[idx];
                                    if (ViewModelSettings.UseEcLyserMode)
                                        masterGeneralVm.LocalEniFile = localEniFile;
                                    masterGeneralVm.CurrentMode = EcDeviceCfgSettings.MasterMode.EOffline;
                                    masterGeneralVm.LocalConnect();

                                    isLoaded = true;
                                }
                            }
                        }
                    }
                }

                return isLoaded;
            }
            
            if (cmd == EcCmd.EExportEni)
            {
                string file = (string) data[0];
                // Exports always work on the first device, not the selected one.
                _mainDialogVm.GetFirstDevice().GenerateEni(file);
            }

            if (cmd == EcCmd.EExportEbi)
            {
                string file = (string)data[0];
                EcEniBuilderConfig config = EcEniBuilderConfig.CreateConfiguration(_mainDialogVm.GetFirstDevice().Device.Device.ProcessImage.GetDevice());
                if (config != null)
                    config.SaveConfiguration(file);
            }
            
            if (cmd == EcCmd.EExportProcessVariables)
            {
                string format = (string) data[0];
                string file = (string) data[1];
                _mainDialogVm.ExportProcessVariables(_mainDialogVm.GetFirstDevice(), format, file);
            }
            
            if (cmd == EcCmd.EScanBus)
            {
                _mainDialogVm.ScanBus();
                // Reports whether the scan found any slave on the first device.
                return _mainDialogVm.GetFirstDevice().Device.Device.Slaves.Count > 0;
            }

            if (cmd == EcCmd.EEnableDiagMode)
            {
                return _mainDialogVm.SetMode(OperationMode.EDiagnose);
            }
            
            if (cmd == EcCmd.EExit)
            {
                // Without data the exit code is 0.
                int exitCode = data != null ? (int) data[0] : 0;
                _mainDialogVm.ApplicationExitCode = exitCode;
                _mainDialogVm.Exit();
            }
            
            if (cmd == EcCmd.EHideToolBar)
            {
                _mainDialogVm.ToolBar.Show = false;
            }
          
            // The property path has three dot-separated parts, group.name.attribute, for example
            // "Master.CycleTime.Value" or "DC.Group.Visible"; Fixed and Visible take "true" or
            // "false" and bool.Parse throws on other text. ESetEmiFeature changes the EMI of every
            // configured device, while ESetGlobalEmiFeature changes the EMIs held by the EMI
            // manager that new devices are created from.
            if (cmd == EcCmd.ESetEmiFeature || cmd == EcCmd.ESetGlobalEmiFeature)
            {
                string[] propertyArg = ((string)data[0]).Split('.');
                string val = (string) data[1];

                // The cycle time is also written into the selected device's settings, and only
                // when it parses as an unsigned number; the EMI value below is set either way.
                if (cmd == EcCmd.ESetEmiFeature && data[0].Equals("Master.CycleTime.Value"))
                {
                    uint cycleTime;
                    if (uint.TryParse(val, out cycleTime))
                    {
                        EcDevice device = _mainDialogVm.SelectedDeviceTreeNodeRecursive.Device.Device;
                        device.SettingsData.Settings.CycleTimeUs = cycleTime;
                        device.SettingsData.Write(device.SettingsData.Settings, false);
                    }
                }

                var emis = cmd == EcCmd.ESetEmiFeature 
                    ? _mainDialogVm.AppInstance.Configuration.Devices.Select(device => device.Emi).ToList() 
                    : _mainDialogVm.AppInstance.EmiManager.Emis;

            foreach (var emi in emis)
                {
                    EcEmiGroup grp = null;
                    if (propertyArg[0].Equals("Master"))
                        grp = emi.MasterGrp;
                    else if (propertyArg[0].Equals("LocalSystem"))
                        grp = emi.LocalSystemGrp;
                    else if (propertyArg[0].Equals("RemoteSystem"))
                        grp = emi.RemoteSystemGrp;
                    else if (propertyArg[0].Equals("OfflineDiagnosis"))
                        grp = emi.OfflineDiagnosisGrp;
                    else if (propertyArg[0].Equals("DC"))
                        grp = emi.DcGrp;
                    else if (propertyArg[0].Equals("Features"))
                        grp = emi.FeaturesGrp;
                    else if (propertyArg[0].Equals("Params"))
                        grp = emi.ParamsGrp;

                    // Unknown group names are skipped silently; the name part "Group" addresses
                    // the group's own flags instead of one of its properties.
                    if (grp != null)
                    {
                        if (propertyArg[1].Equals("Group"))
                        {
                            if (propertyArg[2].Equals("Fixed"))
                                grp.Fixed = bool.Parse(val);
                            else if (propertyArg[2].Equals("Visible"))
                                grp.Visible = bool.Parse(val);
                        }
                        else
                        {
                            if (propertyArg[2].Equals("Value"))
                                grp[propertyArg[1]].Value = val;
                            else if (propertyArg[2].Equals("Fixed"))
                                grp[propertyArg[1]].Fixed = bool.Parse(val);
                            else if (propertyArg[2].Equals("Visible"))
                                grp[propertyArg[1]].Visible = bool.Parse(val);
                        }
                    }
                }
            }

            if (cmd == EcCmd.EGetEmiFeature)
            {
                string[] propertyArg = ((string)data[0]).Split('.');

                // data[1] is a device index; an index past the end returns null, and the cycle
                // time is read from the device settings rather than from the EMI.
                int deviceIdx = (int)data[1];
                if (deviceIdx >= _mainDialogVm.AppInstance.Configuration.Devices.Count)
                    return null;

                EcDevice device = _mainDialogVm.AppInstance.Configuration.Devices[deviceIdx];
                if (data[0].Equals("Master.CycleTime.Value"))
                    return device.SettingsData.Settings.CycleTimeUs;

                EcEmi emi = device.Emi;

                EcEmiGroup grp = null;
                if (propertyArg[0].Equals("Master"))
                    grp = emi.MasterGrp;
                else if (propertyArg[0].Equals("LocalSystem"))
                    grp = emi.LocalSystemGrp;
                else if (propertyArg[0].Equals("RemoteSystem"))
                    grp = emi.RemoteSystemGrp;
                else if (propertyArg[0].Equals("OfflineDiagnosis"))
                    grp = emi.OfflineDiagnosisGrp;
                else if (propertyArg[0].Equals("DC"))
                    grp = emi.DcGrp;
                else if (propertyArg[0].Equals("Features"))
                    grp = emi.FeaturesGrp;
                else if (propertyArg[0].Equals("Params"))
                    grp = emi.ParamsGrp;

                if (grp != null)
                {
                    if (propertyArg[1].Equals("Group"))
                    {
                        if (propertyArg[2].Equals("Fixed"))
                            return grp.Fixed;
                        if (propertyArg[2].Equals("Visible"))
                            return grp.Visible;
                    }
                    else
                    {
                        if (propertyArg[2].Equals("Value"))
                            return grp[propertyArg[1]].Value;
                        if (propertyArg[2].Equals("Fixed"))
                            return grp[propertyArg[1]].Fixed;
                        if (propertyArg[2].Equals("Visible"))
                            return grp[propertyArg[1]].Visible;
                    }
                }

                return null;
            }

            if (cmd == EcCmd.ELoadEmiFromStream)
            {
                // Replaces all loaded EMIs with the single EMI read from the stream; nothing
                // changes unless both the file name and the stream are given.
                string filename = data[0] as string;
                Stream stream = data[1] as Stream;

                if (filename != null && stream != null)
                {
                    _mainDialogVm.AppInstance.EmiManager.Emis.Clear();

                    EcEmi emi = new EcEmi { FileName = filename };
                    emi.Load(stream);

                    _mainDialogVm.AppInstance.EmiManager.Emis.Add(emi);
                }
            }
            
            if (cmd == EcCmd.EGetEditCustomProperties)
            {
                // Wraps a variable view model so a plug-in's edits refresh that view; other data
                // yields nothing.
                VariableViewModel varVm = data[0] as VariableViewModel;
                if (varVm != null)
                    return new EcViewEditCustomProperties(varVm.CustomProperties, varVm.ProcessVariable, varVm);
            }

            if (cmd == EcCmd.EUpdateDependencies && _mainDialogVm != null)
            {
                // Errors from the ENI file are hidden only for the duration of this update.
                // Without a selected device node the whole view is refreshed instead.
                if (_mainDialogVm.SelectedDeviceTreeNodeRecursive != null)
                {
                    _mainDialogVm.SelectedDeviceTreeNodeRecursive.Device.Device.EniFile.HideErrors = true;
                    _mainDialogVm.SelectedDeviceTreeNodeRecursive.Device.UpdateDependencies(false);
                    _mainDialogVm.SelectedDeviceTreeNodeRecursive.Device.Device.EniFile.HideErrors = false;
                }
                else
                {
                    _mainDialogVm.ForceRefresh(true);
                }
            }

            if (cmd == EcCmd.ELogMsg)
            {
                string message = data[0] as string;
                int level = data.Length > 1 ? (int) data[1] : 0;
                if (message != null)
                {
                    // Levels above 3 are logged at level 0, and the number is cast directly to the
                    // logger's level enumeration.
                    if (level > 3)
                        level = 0;

                    if (_mainDialogVm != null)
                        _mainDialogVm.Logger.LogMsg((Logger.LogLevel)level, message);
				}
			}

            // data[0] names the setting and data[1] holds its value in the type cast here; names
            // that are not listed are ignored.
            if (cmd == EcCmd.ESetViewModelSettings)
            {
                string property = data[0] as string;
                if (property.Equals("WelcomePageMode"))
                    EcOemDataManager.Instance.Set("WelcomePageMode", "" + (uint)data[1]);
                if (property.Equals("UseTopologyView"))
                    ViewModelSettings.UseTopologyView = (bool)data[1];
                if (property.Equals("AutoSaveConfig"))
                    ViewModelSettings.AutoSaveConfig = (bool)data[1];
                // The toolbar and engine changes below are made whether the mode is switched on or
                // off; only the hidden message codes depend on the new value.
                if (property.Equals("UseEcLyserMode"))
                {
                    ViewModelSettings.UseEcLyserMode = (bool)data[1];

                    if (ViewModelSettings.UseEcLyserMode)
                    {
                        ViewModelSettings.HiddenEniEngineCodes.Clear();
                        ViewModelSettings.HiddenEniEngineCodes.Add(EcEniEngineCode.EWrnEniImportCheckSettings);
                        ViewModelSettings.HiddenEniEngineCodes.Add(EcEniEngineCode.EWrnEniImportCheckSlaves);

                        ViewModelSettings.HiddenCoreCodes.Clear();
                        ViewModelSettings.HiddenCoreCodes.Add(EcCoreCode.EWrnConfigFileFromOtherComputer);
                        ViewModelSettings.HiddenCoreCodes.Add(EcCoreCode.EInfUnableToHandleCoeOdType);
                        ViewModelSettings.HiddenCoreCodes.Add(EcCoreCode.EErrFailedToDetermineSlavePort);
                    }

                    _mainDialogVm.ToolBar.ExportEniBtn.Show = false;
                    _mainDialogVm.ToolBar.CfgBtn.LanguageId = 290000;
                    _mainDialogVm.ToolBar.DiagBtn.LanguageId = 290001;

                    EcEniEngineDefaults.ProcessSlavesWithValidEsiInfo = true;
                }
                if (property.Equals("UseSingleInstanceMode"))
                    ViewModelSettings.UseSingleInstanceMode = (bool)data[1];
                if (property.Equals("WorkingDirectory"))
                    ViewModelSettings.WorkingDirectory = (string)data[1];
                if (property.Equals("UseWutMode"))
                    ViewModelSettings.UseWutMode = (bool)data[1];
            }
            
            if (cmd == EcCmd.EGetViewModelSettings)
            {
                string property = data[0] as string;
                // Settings that are not listed, such as AutoSaveConfig, return null.
                if (property.Equals("WelcomePageMode"))
                    return (uint)EcOemDataManager.Instance.GetAsInt("WelcomePageMode");
                if (property.Equals("UseTopologyView"))
                    return ViewModelSettings.UseTopologyView;
                if (property.Equals("UseEcLyserMode"))
                    return ViewModelSettings.UseEcLyserMode;
                if (property.Equals("UseSingleInstanceMode"))
                    return ViewModelSettings.UseSingleInstanceMode;
                if (property.Equals("WorkingDirectory"))
                    return ViewModelSettings.WorkingDirectory;
                if (property.Equals("UseWutMode"))
                    return ViewModelSettings.UseWutMode;
                return null;
            }

            if (cmd == EcCmd.EGetOemLicenseData)
            {
                object restrictions;
                // The restrictions object is returned to the plug-in as it comes from the engine.
                EcEniEngineApp.CheckRestrictions(null, out restrictions);
                return restrictions;
            }

            if (cmd == EcCmd.EGetDirPath)
            {
                string param = data[0] as string;
                if (param.Equals("InstallDir"))
                    return EcDefaultFileIo.GetInstallDir();

                // The application data path is joined with forward slashes and ends with one; an
                // unknown parameter falls through to null.
                if (param.Equals("AppDataDir"))
                    return Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "/" + EcOemDataManager.Instance.Get("ProductDirName") + "/";
            }

            if (cmd == EcCmd.EAddBlockedSlaveRule)
            {
                string param = data[0] as string;
                object[] values = data[1] as object[];
                if (param == null || values == null)
                    return null;

                EcDefaultSettings.BlockedSlaveRule.EType type;
                
                // Only the vendor-id-and-product-code rule type is supported; the values are
                // stored as given and a successful add still returns null.
                if (param.Equals("VendorIdAndProductCode"))
                    type = EcDefaultSettings.BlockedSlaveRule.EType.EVendorIdAndProductCode;
                else
                    return null;

                EcDefaultSettings.BlockedSlaveRules.Add(new EcDefaultSettings.BlockedSlaveRule { Type = type, Data = values });
            }

            if (cmd == EcCmd.EEnableGatewayMasters)
            {
                EcEniEngineDefaults.EnableGatewayMasters = (bool) data[0];
                return true;
            }

            return null;
        }

        /// <summary>
        /// Builds a new instance of a plug-in tab page, for example when its control must be
        /// recreated, and keeps the old data context so the workspace view model is unchanged.
        /// Returns null if the control is not a plug-in tab page or its type cannot be created
        /// again.
        /// </summary>
        public UserControl RecreateUserControl(WorkspaceViewModel ws, UserControl uc)
        {
            foreach (Plugin plugin in _plugins)
            {
                foreach (PluginWorkspace pluginWs in plugin.Workspaces)
                {
                    if (pluginWs.TabPage == uc)
                    {
                        EcViewPluginUserControl tabPage = (EcViewPluginUserControl) plugin.PluginAssembly.CreateInstance(pluginWs.TabPageName);
                        if (tabPage != null)
                        {
                            tabPage.Main = plugin.Main;
                            tabPage.PluginDataContext = ((EcViewPluginUserControl) uc).PluginDataContext;
                            tabPage.OnLoaded();

                            // The new page replaces the stored one, so later lookups by control
                            // match this instance and no longer the old one.
                            pluginWs.TabPage = tabPage;

                            return tabPage;
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Gives plug-ins one view of the custom properties of a device, a slave, an MDP slot or a
        /// process variable; the constructor used decides which one, and the other lists stay null.
        /// Reads check variable, slot, slave and device in that order. Slot and variable views also
        /// keep their slave, so they return a slave name too.
        /// </summary>
        public class EcViewEditCustomProperties : IEcViewEditCustomProperties
        {
            private readonly EcDevice _device;
            private readonly EcCustomPropertyList _deviceCpl;
            private readonly EcSlave _slave;
            private readonly EcCustomPropertyList _slaveCpl;
            private readonly IEcCustomPropertyList _slotCpl;
            private readonly EcSlaveCfgMdp.Slot _slot;
            private readonly IEcCustomPropertyList _pvCpl;
            private readonly EcSlaveCfgVariables.Variable _pv;
            private readonly VariableViewModel _vvm;

            public EcViewEditCustomProperties(EcCustomPropertyList cp, EcDevice device)
            {
                _device = device;
                _deviceCpl = cp;
            }

            public EcViewEditCustomProperties(EcCustomPropertyList cp, EcSlave slave)
            {
                _slave = slave;
                _slaveCpl = cp;
            }

            public EcViewEditCustomProperties(IEcCustomPropertyList cp, EcSlave slave, EcSlaveCfgMdp.Slot slot)
            {
                _slave = slave;
                _slotCpl = cp;
                _slot = slot;
            }

            /// <summary>
            /// The variable view model is optional; when present, property writes refresh it.
            /// </summary>
            public EcViewEditCustomProperties(IEcCustomPropertyList cp, EcSlaveCfgVariables.Variable processVariable, VariableViewModel vvm = null)
            {
                _slave = processVariable.Slave;
                _pvCpl = cp;
                _pv = processVariable;
                _vvm = vvm;
            }

            public bool IsCustomPropertyOfDevice()
            {
                return _deviceCpl != null;
            }

            public bool IsCustomPropertyOfSlave()
            {
                return _slaveCpl != null;
            }

            public bool IsCustomPropertyOfMdpSlot()
            {
                return _slotCpl != null;
            }

            public bool IsCustomPropertyOfVariable()
            {
                return _pvCpl != null;
            }

            public bool IsAlignmentEntry()
            {
                return _pv != null && _pv.IsAlignmentEntry;
            }

            public string GetSlaveName()
            {
                if (_slave != null)
                    return _slave.Description;
                return null;
            }

            public string GetSlotName()
            {
                if (_slot != null)
                    return _slot.Name;
                return null;
            }

            public string GetVariablePath()
            {
                if (_pv != null)
                    return _pv.Path;

                return null;
            }

            public string GetVariableName()
            {
                if (_pv != null)
                    return _pv.Name;

                return null;
            }

            /// <summary>
            /// When complete names are not editable, the path joined with the default name is
            /// returned; otherwise the custom name, with an empty string when none is set.
            /// </summary>
            public string GetVariableCustomName()
            {
                if (_pv != null)
                {
                    if (!_pv.Slave.Device.Emi.MasterGrp["EditCompleteVariableName"].GetAsBoolean(EcEmiProperty.EObject.EValue))
                        return _pv.Path + _pv.Name;
                    return _pv.CustomName ?? "";
                }

                return null;
            }

            /// <summary>
            /// Example: slave "Term1", PDO "Inputs" and an entry without a name give
            /// "Term1.Inputs.[-]"; null unless the variable has both a PDO and a PDO entry.
            /// </summary>
            public string GetVariableDefaultName()
            {
                if (_pv != null && _pv.Pdo != null && _pv.PdoEntry != null)
                {
                    string entryName = (_pv.PdoEntry.Name != null) ? _pv.PdoEntry.Name : "[-]";
                    return $"{_pv.Slave.Name}.{_pv.Pdo.Name}.{entryName}";
                }

                return null;
            }

            /// <summary>
            /// The complete-name option decides how the slave's variable data stores the name, and
            /// the flag lets a caller skip the dependency update that the write may start.
            /// </summary>
            public void SetVariableCustomName(string variableName, bool skipUpdateDependencies = false)
            {
                if (_pv != null)
                {
                    bool completeName = _pv.Slave.Device.Emi.MasterGrp["EditCompleteVariableName"].GetAsBoolean(EcEmiProperty.EObject.EValue);
                    _pv.Slave.VariablesData.WriteName(_pv, variableName, completeName, skipUpdateDependencies);
                }
            }

            public string GetVariableComment()
            {
                if (_pv != null)
                    return _pv.Comment;
                return null;
            }

            public void SetVariableComment(string variableComment)
            {
                if (_pv != null)
                    _pv.Slave.VariablesData.WriteComment(_pv, variableComment);
            }
            
            /// <summary>
            /// Looks up the key only in the list this view was created for; a view without any list
            /// reports false.
            /// </summary>
            public bool ContainsCustomPropertyKey(string id)
            {
                if (_pvCpl != null)
                    return _pvCpl.ContainsKey(id);

                if (_slotCpl != null)
                    return _slotCpl.ContainsKey(id);
                
                if (_slaveCpl != null)
                    return _slaveCpl.ContainsKey(id);
                
                return _deviceCpl != null && _deviceCpl.ContainsKey(id);
            }

            public string[] GetCustomPropertiesKeys()
            {
                if (_pvCpl != null)
                    return _pvCpl.Keys;
                
                if (_slotCpl != null)
                    return _slotCpl.Keys;
                
                if (_slaveCpl != null)
                    return _slaveCpl.Keys;
                
                if (_deviceCpl != null)
                    return _deviceCpl.Keys;

                return null;
            }

            public string GetCustomProperty(string key)
            {
                if (_pvCpl != null)
                    return _pvCpl[key];

                if (_slotCpl != null)
                    return _slotCpl[key];
                
                if (_slaveCpl != null)
                    return _slaveCpl[key];
                
                if (_deviceCpl != null)
                    return _deviceCpl[key];

                return null;
            }

            /// <summary>
            /// Writes to every list that is set, which is just the one chosen by the constructor,
            /// then refreshes the attached variable view if any.
            /// </summary>
            public void SetCustomProperty(string key, string val)
            {
                if (_pvCpl != null)
                    _pvCpl[key] = val;

                if (_slotCpl != null)
                    _slotCpl[key] = val;

                if (_slaveCpl != null)
                    _slaveCpl[key] = val;
                
                if (_deviceCpl != null)
                    _deviceCpl[key] = val;

                if (_vvm != null)
                    _vvm.Refresh();
            }

            /// <summary>
            /// The property name is not used; any change refreshes the attached variable view.
            /// </summary>
            public void OnPropertyChanged(string propertyName)
            {
                if (_vvm != null)
                    _vvm.Refresh();
            }
        }

        /// <summary>
        /// Cache entry for OnUpdateDependencies: the device it belongs to and whether its next
        /// update call should be skipped once.
        /// </summary>
        private class UpdateDependencyCacheElem
        {
            public EcDevice Device { get; set; }
            public bool Trigger { get; set; }
        }
    }
}
