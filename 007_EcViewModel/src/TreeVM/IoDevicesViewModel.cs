/*
 * Mirrors the devices of an `EcConfiguration` as a tree node whose children are one
 * `DeviceViewModel` per non-null device, and detects unsaved edits. Detection compares a
 * serialized snapshot of the configuration, taken after each successful load or save, with a fresh
 * serialization made on every `ConfigurationChanged` read. A second snapshot lets config mode take
 * a backup and later reload it without moving the saved baseline. `Update` rebuilds the child list
 * in device order and reuses view models for devices that are still present.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using EcCore;
using EcResources.Language;
using EcViewModel.DialogsVM;
using EcViewModel.ItemVM;
using EcViewResources;

namespace EcViewModel.TreeVM
{
    public class IoDevicesViewModel : TreeViewSubItemViewModel
    {
        public EcConfiguration Configuration { get; private set; }
        public string CurrentFilename { get; set; }

        /// <summary>
        /// Baseline from `SaveConfigurationToMemoryStream` after the last successful load or save;
        /// it is null before any load and after `Reset`.
        /// </summary>
        private byte[] _currentConfig;
        /// <summary>
        /// Set by `BackupConfigFromConfigMode` and consumed once, then cleared, by
        /// `RestoreConfigFromConfigMode`.
        /// </summary>
        private byte[] _currentConfigInConfigMode;

        public bool ConfigurationChanged
        {
            get
            {
                // Without a baseline, any device counts as a change; with no baseline and no
                // devices the result is false.
                if (_currentConfig == null && Configuration.Devices.Count > 0)
                {
                    return true;
                }

                if (_currentConfig != null)
                {
                    // Serializes the whole configuration on every read. A failed serialization
                    // (null) counts as changed, and the length check skips the byte-by-byte
                    // comparison when sizes differ.
                    var configInMem = SaveConfigurationToMemoryStream();
                    if (configInMem == null || _currentConfig.Length != configInMem.Length)
                    {
                        return true;
                    }

                    if (!_currentConfig.SequenceEqual(configInMem))
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        public static IoDevicesViewModel Create(MainDialogViewModel mainDialogVm, EcConfiguration configuration)
        {
            var vm = new IoDevicesViewModel(configuration)
                     {
                         MainDialogVm = mainDialogVm
                     };
            vm.Init();
            return vm;
        }

        protected IoDevicesViewModel(EcConfiguration configuration) : base(null)
        {
            Configuration = configuration;
            Text = EcLanguageManager.Instance[319].Text;
            Icon = EcIconManager.Instance["ecat.png"];
            Update();
        }

        public void Update()
        {
            // Existing child view models are indexed by their device so they can be reused. Two
            // children for the same device would make `Add` throw.
            var allDeviceVmsToDelete = new Dictionary<EcDevice, DeviceViewModel>();
            foreach (DeviceViewModel ecDevVm in Children)
            {
                allDeviceVmsToDelete.Add(ecDevVm.Device.Device, ecDevVm);
            }

            // Clearing and re-adding makes the child order follow `Configuration.Devices`.
            Children.Clear();

            foreach (EcDevice ecDev in Configuration.Devices)
            {
                if (ecDev == null)
                {
                    continue;
                }

                var devVm = allDeviceVmsToDelete.ContainsKey(ecDev) ? allDeviceVmsToDelete[ecDev] : DeviceViewModel.Create(ecDev, this);

                // Whatever is left in the dictionary after this loop belongs to removed devices
                // and is disposed below.
                allDeviceVmsToDelete.Remove(ecDev);
                devVm.UpdateChildren(); //because maybe not anymore the same slaves are connected
                Children.Add(devVm);
            }

            foreach (KeyValuePair<EcDevice, DeviceViewModel> pair in allDeviceVmsToDelete)
            {
                pair.Value.Dispose();
            }
        }

        public bool LoadConfiguration(Stream inStream, string configName, bool updateCurrentConfig = true)
        {
            // On failure, `CurrentFilename` and the baseline stay unchanged.
            if (!Configuration.Load(inStream, configName))
            {
                return false;
            }

            CurrentFilename = configName;

            // Restore passes false so reloading the config-mode backup does not become the new
            // saved baseline.
            if (updateCurrentConfig)
            {
                _currentConfig = SaveConfigurationToMemoryStream();
            }

            return true;
        }

        public bool SaveConfiguration(Stream outStream, string configName)
        {
            if (!Configuration.Save(outStream, false))
            {
                return false;
            }

            CurrentFilename = configName;
            // The baseline uses the same in-memory serialization that `ConfigurationChanged`
            // compares against, not the bytes written to `outStream`.
            _currentConfig = SaveConfigurationToMemoryStream();

            return true;
        }

        public byte[] SaveConfigurationToMemoryStream()
        {
            // Returns null when serialization fails. The stream is disposed either way.
            using (var ms = new MemoryStream())
            {
                if (!Configuration.Save(ms, true))
                {
                    return null;
                }

                return ms.ToArray();
            }
        }

        public void Reset()
        {
            Configuration.Reset();
            // With no baseline, `ConfigurationChanged` reports true as soon as any device exists.
            _currentConfig = null;
            CurrentFilename = null;
        }

        public List<EcDevice> RestoreConfigFromConfigMode()
        {
            if (_currentConfigInConfigMode == null)
            {
                return null;
            }

            // The device list is captured before the reload and returned to the caller. The result
            // of `LoadConfiguration` is not checked.
            var currEcDevs = Configuration.Devices.ToList();

            using (var ms = new MemoryStream(_currentConfigInConfigMode))
            {
                LoadConfiguration(ms, CurrentFilename, updateCurrentConfig: false);
            }

            // The backup is consumed, so a second call returns null until
            // `BackupConfigFromConfigMode` runs again.
            _currentConfigInConfigMode = null;
            return currEcDevs;
        }

        public void BackupConfigFromConfigMode()
        {
            _currentConfigInConfigMode = SaveConfigurationToMemoryStream();
        }

        /// <summary> called in confitmode for retrieving the saved configuration from a temporary backup </summary>
        public EcConfiguration LoadIoDevicesFromConfigTree()
        {
            if (_currentConfigInConfigMode == null)
            {
                return null;
            }

            // `ToArray` hands the loader a copy, so the backup bytes are not shared with the
            // loaded configuration.
            return EcConfiguration.LoadConfigurationForRead(_currentConfigInConfigMode.ToArray());
        }

        public void RemoveDevice(EcGuiDevice device)
        {
            // Removes the device from its own app instance's configuration, calling `Cleanup`
            // before removal. The main dialog's tree, save state, selection and short info are
            // then refreshed.
            var configuration = device.Device.AppInstance.Configuration;

            device.Device.Cleanup();

            configuration.RemoveDevice(device.Device);
            MainDialogVm.UpdateTreeView();
            MainDialogVm.CanSavePropertyChanged();
            MainDialogVm.SelectFirstDevice();
            MainDialogVm.UpdateShortInfoWindow();
        }
    }
}
