namespace Pelnolia.Controls.Implementations
{
    /// <summary>
    /// Describes the data field shown by a CVPGridCustomColumn; its FormatString formats the
    /// field's values where the column sets none of its own.
    /// </summary>
    public class VPGridColumnDataField
    {
        public string FormatString { get; set; }
    }
}
