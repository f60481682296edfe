using Infragistics.Controls.Grids;
using Pelnolia.VPSystem.VPManagement.DragDropManagement;

namespace Pelnolia.Controls.Implementations
{
    /// <summary>
    /// Decides the drag and drop of rows of a CVPExtendedXamGrid and carries it out; the grid
    /// registers itself as drag source and drop target at DragDropProvider.
    /// </summary>
    public interface IVPGridDragDropHandler
    {
        IVPDragDropProvider DragDropProvider { get; }

        bool CanDrag(IVPDragInfo dragInfo);

        bool CanDrop(Row dropOverRow, IVPDropInfo dropInfo);

        void Drop(Row dropTargetRow, IVPDropInfo dropInfo);
    }
}
