using EcCore;
using EcViewModel.TreeVM;

namespace EcViewModel.ItemVM
{
    /// <summary>
    /// ViewModel class for the distributed clocks tab of a slave.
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
    }
}
