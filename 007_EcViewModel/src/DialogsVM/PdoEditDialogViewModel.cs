using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using EcCore;
using EcViewModel.DialogService;

namespace EcViewModel.DialogsVM
{
    /// <summary>
    /// Edits a process data object of a slave: name, index, flags, the objects it excludes and
    /// its sync manager. The caller fills the fields, calls Init and takes them back after OK.
    /// </summary>
    public class PdoEditDialogViewModel : ViewModelBase
    {
        /// <summary>
        /// Another object of the same direction; checked when this one excludes it.
        /// </summary>
        public class Exclude
        {
            public uint Index { get; set; }
            public string Name { get; set; }
            public bool IsChecked { get; set; }
        }

        private readonly MainDialogViewModel _mainDialogVm;
        private readonly EcSlave _slave;
        private RelayCommand _okCommand, _cancelCommand;

        public PdoEditDialogViewModel(MainDialogViewModel mainDialogVm, EcSlave slave)
        {
            _mainDialogVm = mainDialogVm;
            _slave = slave;
            DialogResult = DialogResult.ECancel;
        }

        public DialogResult DialogResult { get; private set; }

        public EcSlaveCfgPdo.Pdo Pdo { get; set; }
        public bool EditMode { get; set; }
        public string Name { get; set; }
        public uint Index { get; set; }
        public bool? Mandatory { get; set; }
        public bool Fixed { get; set; }
        public bool VirtualEnabled { get; set; }
        public bool? Virtual { get; set; }
        public ReadOnlyCollection<EcSlaveCfgPdo.Pdo> PdoList { get; set; }
        public List<uint> Excluded { get; set; }
        public bool IsOutput { get; set; }
        public bool IsTx { get; set; }
        public bool IsRx { get; set; }

        public List<Exclude> Excludes { get; private set; }

        /// <summary>
        /// The entries of the edited object (a copy, written back by the caller).
        /// </summary>
        public List<EcSlaveCfgPdo.PdoEntry> PdoEntries2 { get; private set; }

        /// <summary>
        /// Sync managers of the object's direction; "" stands for none.
        /// </summary>
        public List<string> SyncManagers { get; private set; }

        public string SelectedSyncManager { get; set; }

        /// <summary>
        /// Fills the lists from the fields that the caller has set.
        /// </summary>
        public void Init()
        {
            var excluded = Excluded ?? new List<uint>();
            Excludes = (PdoList ?? new ReadOnlyCollection<EcSlaveCfgPdo.Pdo>(new List<EcSlaveCfgPdo.Pdo>()))
                .Where(p => Pdo == null || p.Index != Pdo.Index)
                .Select(p => new Exclude { Index = p.Index, Name = p.Name, IsChecked = excluded.Contains(p.Index) })
                .ToList();
            PdoEntries2 = Pdo == null ? new List<EcSlaveCfgPdo.PdoEntry>() : Pdo.PdoEntries.Select(e => e.Clone()).ToList();
            SyncManagers = new List<string> { "" };
            SyncManagers.AddRange(_slave.PdosData.GetSyncManagers(IsOutput).Select(sm => sm.ToString()));
            SelectedSyncManager = Pdo == null || Pdo.Sm == null ? "" : Pdo.Sm.ToString();
        }

        public ICommand OkCommand
        {
            get { return _okCommand ?? (_okCommand = new RelayCommand(param => Close(DialogResult.EOk), param => !string.IsNullOrEmpty(Name))); }
        }

        public ICommand CancelCommand
        {
            get { return _cancelCommand ?? (_cancelCommand = new RelayCommand(param => Close(DialogResult.ECancel), param => CanClose)); }
        }

        private void Close(DialogResult result)
        {
            DialogResult = result;
            OnRequestClose();
        }
    }
}
