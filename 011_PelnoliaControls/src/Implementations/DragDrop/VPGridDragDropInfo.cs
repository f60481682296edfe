/*
 * Holds the state of one grid drag. DragInfo and DragCount are fixed by the constructor; the
 * dragged row, start point, hovered and target rows, data, insert position and external-source
 * flag can be set afterwards.
 */
using System.Collections;
using System.Windows;
using Infragistics.Controls.Grids;
using Pelnolia.VPSystem.VPManagement.DragDropManagement;

namespace Pelnolia.Controls.Implementations.DragDrop
{
    public class VPGridDragDropInfo 
    {
        public VPGridDragDropInfo(IVPDragInfo dragInfo, Row dragRow, int dragCount, Point startPosition)
        {
            DragInfo = dragInfo;
            DragRow = dragRow;
            StartPosition = startPosition;
            DragCount = dragCount;
        }

        public IVPDragInfo DragInfo { get;  }

        /// <summary>
        /// Set only in the constructor; it may differ from the number of entries in Data.
        /// </summary>
        public int DragCount { get;  }

        public Row DragRow { get; set; }

        public Row DropOverRow { get; set; }

        public Row DropTargetRow { get; set; }

        public Point StartPosition { get; set; }

        public IList Data { get; set; }

        public EVPRelativeInsertPosition DropPosition { get; set; }

        public bool IsExternalDragSource { get; set; }
    }
}
