using EcViewModel.TreeVM;

namespace EcViewModel.DialogsVM
{
    /// <summary>
    /// ViewModel class for the dialog that edits the topology of a device.
    /// </summary>
    public class EditTopologyDialogViewModel : ViewModelBase
    {
        public EditTopologyDialogViewModel(MainDialogViewModel mainDialogVm, DeviceViewModel deviceVm)
        {
            MainDialogVm = mainDialogVm;
            DeviceVm = deviceVm;
        }

        public MainDialogViewModel MainDialogVm { get; private set; }

        public DeviceViewModel DeviceVm { get; private set; }
    }
}
