using EcCore;
using EcViewModel.TreeVM;

namespace EcViewModel.ItemVM
{
    /// <summary>
    /// ViewModel class for the hot connect group tab of a slave.
    /// </summary>
    public class CfgHcViewModel : ViewModelBase
    {
        public CfgHcViewModel(MainDialogViewModel mainDialogVm, DeviceViewModel deviceVm, EcSlave slave)
        {
            MainDialogVm = mainDialogVm;
            DeviceVm = deviceVm;
            Slave = slave;
        }

        public MainDialogViewModel MainDialogVm { get; private set; }

        public DeviceViewModel DeviceVm { get; private set; }

        public EcSlave Slave { get; private set; }
    }
}
