using Pelnolia.VPSystem.VPObjects.VPElements;
using Pelnolia.VPSystem.VPObjects.VPFolders;
using Pelnolia.VPSystem.VPObjects.VPProjectManagement;

namespace Pelnolia.S7System.Interfaces
{
    /// <summary>
    /// Interface that defines a class for VersaPro elements
    /// </summary>
    public interface IVPElementContainer:
        IVPFolderOwner,
		IVPExchangeable
    {
        /// <summary>
        /// Appends the specified element.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <param name="setObjectAsNew">if set to <c>true</c> [object id generate new].</param>
        /// <returns></returns>
        bool Append(VPElement element, bool setObjectAsNew = true);

        /// <summary>
        /// Appends the specified element.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <param name="setObjectAsNew">if set to <c>true</c> [object id generate new].</param>
        /// <returns></returns>
        bool AppendWithSuspendedNotification(VPElement element, bool setObjectAsNew = true);
    }
}
