// Stand-in for the Infragistics XamGrid EditingSettingsBase, written from its callers in this
// project: which keys and clicks start editing a cell.
namespace Infragistics.Controls.Grids
{
    public abstract class EditingSettingsBase
    {
        public bool IsEnterKeyEditingEnabled { get; set; }

        public bool IsF2EditingEnabled { get; set; } = true;

        public MouseEditingAction IsMouseActionEditingEnabled { get; set; }

        /// <summary>Whether a cell enters editing as soon as it becomes active.</summary>
        public bool IsOnCellActiveEditingEnabled { get; set; }
    }
}
