using Pelnolia.VPSystem.VPManagement.CommandManagement;
using Pelnolia.VPSystem.VPObjects;
using Pelnolia.VPSystem.VPObjects.VPElements;

namespace Pelnolia.VPSystem.VPManagement
{
    /// <summary>
    /// Central interface for an eventmanager
    /// </summary>
    public interface IVPEventManager
    {
        /// <summary>
        /// Register an action which is performed with an element
        /// </summary>
        /// <param name="element"></param>
        void OnElementAction(VPElement element);

        /// <summary>
        /// Determines whether this instance [can execute item action] the specified item.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <param name="cmd">The command.</param>
        /// <returns><c>true</c> if this instance [can execute item action] the specified item; otherwise, <c>false</c>.</returns>
        bool CanExecuteItemAction(VPItem item, IVPCommand cmd);

        /// <summary>
        /// Registers a click action when an item in the selected item source is clicked
        /// </summary>
        /// <param name="item"></param>
        /// <param name="cmd"></param>
        void OnItemAction(VPItem item, IVPCommand cmd);
    }
}
