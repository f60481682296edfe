// Stand-in for the Infragistics XamGrid EditingSettings, written from its callers in this
// project: whether the user edits the grid's cells, a cell or a row at once.
namespace Infragistics.Controls.Grids
{
    public class EditingSettings : EditingSettingsBase
    {
        public EditingType AllowEditing { get; set; }
    }
}
