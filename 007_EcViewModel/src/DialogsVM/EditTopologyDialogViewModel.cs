using System.Collections.ObjectModel;
using System.Windows.Input;
using EcCore;
using EcViewModel.DialogService;
using EcViewModel.TreeVM;

namespace EcViewModel.DialogsVM
{
    /// <summary>
    /// ViewModel class for the dialog that edits the topology of a device.
    /// </summary>
    public class EditTopologyDialogViewModel : ViewModelBase
    {
        private RelayCommand _okCommand, _cancelCommand;

        public EditTopologyDialogViewModel(MainDialogViewModel mainDialogVm, DeviceViewModel deviceVm)
        {
            MainDialogVm = mainDialogVm;
            DeviceVm = deviceVm;
            // Cancel is the default, so closing the window any other way reports a cancel.
            DialogResult = DialogResult.ECancel;
            Entries = new ObservableCollection<TopologyEntry>();
            var device = deviceVm.Device.Device;
            foreach (var slave in device.Slaves)
            {
                var entry = new TopologyEntry
                {
                    Address = slave.Address,
                    Name = slave.Name,
                    Image = slave.EniSlave != null && slave.EniSlave.IconAsBytes != null ? slave.EniSlave.IconAsBytes.ArrayToImage() : TreeViewItemViewModel.DefaultImg,
                    EniSlave = slave.EniSlave,
                    IsSubDevice = slave.IsSubDevice,
                    IsRootSlave = slave.IsRootSlave
                };
                foreach (var port in slave.Ports)
                {
                    // The result is null when the port has nothing connected or the neighbour is
                    // not an EcSlave. Both cases show an empty name and address 0.
                    var connected = device.GetConnectedSlave(slave, port.Name) as EcSlave;
                    entry.PortList.Add(new Ports
                    {
                        PortName = port.Name.ToString().Substring("EPort".Length),
                        PortNumber = EcTree.PortNameToPort(port.Name),
                        Type = port.Type,
                        Parent = entry,
                        ConnectedSlaveName = connected == null ? "" : connected.Name,
                        ConnectedSlaveAddress = connected == null ? 0 : connected.Address,
                        ConnectedSlaveIsSubDevice = connected != null && connected.IsSubDevice
                    });
                }
                Entries.Add(entry);
            }
        }

        public MainDialogViewModel MainDialogVm { get; private set; }

        public DeviceViewModel DeviceVm { get; private set; }

        /// <summary>
        /// Each slave of the device with its ports and the slave connected to each.
        /// </summary>
        public ObservableCollection<TopologyEntry> Entries { get; private set; }

        public DialogResult DialogResult { get; private set; }

        public ICommand OkCommand
        {
            // OK and Cancel only set the result and close. Nothing is written back to the device
            // here.
            get { return _okCommand ?? (_okCommand = new RelayCommand(param => Close(DialogResult.EOk))); }
        }

        public ICommand CancelCommand
        {
            get { return _cancelCommand ?? (_cancelCommand = new RelayCommand(param => Close(DialogResult.ECancel))); }
        }

        private void Close(DialogResult result)
        {
            DialogResult = result;
            OnRequestClose();
        }
    }
}
