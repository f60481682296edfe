/*
 * Links one SoE initialisation command of a slave to the command list and to the SoE edit dialog.
 * While InitCmdToWrite is set, the enum values, the value to write and the shown data come from
 * that dialog view model; otherwise they come from the base item. Creating and editing both go
 * through ShowEditDialog, which copies the command into a dialog and copies the entries back on
 * OK. Removing, moving and storing are handed to the slave's SoE data.
 */
using System;
using System.Collections;
using EcCore;
using EcEniEngine;
using EcViewModel.DialogService;
using EcViewModel.DialogsVM;

namespace EcViewModel.ItemVM
{
    /// <summary>
    /// ViewModel class for a SoE initialisation command item.
    /// </summary>
    public class InitCmdsViewModelSoeItem : InitCmdsViewModelTypedItem<EcSlaveCfgSoe.InitCmd>
    {
        /// <summary>
        /// Edit dialog view model that holds the typed value to write.
        /// </summary>
        public SoEInitCmdEditDialogViewModel InitCmdToWrite { get; set; }

        public override IEnumerable EnumValues
        {
            // Without an edit dialog view model, the base item's values are offered.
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
                // The dialog view model holds the typed value, and Data takes its byte string;
                // both notifications update the bindings of the value and of the shown data.
                InitCmdToWrite.InitCmdValue = value;
                Data = InitCmdToWrite.InitCmdValueAsString;
                OnPropertyChanged("ValueToWrite");
                OnPropertyChanged("DataAsString");
            }
        }

        public override string DataAsString
        {
            // While the dialog has no text yet, the item's own Data is shown.
            get { return InitCmdToWrite != null && InitCmdToWrite.DataAsString != null ? InitCmdToWrite.DataAsString : Data; }
        }

        /// <summary>
        /// Creates a new command, as a copy of itemToCopy when given, through the edit dialog.
        /// </summary>
        public void New(object itemToCopy)
        {
            AddNew(itemToCopy, (source, cmd) =>
                {
                    // Only Idn and Chn are copied here, because AddNew copies the comment, data
                    // and transitions itself.
                    cmd.Idn = source.Idn;
                    cmd.Chn = source.Chn;
                },
                cmd => Parent.Slave.SoeData.AddInitCmd(cmd));
        }

        /// <summary>
        /// Shows the edit dialog for cmd and copies the entered values back on OK.
        /// </summary>
        protected override bool ShowEditDialog(EcSlaveCfgSoe.InitCmd cmd, bool editMode)
        {
            // The dialog works on copies of the fields, so cmd stays unchanged until OK; Data is
            // shown as a string of bytes.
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
                // On cancel nothing is changed, and AddNew adds nothing.
                return false;
            }
            cmd.Idn = dlg.Idn;
            cmd.Chn = dlg.Chn;
            cmd.Comment = dlg.Comment;
            cmd.Data = EcTypeConverter.ConvertStringToByteArray(dlg.InitCmdValueAsString);
            // The transitions are rebuilt from the three check boxes, so any transition not
            // checked is dropped; for example, checking I->P and S->O leaves exactly EIp and ESo.
            cmd.Transition.Clear();
            if (dlg.TransitionItoP) cmd.Transition.Add(EcSlaveCfgInitCmd.ETransition.EIp);
            if (dlg.TransitionPtoS) cmd.Transition.Add(EcSlaveCfgInitCmd.ETransition.EPs);
            if (dlg.TransitionStoO) cmd.Transition.Add(EcSlaveCfgInitCmd.ETransition.ESo);
            return true;
        }

        /// <summary>
        /// These list actions are carried out by the slave's SoE data.
        /// </summary>
        protected override bool RemoveCmd(EcSlaveCfgSoe.InitCmd cmd) => Parent.Slave.SoeData.RemoveInitCmd(cmd);
        protected override bool CanMoveCmd(EcSlaveCfgSoe.InitCmd cmd, int step) => Parent.Slave.SoeData.CanMoveInitCmd(cmd, step);
        protected override void MoveCmd(EcSlaveCfgSoe.InitCmd cmd, int step) => Parent.Slave.SoeData.MoveInitCmd2(cmd, step);
        protected override void EditCmd(EcSlaveCfgSoe.InitCmd cmd) => Parent.Slave.SoeData.EditInitCmd(cmd);
    }
}
