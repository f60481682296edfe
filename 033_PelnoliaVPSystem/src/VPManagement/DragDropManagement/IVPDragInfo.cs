using System.Collections;
using System.Windows;

namespace Pelnolia.VPSystem.VPManagement.DragDropManagement
{
    /// <summary>
    /// The state of a drag: what is dragged, from where, and which effects the source allows.
    /// </summary>
    public interface IVPDragInfo
    {
        #region Properties

        IEnumerable SourceItems { get; set; }
        Point DragStartPosition { get; }
        DragDropEffects Effects { get; set; }
        #endregion Properties
    }
}
