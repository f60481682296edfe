using EcViewModel.TreeVM;

namespace EcViewModel.ItemVM
{
    /// <summary>
    /// ViewModel class for the distributed clocks tab of the master.
    /// </summary>
    public class CfgMasterDcViewModel : ViewModelBase
    {
        public CfgMasterDcViewModel(DeviceViewModel deviceVm)
        {
            DeviceVm = deviceVm;
        }

        public DeviceViewModel DeviceVm { get; private set; }
    }
}
