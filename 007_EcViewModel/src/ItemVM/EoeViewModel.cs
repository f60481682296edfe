using EcCore;

namespace EcViewModel.ItemVM
{
    /// <summary>
    /// ViewModel class for the EoE tab of a slave.
    /// </summary>
    public class EoeViewModel : ViewModelBase
    {
        public EoeViewModel(MainDialogViewModel mainDialogVm, EcSlave slave)
        {
            MainDialogVm = mainDialogVm;
            Slave = slave;
        }

        public MainDialogViewModel MainDialogVm { get; private set; }

        public EcSlave Slave { get; private set; }
    }
}
