// Stand-in for the Infragistics XamGrid Row, written from its callers in this project:
// a data row that can be selected, made active and deleted.
namespace Infragistics.Controls.Grids
{
    using System.Linq;

    public class Row : ExpandableRowBase
    {
        internal Row(RowsManager manager, object data)
            : base(manager, data)
        {
        }

        public override RowType RowType => RowType.DataRow;

        /// <summary>The bands of child rows; the stand-in shows no child bands, so it is empty.</summary>
        public ChildBandCollection ChildBands { get; } = new ChildBandCollection();

        public override bool HasChildren => ChildBands.Any(band => band.Rows.Count > 0);

        public bool IsSelected
        {
            get { return Manager.Grid.SelectionSettings.SelectedRows.Contains(this); }
            set
            {
                var selected = Manager.Grid.SelectionSettings.SelectedRows;
                if (value && !selected.Contains(this))
                    selected.Add(this);
                else if (!value)
                    selected.Remove(this);
            }
        }

        public bool IsActive
        {
            get { return Manager.Grid.ActiveCell?.Row == this; }
            set
            {
                if (value)
                    Manager.Grid.ActiveCell = Cells.FirstOrDefault();
                else if (IsActive)
                    Manager.Grid.ActiveCell = null;
            }
        }

        /// <summary>Removes the row's item from the grid's items, unless the grid cancels it.</summary>
        public void Delete()
        {
            Manager.Grid.DeleteRow(this);
        }
    }
}
