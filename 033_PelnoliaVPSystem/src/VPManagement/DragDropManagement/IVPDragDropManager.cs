/*
 * Receives the drag-over, drag-leave and drop events of a drag source, and each is passed an
 * IVPDropInfo describing the drop.
 */
using System.Windows;
using System.Windows.Controls;

namespace Pelnolia.VPSystem.VPManagement.DragDropManagement
{
	public interface IVPDragDropManager
	{
        #region Concrete Methods

        void OnDragSourceDrop(IVPDropInfo dropInfo);
        void OnDragSourceDragOver(IVPDropInfo dropInfo);
        void OnDragSourceDragLeave(IVPDropInfo dropInfo);
        #endregion Concrete Methods
    }
}
