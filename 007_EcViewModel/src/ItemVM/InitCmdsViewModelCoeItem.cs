using System;
using System.Collections;
using EcCore;
using EcEniEngine;
using EcViewModel.DialogService;
using EcViewModel.DialogsVM;

namespace EcViewModel.ItemVM
{
    /// <summary>
    /// ViewModel class for a CoE initialisation command item.
    /// </summary>
    public class InitCmdsViewModelCoeItem : InitCmdsViewModelTypedItem<EcSlaveCfgCoe.InitCmd>
    {
        /// <summary>
        /// Edit dialog view model that holds the typed value to write.
        /// </summary>
        public InitCmdEditDialogViewModel InitCmdToWrite { get; set; }

        public override IEnumerable EnumValues
        {
            // An attached edit dialog view model supplies the enum values; without one the base's
            // values apply.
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
                // Without an edit dialog view model the base keeps the value and Data is left
                // alone.
                if (InitCmdToWrite == null)
                {
                    base.ValueToWrite = value;
                    return;
                }
                InitCmdToWrite.InitCmdValue = value;
                // Data is updated to the dialog's string form on every change, so the stored bytes
                // follow the typed value.
                Data = InitCmdToWrite.InitCmdValueAsString;
                OnPropertyChanged("ValueToWrite");
                // DataAsString depends on the dialog view model, so it is notified along with
                // ValueToWrite.
                OnPropertyChanged("DataAsString");
            }
        }

        public override string DataAsString
        {
            // Falls back to Data when there is no dialog view model or its string is still null.
            get { return InitCmdToWrite != null && InitCmdToWrite.DataAsString != null ? InitCmdToWrite.DataAsString : Data; }
        }

        /// <summary>
        /// Creates a new command, as a copy of itemToCopy when given, through the edit dialog.
        /// </summary>
        public void New(object itemToCopy)
        {
            // Only Index, SubIndex, Ccs and CompleteAccess are taken over from the copied item.
            AddNew(itemToCopy, (source, cmd) =>
                {
                    cmd.Index = source.Index;
                    cmd.SubIndex = source.SubIndex;
                    cmd.Ccs = source.Ccs;
                    cmd.CompleteAccess = source.CompleteAccess;
                },
                cmd => Parent.Slave.CoeData.AddInitCmd(cmd));
        }

        /// <summary>
        /// Shows the edit dialog for cmd and copies the entered values back on OK.
        /// </summary>
        protected override bool ShowEditDialog(EcSlaveCfgCoe.InitCmd cmd, bool editMode)
        {
            // Ccs 2 pairs with the first access mode of the dialog; after OK any other selection
            // is written back as 1, so Ccs values other than 1 and 2 do not survive an edit.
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
            // Anything but OK returns false and leaves cmd untouched.
            if (dlg.DialogResult != DialogResult.EOk)
            {
                return false;
            }
            cmd.Index = dlg.Index;
            cmd.SubIndex = dlg.SubIndex;
            cmd.Comment = dlg.Comment;
            cmd.CompleteAccess = dlg.CompleteAccess;
            cmd.Ccs = dlg.SelectedAccessMode == dlg.AccessMode[0] ? 2u : 1u;
            // The value is edited as a string and converted back to bytes only on OK.
            cmd.Data = EcTypeConverter.ConvertStringToByteArray(dlg.InitCmdValueAsString);
            // Cleared first so that transitions unchecked in the dialog are removed; the checked
            // ones are then added in a fixed order.
            cmd.Transition.Clear();
            if (dlg.TransitionItoP) cmd.Transition.Add(EcSlaveCfgInitCmd.ETransition.EIp);
            if (dlg.TransitionPtoS) cmd.Transition.Add(EcSlaveCfgInitCmd.ETransition.EPs);
            if (dlg.TransitionStoP) cmd.Transition.Add(EcSlaveCfgInitCmd.ETransition.ESp);
            if (dlg.TransitionStoO) cmd.Transition.Add(EcSlaveCfgInitCmd.ETransition.ESo);
            if (dlg.TransitionOtoS) cmd.Transition.Add(EcSlaveCfgInitCmd.ETransition.EOs);
            return true;
        }

        protected override bool RemoveCmd(EcSlaveCfgCoe.InitCmd cmd) => Parent.Slave.CoeData.RemoveInitCmd(cmd);
        protected override bool CanMoveCmd(EcSlaveCfgCoe.InitCmd cmd, int step) => Parent.Slave.CoeData.CanMoveInitCmd(cmd, step);
        protected override void MoveCmd(EcSlaveCfgCoe.InitCmd cmd, int step) => Parent.Slave.CoeData.MoveInitCmd2(cmd, step);
        protected override void EditCmd(EcSlaveCfgCoe.InitCmd cmd) => Parent.Slave.CoeData.EditInitCmd(cmd);
    }
}
