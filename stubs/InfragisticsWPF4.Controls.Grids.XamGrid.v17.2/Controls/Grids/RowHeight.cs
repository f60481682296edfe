// Stand-in for the Infragistics XamGrid RowHeight, written from its callers in this project:
// a fixed row height in pixels, or NaN where each row takes the height of its content.
namespace Infragistics.Controls.Grids
{
    public struct RowHeight
    {
        public RowHeight(double value)
        {
            Value = value;
        }

        public static RowHeight Dynamic => new RowHeight(double.NaN);

        public double Value { get; }
    }
}
