using EcCore;

namespace EcViewModel.ItemVM
{
    /// <summary>
    /// ViewModel class for an AoE initialisation command item; it is listed, moved and deleted,
    /// but not edited.
    /// </summary>
    public class InitCmdsViewModelAoeItem : InitCmdsViewModelTypedItem<EcSlaveCfgAoe.InitCmd>
    {
        protected override bool RemoveCmd(EcSlaveCfgAoe.InitCmd cmd) => Parent.Slave.AoeData.RemoveInitCmd(cmd);
        protected override bool CanMoveCmd(EcSlaveCfgAoe.InitCmd cmd, int step) => Parent.Slave.AoeData.CanMoveInitCmd(cmd, step);
        protected override void MoveCmd(EcSlaveCfgAoe.InitCmd cmd, int step) => Parent.Slave.AoeData.MoveInitCmd2(cmd, step);
        protected override void EditCmd(EcSlaveCfgAoe.InitCmd cmd) => Parent.Slave.AoeData.EditInitCmd(cmd);
    }
}
