namespace EcViewControls
{
    using System.Linq;
    using Infragistics.Controls.Grids;

    /// <summary>
    /// The grid of the EcView tabs. SelectedItem gives the item of the first selected row, so a
    /// view can read the selection when SelectedRowsCollectionChanged fires.
    /// </summary>
    public class XamGridEx : XamGrid
    {
        /// <summary>
        /// Null while no row is selected.
        /// </summary>
        public object SelectedItem
        {
            get { return SelectionSettings.SelectedRows.FirstOrDefault()?.Data; }
        }
    }
}
