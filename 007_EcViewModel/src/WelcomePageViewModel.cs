using System;
using System.Windows.Input;
using EcCore;

namespace EcViewModel
{
    /// <summary>
    /// Start page of an empty configuration; its commands create the first master unit.
    /// </summary>
    public class WelcomePageViewModel : ViewModelBase
    {
        /// <summary>
        /// Adds a master unit (device) of the given EMI to the configuration and selects it.
        /// </summary>
        public class AddMasterUnitCommand : ICommand
        {
            private readonly MainDialogViewModel _mainDialogVm;
            private readonly EcEmi _emi;

            public AddMasterUnitCommand(MainDialogViewModel mainDialogVm, EcEmi emi)
            {
                _mainDialogVm = mainDialogVm;
                _emi = emi;
            }

            public event EventHandler CanExecuteChanged
            {
                add { CommandManager.RequerySuggested += value; }
                remove { CommandManager.RequerySuggested -= value; }
            }

            public bool CanExecute(object parameter)
            {
                return _emi != null && _mainDialogVm.CurrOpMode == OperationMode.EConfig;
            }

            public void Execute(object parameter)
            {
                if (CanExecute(parameter))
                    _mainDialogVm.AddDevice(_emi);
            }
        }
    }
}
