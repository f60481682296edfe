using System;

namespace EcViewModel.DialogService
{
    /// <summary>
    /// Tells the dialog service which window type shows a dialog view model.
    /// </summary>
    public interface IWindowViewModelMappings
    {
        Type GetWindowTypeFromViewModelType(Type viewModelType);
    }
}
