using System.Collections.ObjectModel;
using System.Linq;
using EcCore;
using EcViewModel.TreeVM;

namespace EcViewModel.ItemVM
{
    /// <summary>
    /// ViewModel class for the distributed clocks tab of a slave: the operation mode chosen from
    /// the slave's DC modes, written through the slave's DC data.
    /// </summary>
    public class CfgDcViewModel : ViewModelBase
    {
        public CfgDcViewModel(DeviceViewModel deviceVm, EcSlave slave)
        {
            DeviceVm = deviceVm;
            Slave = slave;
        }

        public DeviceViewModel DeviceVm { get; private set; }

        public EcSlave Slave { get; private set; }

        public ReadOnlyCollection<EcSlaveCfgDc.OpModeEntry2> OpModes
        {
            get { return Slave.DcData.OpModes2; }
        }

        /// <summary>
        /// The entry of OpModes whose key is the one of the current settings.
        /// </summary>
        public EcSlaveCfgDc.OpModeEntry2 SelectedOpMode
        {
            get
            {
                var current = Slave.DcData.Settings2.OpMode;
                if (current == null) return null;
                return OpModes.FirstOrDefault(o => o.SearchKey == current.SearchKey) ?? current;
            }
            set
            {
                if (value == null || value == SelectedOpMode) return;
                Slave.DcData.Write2(new EcSlaveCfgDc.DcSettings2 { OpMode = value, DcActive = Slave.DcData.Settings2.DcActive });
                OnPropertyChanged("SelectedOpMode");
            }
        }
    }
}
