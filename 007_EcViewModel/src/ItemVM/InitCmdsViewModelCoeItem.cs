using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using EcCore;
using EcEniEngine;
using EcViewModel.DialogService;
using EcViewModel.DialogsVM;

namespace EcViewModel.ItemVM
{
    /// <summary>
    /// ViewModel class for a CoE initialisation command item.
    /// </summary>
    public class InitCmdsViewModelCoeItem : InitCmdsViewModelItem
    {
        /// <summary>
        /// All CoE initialisation commands of the slave.
        /// </summary>
        public ReadOnlyCollection<EcSlaveCfgCoe.InitCmd> InfoCommands { get; set; }

        /// <summary>
        /// Edit dialog view model that holds the typed value to write.
        /// </summary>
        public InitCmdEditDialogViewModel InitCmdToWrite { get; set; }

        public override IEnumerable EnumValues
        {
            get { return InitCmdToWrite != null ? InitCmdToWrite.InitCmdEnumValues : base.EnumValues; }
            set { base.EnumValues = value; }
        }

        /// <summary>
        /// The typed value is kept in the edit dialog view model; Data follows its byte string.
        /// </summary>
        public override object ValueToWrite
        {
            get { return InitCmdToWrite != null ? InitCmdToWrite.InitCmdValue : base.ValueToWrite; }
            set
            {
                if (InitCmdToWrite == null)
                {
                    base.ValueToWrite = value;
                    return;
                }
                InitCmdToWrite.InitCmdValue = value;
                Data = InitCmdToWrite.InitCmdValueAsString;
                OnPropertyChanged("ValueToWrite");
                OnPropertyChanged("DataAsString");
            }
        }

        public override string DataAsString
        {
            get { return InitCmdToWrite != null && InitCmdToWrite.DataAsString != null ? InitCmdToWrite.DataAsString : Data; }
        }

        /// <summary>
        /// Creates a new command, as a copy of itemToCopy when given, through the edit dialog.
        /// </summary>
        public void New(object itemToCopy)
        {
            var source = itemToCopy as EcSlaveCfgCoe.InitCmd;
            var cmd = new EcSlaveCfgCoe.InitCmd();
            if (source != null)
            {
                cmd.Index = source.Index;
                cmd.SubIndex = source.SubIndex;
                cmd.Ccs = source.Ccs;
                cmd.CompleteAccess = source.CompleteAccess;
                cmd.Comment = source.Comment;
                cmd.Data = source.Data;
                cmd.Transition.AddRange(source.Transition);
            }
            if (ShowEditDialog(cmd, false))
            {
                Parent.Slave.CoeData.AddInitCmd(cmd);
                Parent.Update();
            }
        }

        protected override bool EditItem(object initCmdObject)
        {
            var cmd = initCmdObject as EcSlaveCfgCoe.InitCmd;
            if (cmd == null || !ShowEditDialog(cmd, true))
            {
                return false;
            }
            Parent.Slave.CoeData.EditInitCmd(cmd);
            Parent.ListSelectionHelper.LastAction = ListSelectionHelper.ELastAction.EUpdatedItem;
            Parent.Update();
            return true;
        }

        /// <summary>
        /// Shows the edit dialog for cmd and copies the entered values back on OK.
        /// </summary>
        private bool ShowEditDialog(EcSlaveCfgCoe.InitCmd cmd, bool editMode)
        {
            var dlg = new InitCmdEditDialogViewModel(Parent, cmd, cmd.Ccs == 2)
            {
                Index = cmd.Index,
                SubIndex = cmd.SubIndex,
                Comment = cmd.Comment,
                CompleteAccess = cmd.CompleteAccess,
                InitCmdValueAsString = EcTypeConverter.ConvertByteArrayToString(cmd.Data),
                TransitionItoP = cmd.Transition.Contains(EcSlaveCfgInitCmd.ETransition.EIp),
                TransitionPtoS = cmd.Transition.Contains(EcSlaveCfgInitCmd.ETransition.EPs),
                TransitionStoO = cmd.Transition.Contains(EcSlaveCfgInitCmd.ETransition.ESo),
                TransitionStoP = cmd.Transition.Contains(EcSlaveCfgInitCmd.ETransition.ESp),
                TransitionOtoS = cmd.Transition.Contains(EcSlaveCfgInitCmd.ETransition.EOs),
                EditMode = editMode
            };
            ServiceLocator.Resolve<IDialogService>().ShowDialog(Parent.MainVm, dlg);
            if (dlg.DialogResult != DialogResult.EOk)
            {
                return false;
            }
            cmd.Index = dlg.Index;
            cmd.SubIndex = dlg.SubIndex;
            cmd.Comment = dlg.Comment;
            cmd.CompleteAccess = dlg.CompleteAccess;
            cmd.Ccs = dlg.SelectedAccessMode == dlg.AccessMode[0] ? 2u : 1u;
            cmd.Data = EcTypeConverter.ConvertStringToByteArray(dlg.InitCmdValueAsString);
            cmd.Transition.Clear();
            if (dlg.TransitionItoP) cmd.Transition.Add(EcSlaveCfgInitCmd.ETransition.EIp);
            if (dlg.TransitionPtoS) cmd.Transition.Add(EcSlaveCfgInitCmd.ETransition.EPs);
            if (dlg.TransitionStoP) cmd.Transition.Add(EcSlaveCfgInitCmd.ETransition.ESp);
            if (dlg.TransitionStoO) cmd.Transition.Add(EcSlaveCfgInitCmd.ETransition.ESo);
            if (dlg.TransitionOtoS) cmd.Transition.Add(EcSlaveCfgInitCmd.ETransition.EOs);
            return true;
        }

        protected override bool DeleteItem(object initCmdObject)
        {
            var cmd = initCmdObject as EcSlaveCfgCoe.InitCmd;
            return cmd != null && Parent.Slave.CoeData.RemoveInitCmd(cmd);
        }

        protected override bool CanMoveItem(object initCmdObject, int step)
        {
            var cmd = initCmdObject as EcSlaveCfgCoe.InitCmd;
            return cmd != null && Parent.Slave.CoeData.CanMoveInitCmd(cmd, step);
        }

        protected override bool MoveItem(object initCmdObject, int step)
        {
            var cmd = initCmdObject as EcSlaveCfgCoe.InitCmd;
            if (cmd == null || !Parent.Slave.CoeData.CanMoveInitCmd(cmd, step))
            {
                return false;
            }
            Parent.Slave.CoeData.MoveInitCmd2(cmd, step);
            return true;
        }

        /// <summary>
        /// Writes the value entered in the list into the command.
        /// </summary>
        protected override void Return()
        {
            var cmd = InitCmdObject as EcSlaveCfgCoe.InitCmd;
            if (cmd == null)
            {
                return;
            }
            cmd.Data = EcTypeConverter.ConvertStringToByteArray(Data);
            Parent.Slave.CoeData.EditInitCmd(cmd);
            Parent.Update();
        }
    }
}
