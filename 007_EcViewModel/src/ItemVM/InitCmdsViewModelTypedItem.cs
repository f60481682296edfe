using System;
using System.Collections.ObjectModel;
using EcCore;
using EcEniEngine;

namespace EcViewModel.ItemVM
{
    /// <summary>
    /// Shared part of the CoE, SoE, EoE and AoE initialisation command items: the list actions
    /// on a command of type TCmd, which each protocol hands on to its own command list.
    /// </summary>
    public abstract class InitCmdsViewModelTypedItem<TCmd> : InitCmdsViewModelItem
        where TCmd : EcSlaveCfgInitCmd, new()
    {
        /// <summary>
        /// All initialisation commands of the slave for this protocol.
        /// </summary>
        public ReadOnlyCollection<TCmd> InfoCommands { get; set; }

        protected abstract bool RemoveCmd(TCmd cmd);
        protected abstract bool CanMoveCmd(TCmd cmd, int step);
        protected abstract void MoveCmd(TCmd cmd, int step);
        /// <summary>Stores the changed command in the slave's list.</summary>
        protected abstract void EditCmd(TCmd cmd);

        /// <summary>
        /// Shows the edit dialog for cmd and copies the entered values back on OK; a protocol
        /// without an edit dialog returns false.
        /// </summary>
        protected virtual bool ShowEditDialog(TCmd cmd, bool editMode)
        {
            return false;
        }

        /// <summary>
        /// Creates a new command, as a copy of itemToCopy when given (copyOwnFields copies the
        /// protocol's own fields), through the edit dialog, and adds it on OK.
        /// </summary>
        protected void AddNew(object itemToCopy, Action<TCmd, TCmd> copyOwnFields, Action<TCmd> add)
        {
            var source = itemToCopy as TCmd;
            var cmd = new TCmd();
            if (source != null)
            {
                copyOwnFields(source, cmd);
                cmd.Comment = source.Comment;
                cmd.Data = source.Data;
                cmd.Transition.AddRange(source.Transition);
            }
            if (ShowEditDialog(cmd, false))
            {
                add(cmd);
                Parent.Update();
            }
        }

        protected override bool EditItem(object initCmdObject)
        {
            var cmd = initCmdObject as TCmd;
            if (cmd == null || !ShowEditDialog(cmd, true))
            {
                return false;
            }
            EditCmd(cmd);
            Parent.ListSelectionHelper.LastAction = ListSelectionHelper.ELastAction.EUpdatedItem;
            Parent.Update();
            return true;
        }

        protected override bool DeleteItem(object initCmdObject)
        {
            var cmd = initCmdObject as TCmd;
            return cmd != null && RemoveCmd(cmd);
        }

        protected override bool CanMoveItem(object initCmdObject, int step)
        {
            var cmd = initCmdObject as TCmd;
            return cmd != null && CanMoveCmd(cmd, step);
        }

        protected override bool MoveItem(object initCmdObject, int step)
        {
            if (!CanMoveItem(initCmdObject, step))
            {
                return false;
            }
            MoveCmd((TCmd)initCmdObject, step);
            return true;
        }

        /// <summary>
        /// Writes the data entered in the list into the command.
        /// </summary>
        protected override void Return()
        {
            var cmd = InitCmdObject as TCmd;
            if (cmd == null)
            {
                return;
            }
            cmd.Data = EcTypeConverter.ConvertStringToByteArray(Data);
            EditCmd(cmd);
            Parent.Update();
        }
    }
}
