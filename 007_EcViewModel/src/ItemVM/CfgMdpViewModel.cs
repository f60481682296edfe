using System.Windows.Media.Imaging;
using EcCore;
using EcViewModel.TreeVM;

namespace EcViewModel.ItemVM
{
    /// <summary>
    /// ViewModel class for the modules (MDP) tab of a slave.
    /// </summary>
    public class CfgMdpViewModel : ViewModelBase
    {
        public CfgMdpViewModel(MainDialogViewModel mainDialogVm, DeviceViewModel deviceVm, EcSlave slave)
        {
            MainDialogVm = mainDialogVm;
            DeviceVm = deviceVm;
            Slave = slave;
        }

        public MainDialogViewModel MainDialogVm { get; private set; }

        public DeviceViewModel DeviceVm { get; private set; }

        public EcSlave Slave { get; private set; }

        /// <summary>
        /// Image of a slot: the assigned module's image, else the slot's own, else the default.
        /// </summary>
        public static BitmapImage LoadSlotImage(EcSlaveCfgMdp.Slot slot)
        {
            BitmapImage image = null;
            if (slot.IsModuleAssigned && slot.ModuleEntry != null)
            {
                image = EcUtility.ArrayToImage(slot.ModuleEntry.ImageData);
            }
            return image ?? EcUtility.ArrayToImage(slot.ImageData) ?? ViewModelSettings.ConfigDeviceIcon;
        }
    }
}
