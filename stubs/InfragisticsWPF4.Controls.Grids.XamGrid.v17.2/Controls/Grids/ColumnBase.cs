// Stand-in for the Infragistics XamGrid ColumnBase, written from its callers in this project:
// a column named by the data property it shows (Key), with a header text and a visibility.
namespace Infragistics.Controls.Grids
{
    using System.Windows;

    public abstract class ColumnBase : DependencyObject
    {
        public static readonly DependencyProperty VisibilityProperty = DependencyProperty.Register("Visibility", typeof(Visibility), typeof(ColumnBase),
            new PropertyMetadata(Visibility.Visible, (d, e) => ((ColumnBase)d).Grid?.ColumnVisibilityChanged((ColumnBase)d)));

        private string _headerText;

        public string Key { get; set; }

        public string HeaderText
        {
            get { return _headerText; }
            set
            {
                _headerText = value;
                Grid?.InvalidateRows();
            }
        }

        /// <summary>The header text, or the key where no header text is set.</summary>
        public string DisplayNameResolved => string.IsNullOrEmpty(HeaderText) ? Key : HeaderText;

        public Visibility Visibility
        {
            get { return (Visibility)GetValue(VisibilityProperty); }
            set { SetValue(VisibilityProperty, value); }
        }

        public ColumnLayout ColumnLayout => Grid?.ColumnLayout;

        internal XamGrid Grid { get; set; }
    }
}
