using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using EcCore;
using EcViewModel.DialogService;

namespace EcViewModel.DialogsVM
{
    /// <summary>
    /// Chooses what replaces a slave: another revision of its device description, or a slave of
    /// the same kind from a project template.
    /// </summary>
    public class ChangeSlaveDialogViewModel : ViewModelBase
    {
        public class Item
        {
            public string Name { get; set; }
            public uint Revision { get; set; }
            /// <summary>
            /// The template slave; null for a revision of the device description.
            /// </summary>
            public EcSlave Slave { get; set; }
        }

        private RelayCommand _okCommand, _cancelCommand;

        private ChangeSlaveDialogViewModel(IEnumerable<Item> items)
        {
            DialogResult = DialogResult.ECancel;
            Items = items.ToList();
            SelectedItem = Items.FirstOrDefault();
        }

        /// <summary>
        /// The other revisions of the slave's device in the device descriptions.
        /// </summary>
        public ChangeSlaveDialogViewModel(EcSlave slave)
            : this(slave.Device.AppInstance.EsiManager.GetDevices(slave.VendorId, slave.ProductCode, null)
                .Where(d => d.RevisionNo != slave.RevisionNo)
                .OrderByDescending(d => d.RevisionNo)
                .Select(d => new Item { Name = string.Format("{0} (Rev. 0x{1:X8})", d.Name, d.RevisionNo), Revision = d.RevisionNo }))
        {
        }

        /// <summary>
        /// The slaves of the project template with the slave's vendor and product code (and
        /// revision, unless ignoreRevision).
        /// </summary>
        public ChangeSlaveDialogViewModel(EcSlave slave, string templatePath, bool ignoreRevision)
            : this(TemplateSlaves(templatePath)
                .Where(s => s.VendorId == slave.VendorId && s.ProductCode == slave.ProductCode && (ignoreRevision || s.RevisionNo == slave.RevisionNo))
                .Select(s => new Item { Name = s.Name, Revision = s.RevisionNo, Slave = s }))
        {
        }

        private static IEnumerable<EcSlave> TemplateSlaves(string templatePath)
        {
            byte[] data = EcConfiguration.LoadConfigurationIntoMemory(templatePath);
            EcConfiguration template = data == null ? null : EcConfiguration.LoadConfigurationForRead(data);
            return template == null ? Enumerable.Empty<EcSlave>() : template.Devices.SelectMany(d => d.Slaves);
        }

        public DialogResult DialogResult { get; private set; }

        public List<Item> Items { get; private set; }

        public Item SelectedItem { get; set; }

        public ICommand OkCommand
        {
            get { return _okCommand ?? (_okCommand = new RelayCommand(param => Close(DialogResult.EOk), param => SelectedItem != null)); }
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
