using EcCore;

namespace EcViewModel.ItemVM
{
    /// <summary>
    /// ViewModel class for an EoE initialisation command item. The EoE commands come from the
    /// slave's network description; the slave's list offers no write, so they are only shown.
    /// </summary>
    public class InitCmdsViewModelEoeItem : InitCmdsViewModelTypedItem<EcSlaveCfgEoe.InitCmd>
    {
        protected override bool RemoveCmd(EcSlaveCfgEoe.InitCmd cmd) => Parent.Slave.EoeData.InitCmds.Remove(cmd);

        protected override bool CanMoveCmd(EcSlaveCfgEoe.InitCmd cmd, int step)
        {
            var cmds = Parent.Slave.EoeData.InitCmds;
            int idx = cmds.IndexOf(cmd);
            return idx >= 0 && idx + step >= 0 && idx + step < cmds.Count;
        }

        protected override void MoveCmd(EcSlaveCfgEoe.InitCmd cmd, int step)
        {
            var cmds = Parent.Slave.EoeData.InitCmds;
            int idx = cmds.IndexOf(cmd);
            cmds.RemoveAt(idx);
            cmds.Insert(idx + step, cmd);
        }

        /// <summary>The command is changed in place; there is no list entry to update.</summary>
        protected override void EditCmd(EcSlaveCfgEoe.InitCmd cmd)
        {
        }
    }
}
