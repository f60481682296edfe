namespace Pelnolia.VPSystem.VPManagement.DragDropManagement
{
    /// <summary>
    /// An interface that allows to customize the drag behaviour.
    /// </summary>
    public interface IVPDragSource
    {
        #region Concrete Methods

        void StartDrag(IVPDragInfo dragInfo);
        /// <summary>
        /// Dropped takes drop info, while StartDrag and EndDrag take drag info.
        /// </summary>
        void Dropped(IVPDropInfo dropInfo);
        void EndDrag(IVPDragInfo dragInfo);
        #endregion Concrete Methods
    }
}
