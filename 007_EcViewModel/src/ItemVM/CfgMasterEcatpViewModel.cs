using EcViewModel.TreeVM;

namespace EcViewModel.ItemVM
{
    /// <summary>
    /// ViewModel class for the EtherCAT P tab of the master.
    /// </summary>
    public class CfgMasterEcatpViewModel : ViewModelBase
    {
        public CfgMasterEcatpViewModel(DeviceViewModel deviceVm)
        {
            DeviceVm = deviceVm;
        }

        public DeviceViewModel DeviceVm { get; private set; }
    }
}
