/*
 * Selects all text in a combo box's editable text box when the trigger fires. The combo box comes
 * from the ComboBox property or, when that is unset, from the element the action is attached to,
 * so that element must then be a ComboBox.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace Pelnolia.Controls.TriggerActions
{
    public class VPSelectAllTextInComboBoxAction : TriggerAction<FrameworkElement>
    {
        public static readonly DependencyProperty ComboBoxProperty = DependencyProperty.Register("ComboBox", typeof(ComboBox), typeof(VPSelectAllTextInComboBoxAction), new PropertyMetadata(null));



        public ComboBox ComboBox
        {
            get => (ComboBox)GetValue(ComboBoxProperty);
            set => SetValue(ComboBoxProperty, value);
        }

        protected override void Invoke(object parameter)
        {
            var comboBox = ComboBox ?? (ComboBox)AssociatedObject;

            // The text box is looked up by its template part name; if the template holds no
            // TextBox under that name, the action does nothing.
            if (!(comboBox.Template.FindName("PART_EditableTextBox", comboBox) is TextBox textBox))
            {
                return;
            }

            textBox.Focus();
            Keyboard.Focus(textBox);
            textBox.SelectAll();
        }
    }
}
