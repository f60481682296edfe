using System.Windows.Input;
using Pelnolia.VPSystem.VPTypes.BaseTypes;

namespace Pelnolia.VPSystem.VPTypes.Interfaces
{
    /// <summary>
    /// Adds needed function to a Network Container
    /// </summary>
    public interface IVPNetworkContainerItem
    {
        /// <summary>
        /// Gets or sets the delegate command.
        /// </summary>
        /// <value>The delegate command.</value>
        VPDelegateCommand<bool> ActiveChangedCommand { get; set; }

        /// <summary>
        /// Plain ICommand, while ActiveChangedCommand is typed with a bool parameter.
        /// </summary>
        ICommand BringIntoViewCommand { get; set; }

        bool IsActive { get; set; }
    }
}
