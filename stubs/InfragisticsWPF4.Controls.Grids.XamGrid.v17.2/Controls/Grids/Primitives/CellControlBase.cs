// Stand-in for the Infragistics XamGrid CellControlBase, written from its callers in this
// project: the element that shows one cell. It shows the cell's value, through the column's
// content provider where there is one, or a text box while the cell is edited.
namespace Infragistics.Controls.Grids.Primitives
{
    using System.Globalization;
    using System.Windows;
    using System.Windows.Controls;

    public abstract class CellControlBase : ContentControl
    {
        private static readonly ControlTemplate CellTemplate = CreateTemplate();
        private static readonly Thickness CellPadding = new Thickness(2, 1, 2, 1);
        private readonly ColumnContentProviderBase _provider;
        private TextBox _editor;

        internal CellControlBase(CellBase cell)
        {
            Cell = cell;
            cell.Control = this;
            Template = CellTemplate;
            Padding = CellPadding;
            BorderBrush = SystemColors.HighlightBrush;
            _provider = (cell.Column as EditableColumn)?.ContentProvider();
            ApplyCellStyle();
            ShowValue();
        }

        public CellBase Cell { get; }

        internal string EditText => _editor?.Text;

        /// <summary>Shows the cell's style and marks it while it is active or selected on its own.</summary>
        internal void ApplyCellStyle()
        {
            Style style = ResolveStyle();
            if (style == null || style.TargetType == null || style.TargetType.IsInstanceOfType(this))
                Style = style;
            BorderThickness = new Thickness(Cell.IsActive ? 1 : 0);
            Background = Cell.IsSelected && !(Cell.Row is Row row && row.IsSelected) ? SystemColors.ControlLightBrush : null;
        }

        internal virtual Style ResolveStyle()
        {
            return Cell.Row is AddNewRow ? Cell.Row.Manager.Grid.AddNewRowSettings.Style : Cell.Style;
        }

        /// <summary>Shows the cell's value, unless the cell is being edited.</summary>
        internal virtual void ShowValue()
        {
            if (_editor != null)
                return;
            if (_provider != null && Cell is Cell cell)
            {
                _provider.ResetContent();
                Content = _provider.ResolveDisplayElement(cell, _provider.ResolveBinding(cell));
                _provider.AdjustDisplayElement(cell);
                return;
            }
            var text = new TextBlock();
            var binding = ColumnContentProviderBase.CreateBinding(Cell, null);
            if (binding != null)
                text.SetBinding(TextBlock.TextProperty, binding);
            Content = text;
        }

        /// <summary>Replaces the shown value with a text box holding it, and returns the text box.</summary>
        internal FrameworkElement BeginEdit()
        {
            _editor = new TextBox { Text = System.Convert.ToString(Cell.Value, CultureInfo.CurrentCulture) };
            if (_provider != null && _provider.RemovePaddingDuringEditing)
                Padding = new Thickness(0);
            Content = _editor;
            _editor.Focus();
            _provider?.Focus();
            return _editor;
        }

        internal void EndEdit()
        {
            _editor = null;
            Padding = CellPadding;
            ShowValue();
        }

        internal void FocusEditor()
        {
            _editor?.Focus();
        }

        private static ControlTemplate CreateTemplate()
        {
            var border = new FrameworkElementFactory(typeof(Border));
            border.SetValue(Border.BackgroundProperty, new TemplateBindingExtension(BackgroundProperty));
            border.SetValue(Border.BorderBrushProperty, new TemplateBindingExtension(BorderBrushProperty));
            border.SetValue(Border.BorderThicknessProperty, new TemplateBindingExtension(BorderThicknessProperty));
            border.SetValue(Border.PaddingProperty, new TemplateBindingExtension(PaddingProperty));
            border.AppendChild(new FrameworkElementFactory(typeof(ContentPresenter)));
            return new ControlTemplate(typeof(CellControlBase)) { VisualTree = border };
        }
    }
}
