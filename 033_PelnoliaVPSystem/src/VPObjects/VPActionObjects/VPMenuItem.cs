/*
 * Adapts an item UI into a context-menu entry: its caption, the command the owner represents, and
 * child entries drawn from the owner's commands. Every value is computed on read from
 * ItemUI.ItemUIOwner, so the menu reflects the owner's current state. Dispose only drops that
 * link; afterwards Command is null and MenuItems is empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using Pelnolia.VPSystem.VPManagement.CommandManagement;

namespace Pelnolia.VPSystem.VPObjects.VPActionObjects
{
    public class VPMenuItem : IVPMenuItem, IDisposable
    {
        #region ctor

        /// <summary>
        /// Link to the item UI whose owner supplies the command, caption and sub-commands. It is
        /// null after Dispose.
        /// </summary>
        public IVPItemUI ItemUI { get; set; }

        public VPMenuItem(IVPItemUI itemOwner)
        {
            ItemUI = itemOwner;
            MenuCaption = string.Empty;
        }
        #endregion

        #region Commands

        /// <summary>
        /// Get the command of the element.
        /// Only available when the object derivates from VPCommand.
        /// </summary>
        public VPCommand Command
        {
            get
            {
                // Returns the owner itself when it is a VPCommand. Returns null when it is not, or
                // when any link in the chain is missing.
                if ((ItemUI != null) && (ItemUI.ItemUIOwner != null) && (ItemUI.ItemUIOwner is VPCommand))
                    return (VPCommand) ItemUI.ItemUIOwner;

                return null;
            }
        }

        /// <summary>
        /// Obsolete. Use the Menu Command property.
        /// </summary>
        [Obsolete("use the command property")]
        public object MenuUiCommand
        {
            get { return Command; }
        }

        public object MenuUiCommandParameter { get; set; }

        public string MenuCaption
        {
            get
            {
                // A non-empty caption that was set explicitly wins. Otherwise the owner's menu
                // caption is used, then its tree caption. If neither applies, _caption is returned
                // as is: empty after construction, or whatever was last assigned.
                if (!string.IsNullOrEmpty(_caption))
                    return _caption;

                if (ItemUI != null && ItemUI.ItemUIOwner != null)
                {
                    var ext = ItemUI.ItemUIOwner as IVPMenuItemExtension;

                    if (ext != null)
                        return ext.MenuCaption;

                    var itemExt = ItemUI.ItemUIOwner as IVPTreeItemExtension;

                    if (itemExt != null)
                        return itemExt.TreeCaption;
                }

                return _caption;
            }
            set => _caption = value;
        }

        public IEnumerable<object> MenuItems
        {
            get
            {
                if (ItemUI != null)
                {
                    var executer = ItemUI.ItemUIOwner as IVPCommandExecuter;

                    if (executer != null)
                    {
                        if (executer.Commands == null)
                            yield break;

                        // Yields only commands placed in the context menu and not flagged
                        // multi-select. The iterator is lazy, so it is filtered again on each
                        // enumeration.
                        foreach (var command in executer.Commands.Where(command => command.UiPlacement.IsContextMenu && !command.UiStates.IsMultiSelect))
                        {
                            // A VPCommandSeparator is replaced by a WPF Separator so the menu
                            // draws a divider instead of a command entry.
                            if (command is VPCommandSeparator)
                                yield return new Separator();
                            else
                                yield return command;
                        }
                    }
                }
            }
        }

        #endregion

        #region Methods

        public void Dispose()
        {
            ItemUI = null;
        }

        public bool HasMenuItems
        {
            // Any() stops at the first yielded entry, so at most one matching command is
            // materialised.
            get { return MenuItems.Any(); }
        }

        #endregion

        public bool IsMultiSelect
        {
            get
            {
                // ItemUI must be non-null here, so this must not be read after Dispose. It is true
                // only when the owner is a VPCommand flagged multi-select.
                var command = ItemUI.ItemUIOwner as VPCommand;
                return (command != null) && command.UiStates.IsMultiSelect;
            }
        }

        #region Fields

        private string _caption;

        #endregion

    }
}
