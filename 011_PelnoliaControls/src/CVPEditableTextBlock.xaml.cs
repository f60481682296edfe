using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Pelnolia.Controls
{
    /// <summary>
    /// Interaction logic for CVPEditableTextBlock.xaml
    /// </summary>
    public partial class CVPEditableTextBlock : UserControl
    {
        // DependencyProperty used to get and set the text of the label and the TextBox
        public static readonly DependencyProperty TextProperty =
          DependencyProperty.Register("Text", typeof(string), typeof(CVPEditableTextBlock),
            new PropertyMetadata(""));
        // DependencyProperty to allow edit function
        public static readonly DependencyProperty IsEditableProperty =
          DependencyProperty.Register("IsEditable", typeof(bool), typeof(CVPEditableTextBlock),
            new PropertyMetadata(true));
        // DependencyProperty in order to allow an edit
        // when the user does a mouseButtonDown on the the UserControl
        public static readonly DependencyProperty EditOnMouseButtonDownProperty =
          DependencyProperty.Register("EditOnMouseButtonDown", typeof(bool), typeof(CVPEditableTextBlock),
            new PropertyMetadata(true));
        // DependencyProperty in order to allow an edit
        // when the user does a mouseDoubleClick on the the UserControl
        public static readonly DependencyProperty EditOnMouseDoubleClickProperty =
          DependencyProperty.Register("EditOnMouseDoubleClick", typeof(bool), typeof(CVPEditableTextBlock),
            new PropertyMetadata(false));

        /// <summary>
        /// Defaults to false, so empty or whitespace-only text is refused unless this is turned on.
        /// </summary>
        public static readonly DependencyProperty AllowEmptyTextProperty =
          DependencyProperty.Register("AllowEmptyText", typeof(bool), typeof(CVPEditableTextBlock),
            new PropertyMetadata(false));

        // DependencyProperty set to true when the UserControl is in EditMode
        public static readonly DependencyProperty IsInEditModeProperty =
          DependencyProperty.Register("IsInEditMode", typeof(bool), typeof(CVPEditableTextBlock),
            new PropertyMetadata(false));            

        public static readonly DependencyProperty EditLengthProperty =
          DependencyProperty.Register("EditLength", typeof(int), typeof(CVPEditableTextBlock),
            new PropertyMetadata(0));

        public static readonly DependencyProperty IsHighlightableProperty =
          DependencyProperty.Register("IsHighlightable", typeof(bool), typeof(CVPEditableTextBlock),
            new PropertyMetadata(false));

        private string _oldText;

        public CVPEditableTextBlock()
        {
            this.InitializeComponent();
            // Lets the control take focus back from the TextBox when editing ends. Without it, the
            // Focus calls in the key handler would do nothing.
            this.Focusable = true;
            // Hides the focus rectangle that would otherwise show around the label once it holds
            // focus.
            this.FocusVisualStyle = null;
            this.PreviewMouseLeftButtonDown += EditableTextBlockPreviewMouseLeftButtonDown;
            this.PreviewMouseDoubleClick += EditableTextBlockPreviewMouseDoubleClick;
        }

        // Text property used to get and set the text of the label and the TextBox
        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        // Makes it possible to define if an this UserControll is editable
        public bool IsEditable
        {
            get { return (bool)GetValue(IsEditableProperty); }
            set { SetValue(IsEditableProperty, value); }
        }

        // Makes it possible to set if an edit have to be done when the user
        // do a mouseButtonDown on this UserControl
        public bool EditOnMouseButtonDown
        {
            get { return (bool)GetValue(EditOnMouseButtonDownProperty); }
            set { SetValue(EditOnMouseButtonDownProperty, value); }
        }

        // Makes it possible to set if an edit have to be done when the user
        // do a mouseDoubleClick on this UserControl
        public bool EditOnMouseDoubleClick
        {
            get { return (bool)GetValue(EditOnMouseDoubleClickProperty); }
            set { SetValue(EditOnMouseDoubleClickProperty, value); }
        }

        public bool AllowEmptyText
        {
            get { return (bool)GetValue(AllowEmptyTextProperty); }
            set { SetValue(AllowEmptyTextProperty, value); }
        }

        // Makes it possible to set this usercontrol in EditMode
        public bool IsInEditMode
        {
            get
            {
                // Reports false whenever IsEditable is false, even if the stored value is still
                // true.
                return this.IsEditable && (bool)GetValue(IsInEditModeProperty);
            }
            // Setting this while IsEditable is false is silently ignored. Bindings and direct
            // SetValue calls skip this wrapper, so they skip both the IsEditable check and the
            // snapshot below.
            set
            {
                if (this.IsEditable)
                {
                    if (value == true)
                    {
                        // Snapshot taken on entering edit mode, so Escape and an empty-text
                        // refusal have a value to restore.
                        _oldText = Text;
                    }

                    SetValue(IsInEditModeProperty, value);
                }
            }
        }

        public int EditLength
        {
            get { return (int)GetValue(EditLengthProperty); }
            set { SetValue(EditLengthProperty, value); }
        }

        public bool IsHighlightable
        {
            get { return (bool)GetValue(IsHighlightableProperty); }
            set { SetValue(IsHighlightableProperty, value); }
        }

        // Gets called when the TextBox gets loaded
        private void TextBoxLoaded(object sender, RoutedEventArgs e)
        {
            TextBox textBox = sender as TextBox;

            if (textBox != null)
            {
                textBox.InvalidateVisual();
                // Sets the focus on the TextBox and selects all,
                // so the user can immediately change the value
                textBox.Focus();
                textBox.SelectAll();
                // Takes the snapshot again, which also covers edit mode entered through a binding
                // that skipped the property setter.
                _oldText = Text;
            }

        }

        // Gets called when the TextBox loses focus
        private void TextBoxLostFocus(object sender, RoutedEventArgs e)
        {
            TextBox textBox = sender as TextBox;
            if (textBox != null)
            {
                // Order matters: the TextBox value is pushed into Text first so CheckEmptyValue
                // judges the typed text, and edit mode ends only afterwards.
                RefreshTextBoxProperty(textBox);
                CheckEmptyValue();
                IsInEditMode = false;
            }
        }

        private void CheckEmptyValue()
        {
            // Whitespace-only text counts as empty, so "   " is replaced by the previous value
            // unless AllowEmptyText is true.
            if (string.IsNullOrWhiteSpace(Text) && !AllowEmptyText)
            {
                Text = _oldText;
            }
        }

        // Gets called when the user pressed a key while focus is on the TextBox
        private void TextBoxKeyDown(object sender, KeyEventArgs e)
        {
            TextBox textBox = sender as TextBox;
            if (textBox != null && e.Key == Key.Return)
            {
                // If the user pressed the enter key, update the data source and unfocus the TextBox by focusing the UserControl
                RefreshTextBoxProperty(textBox);
                CheckEmptyValue();
                IsInEditMode = false;
                // Moving focus to the UserControl takes it away from the TextBox. This needs
                // Focusable set in the constructor.
                this.Focus();
                // Marked handled so Enter does not reach parent elements such as a default button.
                e.Handled = true;
            }
            else if (e.Key == Key.Escape)
            {
                // If the user pressed the escape button, reset the origional information and unfocus the TextBox by focusing the UserControl
                IsInEditMode = false;
                // Edit mode is left first and the snapshot restored afterwards. This also undoes
                // text that a binding may already have pushed into Text while typing.
                Text = _oldText;
                this.Focus();
                e.Handled = true;
            }
        }

        // EditableTextBlock function to set the EditMode = true and have focus
        // when a double click or mouseButtonDown is used on the usercontrol
        private void EditableTextBlockPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (!this.IsInEditMode && this.EditOnMouseButtonDown)
            {
                // If the user clicks on the UserControl, allow edit mode
                this.IsInEditMode = true;
            }
        }

        private void EditableTextBlockPreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Skipped when single-click editing is on, because the first press of a double click
            // has already entered edit mode.
            if (!this.IsInEditMode && this.EditOnMouseDoubleClick && !this.EditOnMouseButtonDown)
            {
                // If the user double clicks on the UserControl, allow edit mode
                this.IsInEditMode = true;
            }
        }

        // Helper function to refresh the binding source value for the TextBox
        private static void RefreshTextBoxProperty(FrameworkElement actualTextBox)
        {
            if (actualTextBox == null)
                return;

            // Without a binding on TextBox.Text nothing is pushed, and Text keeps its current
            // value.
            var bindingExpression = actualTextBox.GetBindingExpression(TextBox.TextProperty);
            if (bindingExpression != null)
            {
                bindingExpression.UpdateSource();
            }
        }

        private void OnKeyUp(object sender, KeyEventArgs e)
        {
            // Stops key-up events from bubbling to parent elements.
            e.Handled = true;
        }
    }
}
