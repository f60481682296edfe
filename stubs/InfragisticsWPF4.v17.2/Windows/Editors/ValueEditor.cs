// Stand-in for the Infragistics ValueEditor base class, written from its callers in this project:
// a plain WPF control around a TextBox that keeps Value and Text in step and raises TextChanged
// and ValueChanged. Bindings on Value and Text stay in place while the user types.
namespace Infragistics.Windows.Editors
{
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Controls;

    public abstract class ValueEditor : Control
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(object), typeof(ValueEditor),
            new FrameworkPropertyMetadata(null, (d, e) => ((ValueEditor)d).OnValueChanged(e.OldValue, e.NewValue)));
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(ValueEditor),
            new FrameworkPropertyMetadata(string.Empty, (d, e) => ((ValueEditor)d).OnTextChanged((string)e.OldValue, (string)e.NewValue)));
        public static readonly DependencyProperty TextAlignmentProperty = DependencyProperty.Register("TextAlignment", typeof(TextAlignment), typeof(ValueEditor),
            new FrameworkPropertyMetadata(TextAlignment.Left));
        public static readonly RoutedEvent TextChangedEvent = EventManager.RegisterRoutedEvent("TextChanged", RoutingStrategy.Bubble,
            typeof(RoutedPropertyChangedEventHandler<string>), typeof(ValueEditor));
        public static readonly RoutedEvent ValueChangedEvent = EventManager.RegisterRoutedEvent("ValueChanged", RoutingStrategy.Bubble,
            typeof(RoutedPropertyChangedEventHandler<object>), typeof(ValueEditor));

        private static readonly ControlTemplate EditorTemplate = CreateTemplate();
        private TextBox _textBox;
        private bool _syncing;

        protected ValueEditor()
        {
            Template = EditorTemplate;
        }

        public object Value
        {
            get { return GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public TextAlignment TextAlignment
        {
            get { return (TextAlignment)GetValue(TextAlignmentProperty); }
            set { SetValue(TextAlignmentProperty, value); }
        }

        public event RoutedPropertyChangedEventHandler<string> TextChanged
        {
            add { AddHandler(TextChangedEvent, value); }
            remove { RemoveHandler(TextChangedEvent, value); }
        }

        public event RoutedPropertyChangedEventHandler<object> ValueChanged
        {
            add { AddHandler(ValueChangedEvent, value); }
            remove { RemoveHandler(ValueChangedEvent, value); }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            if (_textBox != null)
                _textBox.TextChanged -= TextBoxTextChanged;
            _textBox = GetTemplateChild("PART_TextBox") as TextBox;
            if (_textBox != null)
            {
                _textBox.Text = Text ?? string.Empty;
                _textBox.TextChanged += TextBoxTextChanged;
            }
        }

        /// <summary>The text shown for a value.</summary>
        protected virtual string ConvertValueToText(object value)
        {
            return value == null ? string.Empty : Convert.ToString(value, CultureInfo.CurrentCulture);
        }

        /// <summary>The value that a text stands for; false where the text does not give one.</summary>
        protected virtual bool TryConvertTextToValue(string text, out object value)
        {
            // Every text is taken as its own string value in this stub. The Infragistics
            // ValueEditor converts text to its ValueType and can reject text that does not
            // convert.
            value = text;
            return true;
        }

        private void TextBoxTextChanged(object sender, TextChangedEventArgs e)
        {
            if (Text != _textBox.Text)
                SetCurrentValue(TextProperty, _textBox.Text);
        }

        private void OnValueChanged(object oldValue, object newValue)
        {
            if (!_syncing)
            {
                _syncing = true;
                SetCurrentValue(TextProperty, ConvertValueToText(newValue));
                _syncing = false;
            }
            RaiseEvent(new RoutedPropertyChangedEventArgs<object>(oldValue, newValue, ValueChangedEvent));
        }

        private void OnTextChanged(string oldText, string newText)
        {
            object value;
            if (!_syncing && TryConvertTextToValue(newText, out value))
            {
                _syncing = true;
                SetCurrentValue(ValueProperty, value);
                _syncing = false;
            }
            if (_textBox != null && _textBox.Text != newText)
                _textBox.Text = newText ?? string.Empty;
            RaiseEvent(new RoutedPropertyChangedEventArgs<string>(oldText, newText, TextChangedEvent));
        }

        private static ControlTemplate CreateTemplate()
        {
            var textBox = new FrameworkElementFactory(typeof(TextBox), "PART_TextBox");
            textBox.SetValue(TextBox.TextAlignmentProperty, new TemplateBindingExtension(TextAlignmentProperty));
            textBox.SetValue(HorizontalContentAlignmentProperty, new TemplateBindingExtension(HorizontalContentAlignmentProperty));
            textBox.SetValue(VerticalContentAlignmentProperty, new TemplateBindingExtension(VerticalContentAlignmentProperty));
            return new ControlTemplate(typeof(ValueEditor)) { VisualTree = textBox };
        }
    }
}
