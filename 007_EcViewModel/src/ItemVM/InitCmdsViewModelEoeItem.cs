using System;
using System.Collections.ObjectModel;
using EcCore;

namespace EcViewModel.ItemVM
{
    /// <summary>
    /// ViewModel class for an EoE initialisation command item. The EoE commands come from the
    /// slave's network description; the slave's list offers no write, so they are only shown.
    /// </summary>
    public class InitCmdsViewModelEoeItem : InitCmdsViewModelItem
    {
        /// <summary>
        /// All EoE initialisation commands of the slave.
        /// </summary>
        public ReadOnlyCollection<EcSlaveCfgEoe.InitCmd> InfoCommands { get; set; }

        protected override bool EditItem(object initCmdObject)
        {
            return false;
        }

        protected override bool DeleteItem(object initCmdObject)
        {
            var cmd = initCmdObject as EcSlaveCfgEoe.InitCmd;
            return cmd != null && Parent.Slave.EoeData.InitCmds.Remove(cmd);
        }

        protected override bool CanMoveItem(object initCmdObject, int step)
        {
            var cmds = Parent.Slave.EoeData.InitCmds;
            int idx = cmds.IndexOf(initCmdObject as EcSlaveCfgEoe.InitCmd);
            return idx >= 0 && idx + step >= 0 && idx + step < cmds.Count;
        }

        protected override bool MoveItem(object initCmdObject, int step)
        {
            if (!CanMoveItem(initCmdObject, step))
            {
                return false;
            }
            var cmds = Parent.Slave.EoeData.InitCmds;
            var cmd = (EcSlaveCfgEoe.InitCmd)initCmdObject;
            int idx = cmds.IndexOf(cmd);
            cmds.RemoveAt(idx);
            cmds.Insert(idx + step, cmd);
            return true;
        }

        /// <summary>
        /// Takes the data entered in the list into the command.
        /// </summary>
        protected override void Return()
        {
            var cmd = InitCmdObject as EcSlaveCfgEoe.InitCmd;
            if (cmd != null)
            {
                cmd.Data = EcEniEngine.EcTypeConverter.ConvertStringToByteArray(Data);
                Parent.Update();
            }
        }
    }
}
