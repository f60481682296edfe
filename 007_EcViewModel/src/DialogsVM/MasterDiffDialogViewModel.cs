using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using System.Windows.Media;
using EcCore;
using EcViewModel.DialogService;

namespace EcViewModel.DialogsVM
{
    /// <summary>
    /// Network mismatch analyzer: the configured slaves beside the slaves of the last bus scan,
    /// position by position; rows that differ in type, revision or station alias are red.
    /// </summary>
    public class MasterDiffDialogViewModel : ViewModelBase
    {
        private RelayCommand _cancelCommand;

        public static void Show(MainDialogViewModel mainDialogVm, EcDevice device)
        {
            // Nothing is read or shown when either argument is null.
            if (EcResources.Logger.InternalError.AssertArgument(mainDialogVm != null, "MasterDiffDialogViewModel: mainDialogVm is null!")) return;
            if (EcResources.Logger.InternalError.AssertArgument(device != null, "MasterDiffDialogViewModel: device is null!")) return;

            // Without a usable last scan the bus list stays empty, and every configured slave
            // shows with an empty bus side.
            List<EcSlave> busSlaves = new List<EcSlave>();
            if (device.LastScan != null)
            {
                EcConfiguration lastScan = EcConfiguration.LoadConfigurationForRead(device.LastScan);
                // The device is matched into the scan by its position among the configured
                // devices. An index out of range yields no bus slaves.
                int idx = device.AppInstance.Configuration.Devices.IndexOf(device);
                if (lastScan != null && idx >= 0 && idx < lastScan.Devices.Count)
                    busSlaves = lastScan.Devices[idx].Slaves.ToList();
            }
            var dlgVm = new MasterDiffDialogViewModel(device.Slaves.ToList(), busSlaves);
            ServiceLocator.Resolve<IDialogService>().ShowDialog(mainDialogVm, dlgVm);
        }

        private MasterDiffDialogViewModel(List<EcSlave> cfgSlaves, List<EcSlave> busSlaves)
        {
            Items = new List<MasterDiffDialogItem>();
            // One row per position up to the longer list. For example, 5 configured and 3 scanned
            // give 5 rows, the last two with empty bus columns.
            for (int i = 0; i < Math.Max(cfgSlaves.Count, busSlaves.Count); i++)
            {
                EcSlave cfg = i < cfgSlaves.Count ? cfgSlaves[i] : null;
                EcSlave bus = i < busSlaves.Count ? busSlaves[i] : null;
                var item = new MasterDiffDialogItem
                {
                    Name = (cfg ?? bus).Name,
                    CfgSlave = cfg == null ? "" : cfg.Type,
                    CfgSlaveRev = Revision(cfg),
                    CfgSlaveAlias = Alias(cfg),
                    BusSlave = bus == null ? "" : bus.Type,
                    BusSlaveRev = Revision(bus),
                    BusSlaveAlias = Alias(bus)
                };
                // The comparison is on the displayed strings, so a side that is missing compares
                // as empty text.
                bool equal = item.CfgSlave == item.BusSlave && item.CfgSlaveRev == item.BusSlaveRev && item.CfgSlaveAlias == item.BusSlaveAlias;
                item.Color = equal ? Brushes.Black : Brushes.Red;
                Items.Add(item);
            }
        }

        private static string Revision(EcSlave slave)
        {
            // For example, revision 18 is shown as "0x00000012". An absent slave gives an empty
            // string.
            return slave == null ? "" : string.Format("0x{0:X8}", slave.RevisionNo);
        }

        private static string Alias(EcSlave slave)
        {
            var settings = slave == null ? null : slave.SettingsData.Settings;
            // An alias is shown only while identification is active and a value is set. Otherwise
            // the result is empty, which counts as equal to another empty alias.
            return settings == null || !settings.IdentificationActive || settings.IdentificationValue == null ? "" : settings.IdentificationValue.ToString();
        }

        public List<MasterDiffDialogItem> Items { get; private set; }

        public ICommand CancelCommand
        {
            get { return _cancelCommand ?? (_cancelCommand = new RelayCommand(param => OnRequestClose(), param => CanClose)); }
        }
    }
}
