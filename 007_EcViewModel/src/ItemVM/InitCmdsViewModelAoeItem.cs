using System;
using System.Collections.ObjectModel;
using EcCore;

namespace EcViewModel.ItemVM
{
    /// <summary>
    /// ViewModel class for an AoE initialisation command item; it is listed, moved and deleted,
    /// but not edited.
    /// </summary>
    public class InitCmdsViewModelAoeItem : InitCmdsViewModelItem
    {
        /// <summary>
        /// All AoE initialisation commands of the slave.
        /// </summary>
        public ReadOnlyCollection<EcSlaveCfgAoe.InitCmd> InfoCommands { get; set; }

        protected override bool EditItem(object initCmdObject)
        {
            return false;
        }

        protected override bool DeleteItem(object initCmdObject)
        {
            var cmd = initCmdObject as EcSlaveCfgAoe.InitCmd;
            return cmd != null && Parent.Slave.AoeData.RemoveInitCmd(cmd);
        }

        protected override bool CanMoveItem(object initCmdObject, int step)
        {
            var cmd = initCmdObject as EcSlaveCfgAoe.InitCmd;
            return cmd != null && Parent.Slave.AoeData.CanMoveInitCmd(cmd, step);
        }

        protected override bool MoveItem(object initCmdObject, int step)
        {
            var cmd = initCmdObject as EcSlaveCfgAoe.InitCmd;
            if (cmd == null || !Parent.Slave.AoeData.CanMoveInitCmd(cmd, step))
            {
                return false;
            }
            Parent.Slave.AoeData.MoveInitCmd2(cmd, step);
            return true;
        }

        /// <summary>
        /// Writes the data entered in the list into the command.
        /// </summary>
        protected override void Return()
        {
            var cmd = InitCmdObject as EcSlaveCfgAoe.InitCmd;
            if (cmd == null)
            {
                return;
            }
            cmd.Data = EcEniEngine.EcTypeConverter.ConvertStringToByteArray(Data);
            Parent.Slave.AoeData.EditInitCmd(cmd);
            Parent.Update();
        }
    }
}
