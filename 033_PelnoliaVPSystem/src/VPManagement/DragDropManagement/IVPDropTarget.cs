/*
 * Drop target callbacks for drag-over, drop and drag-leave, each given the drop info.
 */
namespace Pelnolia.VPSystem.VPManagement.DragDropManagement
{
	public interface IVPDropTarget
	{
        #region Concrete Methods

        void DragOver(IVPDropInfo dropInfo);
        void Drop(IVPDropInfo dropInfo);
        void DragLeave(IVPDropInfo dropInfo);
        #endregion Concrete Methods
    }
}
