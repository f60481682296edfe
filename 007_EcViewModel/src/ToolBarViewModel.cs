using System;
using System.Windows;
using EcViewModel.TreeVM;

namespace EcViewModel
{
    /// <summary>
    /// Tool bar of the main dialog: mode buttons, ENI export and the diagnosis data (capture
    /// file) controls. A host hides single controls through their Show flag.
    /// </summary>
    public class ToolBarViewModel : ViewModelBase
    {
        private readonly MainDialogViewModel _mainDialogVm;
        /// <summary>
        /// Visible by default.
        /// </summary>
        private bool _show = true;

        /// <summary>
        /// A tool bar control; its text comes from LanguageId like a menu entry.
        /// </summary>
        public class Item : MenuItemViewModel
        {
            public bool Show
            {
                // A hidden control is collapsed and takes no room.
                get { return Visibility == Visibility.Visible; }
                set { Visibility = value ? Visibility.Visible : Visibility.Collapsed; }
            }
        }

        public ToolBarViewModel(MainDialogViewModel mainDialogVm)
        {
            _mainDialogVm = mainDialogVm;
            CfgBtn = new Item { FallbackText = "Config Mode", MenuIconFromRessources = "config.png", Command = new RelayCommand(p => _mainDialogVm.SetMode(OperationMode.EConfig)) };
            DiagBtn = new Item { FallbackText = "Diagnosis Mode", MenuIconFromRessources = "diag32x32.png", Command = new RelayCommand(p => _mainDialogVm.SetMode(OperationMode.EDiagnose)) };
            ExportEniBtn = new Item { FallbackText = "Export ENI", LanguageId = 204, MenuIconFromRessources = "export.png", Command = new RelayCommand(p => Device.GenerateEni(), p => Device != null && Device.CanGenerateEni) };
            CaptureFileBtn = new Item { FallbackText = "Save Diagnosis Data", LanguageId = 1075, Command = new RelayCommand(p => Device.SaveSnapshot(), p => Device != null && Device.CanSaveSnapshot) };
            // Has no command of its own; it only carries its text and visibility.
            CaptureFileCbo = new Item { FallbackText = "Select Diagnosis Data", LanguageId = 1077 };
            CaptureFileCboNext = new Item { FallbackText = ">", Command = new RelayCommand(p => SelectSnapshot(1), p => CanSelectSnapshot(1)) };
            CaptureFileCboPrev = new Item { FallbackText = "<", Command = new RelayCommand(p => SelectSnapshot(-1), p => CanSelectSnapshot(-1)) };
        }

        public bool Show
        {
            get { return _show; }
            set
            {
                _show = value;
                OnPropertyChanged("Show");
            }
        }

        public Item CfgBtn { get; private set; }

        public Item DiagBtn { get; private set; }

        public Item ExportEniBtn { get; private set; }

        public Item CaptureFileBtn { get; private set; }

        /// <summary>
        /// Chooses the diagnosis data snapshot shown (the selected one of Device.Snapshots).
        /// </summary>
        public Item CaptureFileCbo { get; private set; }

        public Item CaptureFileCboNext { get; private set; }

        public Item CaptureFileCboPrev { get; private set; }

        private DeviceViewModel Device
        {
            get { return _mainDialogVm.SelectedDeviceTreeNodeRecursive ?? _mainDialogVm.GetFirstDevice(); }
        }

        /// <summary>
        /// Index of the snapshot step places away from the current one, or -1 without a device,
        /// without snapshots, outside capture file mode or past either end. With 3 snapshots and
        /// the current at 2, step 1 gives 3 and so -1.
        /// </summary>
        private int SnapshotIndex(int step)
        {
            var device = Device;
            if (device == null || device.Snapshots == null || !device.IsCaptureFileMode) return -1;
            // A current snapshot not in the array gives IndexOf -1, so step 1 selects the first
            // snapshot and step -1 nothing.
            int idx = Array.IndexOf(device.Snapshots, device.Snapshot) + step;
            return idx >= 0 && idx < device.Snapshots.Length ? idx : -1;
        }

        private bool CanSelectSnapshot(int step)
        {
            return SnapshotIndex(step) >= 0;
        }

        private void SelectSnapshot(int step)
        {
            // The index is computed again because the state may have changed since the command was
            // enabled.
            int idx = SnapshotIndex(step);
            if (idx >= 0)
                Device.SelectSnapshot(idx);
        }

        public void OnLanguageSwitch()
        {
            // Every control gets the switch; a new control has to be added to this list.
            foreach (var item in new[] { CfgBtn, DiagBtn, ExportEniBtn, CaptureFileBtn, CaptureFileCbo, CaptureFileCboNext, CaptureFileCboPrev })
                item.OnLanguageSwitch();
        }
    }
}
