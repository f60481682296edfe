/*
 * Adapts the EcView device configuration view: it names the plugin tabs to show, strips entries
 * from EcView menus and removes workspace tabs the plugin does not support. UpdateMenu runs per
 * menu and keeps the menu modifier. For the main menu it also records the File menu together with
 * its load and save-as entries while removing them. SortWorkspaces runs after each tab selection;
 * when the expert mode flag changes it calls UpdateExpertMenu, which puts those two entries back
 * or removes them again, so that method acts only after the main menu was processed.
 * SortWorkspaces also notifies plugin views of a changed tree selection and drops hidden plugin
 * tabs and a fixed set of EcView tabs.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using EcResources.Language;
using EcViewModel;
using EcViewModel.TreeTabVM.DeviceVM;
using EcViewModel.TreeTabVM.RootVM;
using EcViewModel.TreeTabVM.SlaveVM;
using EcViewPlugin;
using Pelnolia.Fieldbus.VPEtherCAT.UI.Model;

namespace Pelnolia.Fieldbus.VPEtherCAT.UI
{
    /// <summary>
    ///  Class manages the creation and behaviour of the plugin tabviews. The EcView creates this plugin as part of the "Device"-configuration view
    ///  and calls GetTabPlugins() to recover the plugin views.
    /// </summary>
    public class EcPluginMain : EcViewPluginBase
    {
        /// <summary>
        /// Tree node last passed on to the plugin views. SortWorkspaces compares it by reference,
        /// so an unchanged selection does not trigger OnUserSelectionChanged again. It is reset to
        /// null outside config mode.
        /// </summary>
        private object _lastSelectedDevice;

        /// <summary>
        ///  Define which menu entries shall be removed from the EcView standard ui.
        /// </summary>
        public static bool ReduceMenuToStandaloneVersion { get; set; }

        /// <summary>
        ///  Names of the plugin views provided to the EcView.
        /// </summary>
        public override string[] GetTabPlugins()
        {
            // Returns the field itself, which is an empty array when no WPF Application existed at
            // construction.
            return _plugInViews;
        }

        /// <summary>
        ///  Define the EcView UI mode, either standalone or CEx.
        /// </summary>
        public static bool IsStandAloneVersion { get; set; }

        /// <summary>
        ///  Static constructor, initialize static options
        /// </summary>
        static EcPluginMain()
        {
            // Both flags default to true and are shared by all instances; UpdateMenu returns early
            // when ReduceMenuToStandaloneVersion is false.
            ReduceMenuToStandaloneVersion = true;
            IsStandAloneVersion = true;
        }

        /// <summary>
        /// Mapping between EcView widget and EcPlugin widget
        /// </summary>
        private readonly Dictionary<object, object> _findViewMapping = new Dictionary<object, object>();
        /// <summary>
        /// Simple class names of the four plugin views, produced by nameof, for example
        /// "VPParameterView".
        /// </summary>
        private readonly string[] _plugInViews =
        {
            nameof(VPEcMasterIpConfiguration),
            nameof(VPAddressOverviewTabView),
            nameof(VPEaAddressOverview),
            nameof(VPParameterView),
        };

        /// <inheritdoc cref="EcViewPluginBase"/>
        public EcPluginMain()
        {
            // Without a running WPF Application no plugin tab is offered. The readonly field can
            // still be reassigned here because this is the constructor.
            if( System.Windows.Application.Current == null )
                _plugInViews = new string[0];
        }

        /// <summary>
        ///  Define which menu entries shall be removed from the EcView standard ui.
        /// </summary>
        public override void UpdateMenu(IEcViewMenuModifier modifier, EMenuType type, object menu)
        {
            // When the flag is false, no menu is changed and the modifier is not stored, so
            // UpdateExpertMenu has nothing to work with unless an earlier call stored it.
            if (ReduceMenuToStandaloneVersion == false)
            {
                return;
            }

            // for expert mode menu changes
            _menuModifier = modifier;

            // Menu types not listed here are left unchanged, and the device configuration and
            // device diagnosis menus share one cleanup.
            switch (type)
            {
                // Only the main menu records the File menu entries that UpdateExpertMenu uses
                // later.
                case EMenuType.EMain:
                    {
                        RemoveMainMenuEntries(modifier, menu);
                        break;
                    }
                case EMenuType.EConfigDevice:
                case EMenuType.EDiagDevice:
                    {
                        RemoveMasterSystemContextMenuEntries(modifier, menu);
                        break;
                    }
                case EMenuType.EConfigSlave:
                    {
                        RemoveSlaveContextMenuEntries(modifier, menu);
                        break;
                    }
            }
        }

        /// <summary>
        ///  Sort method call after every selection of an EcView tab. The method filters the
        ///  list of available EcView tabs and forwards changed selections to the plugin views.
        /// </summary>
        public override void SortWorkspaces(List<object> workspaces, int masterMode, bool configMode, bool expertMode)
        {
            // Workaround to update window menu (new EcView)
            if (_isExpertMode != expertMode)
            {
                // The stored flag is updated first because UpdateExpertMenu reads _isExpertMode to
                // decide between adding and removing the load and save-as entries. The field
                // starts false, so the first call with expertMode true adds them back.
                _isExpertMode = expertMode;
                UpdateExpertMenu();
            }

            // Only continue when at least one plugin tab is present
            var modePluginTabVm = workspaces.FirstOrDefault(ws => ws is PluginTabViewModel) as PluginTabViewModel;
            if (modePluginTabVm == null)
                return;

            // Stays true for masterMode values other than 0, 1 and 2, so plugin views are then
            // always notified and _lastSelectedDevice keeps its value.
            bool processSelectedItem = true;
            switch (masterMode)
            {
                case 0: // Master Mode selected
                    {
                        // Example: two calls with the same device node. The first stores the node
                        // and notifies the plugins; the second finds the same reference and sets
                        // processSelectedItem to false.
                        if (this._lastSelectedDevice == modePluginTabVm.MainViewModel.SelectedDeviceTreeNode)
                            processSelectedItem = false;
                        else
                            this._lastSelectedDevice = modePluginTabVm.MainViewModel.SelectedDeviceTreeNode;
                    }
                    break;
                case 1: // Slave Mode
                    {
                        if (this._lastSelectedDevice == modePluginTabVm.MainViewModel.SelectedSlaveTreeNode)
                            processSelectedItem = false;
                        else
                            this._lastSelectedDevice = modePluginTabVm.MainViewModel.SelectedSlaveTreeNode;
                    }
                    break;
                case 2: // Mdp Mode
                    {
                        if (this._lastSelectedDevice == modePluginTabVm.MainViewModel.SelectedMdpSlotTreeNode)
                            processSelectedItem = false;
                        else
                            this._lastSelectedDevice = modePluginTabVm.MainViewModel.SelectedMdpSlotTreeNode;
                    }
                    break;
            }

            // Outside config mode no plugin view is notified, so the selection is not kept as seen.
            if (!configMode)
                this._lastSelectedDevice = null;

            // Tabs to remove are collected here and removed after the loop, because removing from
            // workspaces inside its own foreach would throw InvalidOperationException. The
            // capacity is only an initial size.
            var eaMaster = new List<object>(GetTabPlugins().Length);
            // Same language text as the tab name returned by VPEcMasterIpConfiguration, used to
            // find that tab by its display name.
            string langText = EcLanguageManager.Instance.GetText(29158);

            foreach (object w in workspaces)
            {
                // Only PluginTabViewModel workspaces are inspected here; EcView's own tabs are
                // handled after the loop.
                if (w is PluginTabViewModel modeTabVm)
                {
                    IVPPlugInControl plugin;
                    if (IsStandAloneVersion)
                    {
                        // The standalone UI does not show the master IP configuration tab
                        var plugInTabVm = modeTabVm;
                        var tabVm = plugInTabVm as WorkspaceViewModel;
                        if (plugInTabVm != null && tabVm.DisplayName == langText)
                        {
                            eaMaster.Add(tabVm);
                            // In the standalone version this tab is removed whether or not config
                            // mode is on, and its plugin is not notified of the selection.
                            continue;
                        }
                    }

                    // Recover the plugin from our tab (treetab) view model
                    plugin = modeTabVm.PluginUserControl as IVPPlugInControl;
                    if (configMode)
                    {
                        if (plugin != null)
                        {
                            // A plugin that hides itself still receives the selection change
                            // below, even though its tab is removed.
                            if (plugin.DisplayControl == false)
                            {
                                eaMaster.Add(modeTabVm);
                            }

                            // Added input checking to prevent the update of unchanged selection items 
                            if (processSelectedItem)
                            {
                                // On a changed selection every plugin tab in config mode is
                                // notified, not only the one being shown.
                                plugin.OnUserSelectionChanged(modeTabVm);
                            }
                        }
                    }
                    else
                    {
                        // Outside config mode every plugin tab is removed.
                        eaMaster.Add(modeTabVm);
                    }
                }
            }

            // Remove all unnecessary vps tabs.
            eaMaster.ForEach(w =>
            {
                // List<T>.Remove uses equality and deletes only the first matching entry.
                workspaces.Remove(w);
            });

            // Remove the EcView tabs which are not supported
            var slaveVarInfo = workspaces.FirstOrDefault(tab => tab is SlaveCfgVariablesInfoTabViewModel);
            // Each of these lookups removes only the first tab of its type; any further tab of the
            // same type stays. The trace data, cyclic task and slave variable tabs are dropped
            // regardless of mode.
            if (slaveVarInfo != null)
            {
                workspaces.Remove(slaveVarInfo);
            }

            var traceConfigView = workspaces.FirstOrDefault(tab => tab is MasterCfgTraceDataTabViewModel);
            if (traceConfigView != null)
            {
                workspaces.Remove(traceConfigView);
            }


            var cyclicTasksView = workspaces.FirstOrDefault(tab => tab is MasterCfgCyclicTasksTabViewModel);
            if (cyclicTasksView != null)
            {
                workspaces.Remove(cyclicTasksView);
            }

            var regSlaveTabView = workspaces.FirstOrDefault(tab => tab is SlaveCfgCyclicTasksTabViewModel);
            if (regSlaveTabView != null)
            {
                workspaces.Remove(regSlaveTabView);
            }


            // Device copy tool, seems not to be working (no drag and drop support from master -> slave).
            var copyView = workspaces.OfType<MasterCfgSlaveToSlaveCopyTabViewModel>().FirstOrDefault();
            if (copyView != null)
            {
                workspaces.Remove(copyView);
            }

            // Device performance the EcView configures the values for these views upon connect of the device. The values are not changed once the device is configured in EcView.
            //        Therefore removes no options for the user
            var performanceView = workspaces.OfType<MasterDiagPerformanceTabViewModel>().FirstOrDefault();
            if (performanceView != null)
            {
                workspaces.Remove(performanceView);
            }

            // Device watchlist, configuration equal to performance view
            var watchlistView = workspaces.OfType<MasterDiagWatchlistTabViewModel>().FirstOrDefault();
            if (watchlistView != null)
            {
                workspaces.Remove(watchlistView);
            }
        }

        /// <summary>
        ///  Request a local mapping between EcView and plugin elements.
        /// </summary>
        public override object FindViewByTabViewModel(object view)
        {
            // Returns the mapped object when an entry exists and otherwise the argument itself. A
            // null view makes ContainsKey throw ArgumentNullException.
            if (this._findViewMapping.ContainsKey(view))
                return this._findViewMapping[view];
            return view;
        }

        private bool _isExpertMode;
        /// <summary>
        /// Set by UpdateMenu and RemoveMainMenuEntries. UpdateExpertMenu uses these fields to
        /// restore or remove the load and save-as entries of the menu stored in _fileMenuItem.
        /// </summary>
        private IEcViewMenuModifier _menuModifier;
        private object _fileMenuItem;
        private object _saveMenuAsItem;
        private object _loadMenuItem;

        private void UpdateExpertMenu()
        {
            // Before the main menu has been processed, or while menu reduction has never run,
            // there is nothing to restore or remove.
            if (this._fileMenuItem == null || this._menuModifier == null)
                return;

            // Both entries must have been found in the File menu; if either one was missing,
            // neither is touched.
            if (_loadMenuItem != null && this._saveMenuAsItem != null)
            {
                if (_isExpertMode)
                {
                    // Adding goes straight to the MenuItemViewModel collection, while removing
                    // goes through the modifier. If the stored File menu object is not a
                    // MenuItemViewModel, nothing is added.
                    var fileMenu = this._fileMenuItem as MenuItemViewModel;
                    fileMenu?.MenuItems.Add(this._loadMenuItem as MenuItemViewModel);
                    fileMenu?.MenuItems.Add(this._saveMenuAsItem as MenuItemViewModel);
                }
                else
                {
                    this._menuModifier?.Remove(this._fileMenuItem, this._loadMenuItem);
                    this._menuModifier?.Remove(this._fileMenuItem, this._saveMenuAsItem);
                }
            }
        }

        private void RemoveMasterSystemContextMenuEntries(IEcViewMenuModifier modifier, object menu)
        {
            // The item list is fetched once and walked in its original order while entries are
            // removed from the menu.
            object[] items = modifier.GetItems(menu);
            var languageManager = EcLanguageManager.Instance;
            // Set after an entry whose following separator must go (text 245 removed, or text 52
            // kept). The next entry with an empty name is then removed and the flag is cleared.
            bool isSeparator = false;

            foreach (object menuEntry in items)
            {
                string name = modifier.GetName(menuEntry);
                if (name == languageManager.GetText(203))
                {
                    modifier.Remove(menu, menuEntry);
                }
                else if (name == languageManager.GetText(204))
                {
                    modifier.Remove(menu, menuEntry);
                }
                else if (name == languageManager.GetText(245))
                {
                    modifier.Remove(menu, menuEntry);
                    isSeparator = true;
                }
                else if ((name == languageManager.GetText(243)) && !IsStandAloneVersion)
                {
                    modifier.Remove(menu, menuEntry);
                }
                else if (name == languageManager.GetText(52))
                {
                    isSeparator = true;
                }
                else if (name == languageManager.GetText(209))
                {
                    modifier.Remove(menu, menuEntry);
                }
                else if (name == languageManager.GetText(251))
                {
                    modifier.Remove(menu, menuEntry);
                }
                // Remove the separator following a removed entry
                else if ((string.IsNullOrEmpty(name)) & isSeparator)
                {
                    // Example: entries [text 245, empty, X] remove both the first and the
                    // empty-named one. With [text 52, Y, empty], the flag survives Y and the empty
                    // entry is still removed.
                    modifier.Remove(menu, menuEntry);
                    isSeparator = false;
                }
            }
        }

        private void RemoveSlaveContextMenuEntries(IEcViewMenuModifier modifier, object menu)
        {
            // Removal here goes by language id through the modifier, unlike the other menus, which
            // compare entry names with translated texts.
            modifier.RemoveByLangId(menu, 213);

            modifier.RemoveByLangId(menu, 248);

            modifier.RemoveByLangId(menu, 249);
        }

        private void RemoveMainMenuEntries(IEcViewMenuModifier modifier, object menu)
        {
            // Top-level menus are found by comparing their names with language texts 1, 50, 30 and
            // 40; any other menu is left as it is.
            object[] items = modifier.GetItems(menu);
            var languageManager = EcLanguageManager.Instance;

            // Clean standard menu layout
            foreach (object menuEntry in items)
            {
                string name = modifier.GetName(menuEntry);

                // File MenuItems
                if (name == languageManager.GetText(1))
                {
                    // Kept for UpdateExpertMenu, which later adds the load and save-as entries
                    // back to this menu.
                    _fileMenuItem = menuEntry;
                    var entries = modifier.GetItems(menuEntry);
                    foreach (object menuTerm in entries)
                    {
                        string xName = modifier.GetName(menuTerm);
                        if (xName == languageManager.GetText(2))
                        {
                            modifier.Remove(menuEntry, menuTerm); 
                        }
                        else if (xName == languageManager.GetText(3))
                        {
                            modifier.Remove(menuEntry, menuTerm);
                            // The removed entry is kept so that UpdateExpertMenu can add it back
                            // in expert mode; the same applies to the save-as entry below.
                            _loadMenuItem = menuTerm;
                        }
                        else if (xName == languageManager.GetText(5))
                        {
                            modifier.Remove(menuEntry, menuTerm);
                            _saveMenuAsItem = menuTerm;
                        }
                        else if (xName == languageManager.GetText(245))
                        {
                            modifier.Remove(menuEntry, menuTerm); 
                        }
                        else if (xName == languageManager.GetText(223))
                        {
                            modifier.Remove(menuEntry, menuTerm);
                        }
                        else if (xName == languageManager.GetText(204))
                        {
                            modifier.Remove(menuEntry, menuTerm);
                        }
                        else if (xName == languageManager.GetText(53))
                        {
                            modifier.Remove(menuEntry, menuTerm);
                        }
                        else if (xName == languageManager.GetText(220))
                        {
                            modifier.Remove(menuEntry, menuTerm);
                        }
                        else if (xName == languageManager.GetText(8))
                        {
                            modifier.Remove(menuEntry, menuTerm);
                        }
                        else if (string.IsNullOrEmpty(xName))
                        {
                            // Empty-named entries are removed everywhere in this submenu, not only
                            // after a removed entry.
                            modifier.Remove(menuEntry, menuTerm);
                        }
                    }
                }
                else if (name == languageManager.GetText(50))
                {
                    var entries = modifier.GetItems(menuEntry);
                    foreach (object menuTerm in entries)
                    {
                        string xName = modifier.GetName(menuTerm);
                        if (xName == languageManager.GetText(246))
                        {
                            modifier.Remove(menuEntry, menuTerm);
                        }
                        else if (xName == languageManager.GetText(53))
                        {
                            modifier.Remove(menuEntry, menuTerm);
                        }
                        else if (xName == languageManager.GetText(251))
                        {
                            modifier.Remove(menuEntry, menuTerm);
                        }
                        else if (xName == languageManager.GetText(204))
                        {
                            modifier.Remove(menuEntry, menuTerm);
                        }
                        else if (xName == languageManager.GetText(245))
                        {
                            modifier.Remove(menuEntry, menuTerm);
                        }
                        else if (xName == languageManager.GetText(57))
                        {
                            modifier.Remove(menuEntry, menuTerm);
                        }
                        else if (string.IsNullOrEmpty(xName))
                        {
                            modifier.Remove(menuEntry, menuTerm);
                        }
                    }
                }
                else if (name == languageManager.GetText(30))
                {
                    var entries = modifier.GetItems(menuEntry);
                    foreach (object menuTerm in entries)
                    {
                        string xName = modifier.GetName(menuTerm);
                        // These are three independent checks instead of an else chain, so each
                        // entry is compared with all three texts.
                        if (xName == languageManager.GetText(32))
                        {
                            modifier.Remove(menuEntry, menuTerm);
                        }

                        if (xName == languageManager.GetText(253))
                        {
                            modifier.Remove(menuEntry, menuTerm);
                        }

                        if (xName == languageManager.GetText(31))
                        {
                            modifier.Remove(menuEntry, menuTerm);
                        }
                    }
                }
                else if (name == languageManager.GetText(40))
                {
                    // The separator flag is local to this submenu: only the empty-named entry
                    // after a removed text-42 entry is removed, and other separators stay.
                    bool isSeparator = false;
                    var entries = modifier.GetItems(menuEntry);
                    foreach (object menuTerm in entries)
                    {
                        string xName = modifier.GetName(menuTerm);
                        if (xName == languageManager.GetText(42))
                        {
                            modifier.Remove(menuEntry, menuTerm);
                            isSeparator = true;
                        }
                        else if ((string.IsNullOrEmpty(xName)) & isSeparator)
                        {
                            modifier.Remove(menuEntry, menuTerm);
                            isSeparator = false;
                        }
                    }
                }
            }
        }
    }
}
