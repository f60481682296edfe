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
    /// its sync manager, and its entries (added, edited in the entry dialog, removed, moved). The caller fills the fields, calls Init and takes them back after OK.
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
        private RelayCommand _addEntryCommand, _editEntryCommand, _removeEntryCommand, _moveEntryUpCommand, _moveEntryDownCommand;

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
        /// The entries of the edited object (a copy, written back by the caller); replaced by a
        /// new list on each change so that the entry grid shows it.
        /// </summary>
        public List<EcSlaveCfgPdo.PdoEntry> PdoEntries2 { get; private set; }

        /// <summary>
        /// The entry that edit, remove and move act on.
        /// </summary>
        public EcSlaveCfgPdo.PdoEntry SelectedPdoEntry { get; set; }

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

        public ICommand AddEntryCommand
        {
            get { return _addEntryCommand ?? (_addEntryCommand = new RelayCommand(param => AddEntry())); }
        }

        public ICommand EditEntryCommand
        {
            get { return _editEntryCommand ?? (_editEntryCommand = new RelayCommand(param => EditEntry(SelectedPdoEntry), param => SelectedPdoEntry != null)); }
        }

        public ICommand RemoveEntryCommand
        {
            get { return _removeEntryCommand ?? (_removeEntryCommand = new RelayCommand(param => RemoveEntry(SelectedPdoEntry), param => SelectedPdoEntry != null)); }
        }

        public ICommand MoveEntryUpCommand
        {
            get { return _moveEntryUpCommand ?? (_moveEntryUpCommand = new RelayCommand(param => MoveEntry(SelectedPdoEntry, -1), param => CanMoveEntry(SelectedPdoEntry, -1))); }
        }

        public ICommand MoveEntryDownCommand
        {
            get { return _moveEntryDownCommand ?? (_moveEntryDownCommand = new RelayCommand(param => MoveEntry(SelectedPdoEntry, +1), param => CanMoveEntry(SelectedPdoEntry, +1))); }
        }

        /// <summary>
        /// A new entry, edited in the entry dialog, is appended after OK.
        /// </summary>
        public void AddEntry()
        {
            var entry = new EcSlaveCfgPdo.PdoEntry();
            if (ShowEntryDialog(entry))
                UpdateEntries(PdoEntries2.Concat(new[] { entry }), entry);
        }

        /// <summary>
        /// The entry dialog writes the fields back into the entry after OK.
        /// </summary>
        public void EditEntry(EcSlaveCfgPdo.PdoEntry entry)
        {
            if (entry != null && ShowEntryDialog(entry))
                UpdateEntries(PdoEntries2, entry);
        }

        public void RemoveEntry(EcSlaveCfgPdo.PdoEntry entry)
        {
            if (entry != null)
                UpdateEntries(PdoEntries2.Where(e => e != entry), null);
        }

        private bool CanMoveEntry(EcSlaveCfgPdo.PdoEntry entry, int step)
        {
            return entry != null && _slave.PdosData.MovePdoEntry(PdoEntries2, entry, step, true);
        }

        private void MoveEntry(EcSlaveCfgPdo.PdoEntry entry, int step)
        {
            var entries = PdoEntries2.ToList();
            if (entry != null && _slave.PdosData.MovePdoEntry(entries, entry, step))
                UpdateEntries(entries, entry);
        }

        private bool ShowEntryDialog(EcSlaveCfgPdo.PdoEntry entry)
        {
            var entryDialogVm = new PdoEntryEditDialogViewModel(entry);
            ServiceLocator.Resolve<IDialogService>().ShowDialog(this, entryDialogVm);
            return entryDialogVm.DialogResult == DialogResult.EOk;
        }

        private void UpdateEntries(IEnumerable<EcSlaveCfgPdo.PdoEntry> entries, EcSlaveCfgPdo.PdoEntry selected)
        {
            PdoEntries2 = entries.ToList();
            SelectedPdoEntry = selected;
            OnPropertyChanged("PdoEntries2");
            OnPropertyChanged("SelectedPdoEntry");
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
