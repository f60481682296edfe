using System;
using System.Collections;
using System.Collections.ObjectModel;
using EcCore;
using EcEniEngine;
using EcViewModel.DialogService;
using EcViewModel.DialogsVM;

namespace EcViewModel.ItemVM
{
    /// <summary>
    /// ViewModel class for a SoE initialisation command item.
    /// </summary>
    public class InitCmdsViewModelSoeItem : InitCmdsViewModelItem
    {
        /// <summary>
        /// All SoE initialisation commands of the slave.
        /// </summary>
        public ReadOnlyCollection<EcSlaveCfgSoe.InitCmd> InfoCommands { get; set; }

        /// <summary>
        /// Edit dialog view model that holds the typed value to write.
        /// </summary>
        public SoEInitCmdEditDialogViewModel InitCmdToWrite { get; set; }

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
            var source = itemToCopy as EcSlaveCfgSoe.InitCmd;
            var cmd = new EcSlaveCfgSoe.InitCmd();
            if (source != null)
            {
                cmd.Idn = source.Idn;
                cmd.Chn = source.Chn;
                cmd.Comment = source.Comment;
                cmd.Data = source.Data;
                cmd.Transition.AddRange(source.Transition);
            }
            if (ShowEditDialog(cmd, false))
            {
                Parent.Slave.SoeData.AddInitCmd(cmd);
                Parent.Update();
            }
        }

        protected override bool EditItem(object initCmdObject)
        {
            var cmd = initCmdObject as EcSlaveCfgSoe.InitCmd;
            if (cmd == null || !ShowEditDialog(cmd, true))
            {
                return false;
            }
            Parent.Slave.SoeData.EditInitCmd(cmd);
            Parent.ListSelectionHelper.LastAction = ListSelectionHelper.ELastAction.EUpdatedItem;
            Parent.Update();
            return true;
        }

        /// <summary>
        /// Shows the edit dialog for cmd and copies the entered values back on OK.
        /// </summary>
        private bool ShowEditDialog(EcSlaveCfgSoe.InitCmd cmd, bool editMode)
        {
            var dlg = new SoEInitCmdEditDialogViewModel(Parent, cmd)
            {
                Idn = cmd.Idn,
                Chn = cmd.Chn,
                Comment = cmd.Comment,
                InitCmdValueAsString = EcTypeConverter.ConvertByteArrayToString(cmd.Data),
                TransitionItoP = cmd.Transition.Contains(EcSlaveCfgInitCmd.ETransition.EIp),
                TransitionPtoS = cmd.Transition.Contains(EcSlaveCfgInitCmd.ETransition.EPs),
                TransitionStoO = cmd.Transition.Contains(EcSlaveCfgInitCmd.ETransition.ESo),
                EditMode = editMode
            };
            ServiceLocator.Resolve<IDialogService>().ShowDialog(Parent.MainVm, dlg);
            if (dlg.DialogResult != DialogResult.EOk)
            {
                return false;
            }
            cmd.Idn = dlg.Idn;
            cmd.Chn = dlg.Chn;
            cmd.Comment = dlg.Comment;
            cmd.Data = EcTypeConverter.ConvertStringToByteArray(dlg.InitCmdValueAsString);
            cmd.Transition.Clear();
            if (dlg.TransitionItoP) cmd.Transition.Add(EcSlaveCfgInitCmd.ETransition.EIp);
            if (dlg.TransitionPtoS) cmd.Transition.Add(EcSlaveCfgInitCmd.ETransition.EPs);
            if (dlg.TransitionStoO) cmd.Transition.Add(EcSlaveCfgInitCmd.ETransition.ESo);
            return true;
        }

        protected override bool DeleteItem(object initCmdObject)
        {
            var cmd = initCmdObject as EcSlaveCfgSoe.InitCmd;
            return cmd != null && Parent.Slave.SoeData.RemoveInitCmd(cmd);
        }

        protected override bool CanMoveItem(object initCmdObject, int step)
        {
            var cmd = initCmdObject as EcSlaveCfgSoe.InitCmd;
            return cmd != null && Parent.Slave.SoeData.CanMoveInitCmd(cmd, step);
        }

        protected override bool MoveItem(object initCmdObject, int step)
        {
            var cmd = initCmdObject as EcSlaveCfgSoe.InitCmd;
            if (cmd == null || !Parent.Slave.SoeData.CanMoveInitCmd(cmd, step))
            {
                return false;
            }
            Parent.Slave.SoeData.MoveInitCmd2(cmd, step);
            return true;
        }

        /// <summary>
        /// Writes the value entered in the list into the command.
        /// </summary>
        protected override void Return()
        {
            var cmd = InitCmdObject as EcSlaveCfgSoe.InitCmd;
            if (cmd == null)
            {
                return;
            }
            cmd.Data = EcTypeConverter.ConvertStringToByteArray(Data);
            Parent.Slave.SoeData.EditInitCmd(cmd);
            Parent.Update();
        }
    }
}
