// Stand-in for the Infragistics XamComboEditor, written from its callers in this project:
// a plain WPF control around a ComboBox that lists ItemsSource, keeps SelectedIndex and raises
// SelectionChanged. A binding on SelectedIndex stays in place while the user picks an item.
namespace Infragistics.Controls.Editors
{
    using System;
    using System.Collections;
    using System.Windows;
    using System.Windows.Controls;

    public class XamComboEditor : Control
    {
        /// <summary>
        /// The arguments carry no added or removed items in this stub, unlike Infragistics, whose
        /// SelectionChanged arguments list both.
        /// </summary>
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(XamComboEditor));
        public static readonly DependencyProperty SelectedIndexProperty = DependencyProperty.Register("SelectedIndex", typeof(int), typeof(XamComboEditor),
            new FrameworkPropertyMetadata(-1, (d, e) => ((XamComboEditor)d).OnSelectedIndexChanged()));

        private static readonly ControlTemplate EditorTemplate = CreateTemplate();
        private ComboBox _comboBox;

        public XamComboEditor()
        {
            Template = EditorTemplate;
        }

        public event EventHandler<SelectionChangedEventArgs> SelectionChanged;

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public int SelectedIndex
        {
            get { return (int)GetValue(SelectedIndexProperty); }
            set { SetValue(SelectedIndexProperty, value); }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            if (_comboBox != null)
                _comboBox.SelectionChanged -= ComboBoxSelectionChanged;
            _comboBox = GetTemplateChild("PART_ComboBox") as ComboBox;
            if (_comboBox != null)
            {
                _comboBox.SelectedIndex = SelectedIndex;
                _comboBox.SelectionChanged += ComboBoxSelectionChanged;
            }
        }

        private void ComboBoxSelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            e.Handled = true;
            if (SelectedIndex != _comboBox.SelectedIndex)
                SetCurrentValue(SelectedIndexProperty, _comboBox.SelectedIndex);
        }

        private void OnSelectedIndexChanged()
        {
            if (_comboBox != null && _comboBox.SelectedIndex != SelectedIndex)
                _comboBox.SelectedIndex = SelectedIndex;
            SelectionChanged?.Invoke(this, new SelectionChangedEventArgs());
        }

        private static ControlTemplate CreateTemplate()
        {
            var comboBox = new FrameworkElementFactory(typeof(ComboBox), "PART_ComboBox");
            comboBox.SetValue(ItemsControl.ItemsSourceProperty, new TemplateBindingExtension(ItemsSourceProperty));
            return new ControlTemplate(typeof(XamComboEditor)) { VisualTree = comboBox };
        }
    }
}
