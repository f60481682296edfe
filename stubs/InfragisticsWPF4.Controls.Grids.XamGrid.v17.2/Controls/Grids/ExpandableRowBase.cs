// Stand-in for the Infragistics XamGrid ExpandableRowBase, written from its callers in this
// project: a row that can show or hide the rows below it.
namespace Infragistics.Controls.Grids
{
    public abstract class ExpandableRowBase : RowBase
    {
        private bool _isExpanded;

        internal ExpandableRowBase(RowsManager manager, object data)
            : base(manager, data)
        {
        }

        public abstract bool HasChildren { get; }

        public bool IsExpanded
        {
            get { return _isExpanded; }
            set
            {
                if (_isExpanded == value)
                    return;
                _isExpanded = value;
                Manager.Grid.RowExpansionChanged(this);
            }
        }
    }
}
