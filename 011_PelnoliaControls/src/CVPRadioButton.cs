using System.Windows;
using System.Windows.Controls;

namespace Pelnolia.Controls
{
    /// <summary>
    /// Provides additional control functionality for single radio buttons.
    /// </summary>
    public class CVPRadioButton : RadioButton
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public CVPRadioButton()
        {
            // Focus checks the button, so moving by keyboard selects the option without a click.
            this.GotFocus += OnFocus;
            this.Checked += OnChecked;
        }

        /// <summary>
        /// Called when the radio button is checked.
        /// </summary>
        /// <param name="sender">Sender information.</param>
        /// <param name="e">Event information.</param>
        private void OnChecked(object sender, RoutedEventArgs e)
        {
            // Checking runs the bound command with CommandParameter, only when it can execute.
            if (Command == null) return;
            if (Command.CanExecute(CommandParameter))
                Command.Execute(CommandParameter);
        }

        /// <summary>
        /// Called when the radio button got focus.
        /// </summary>
        /// <param name="sender">Sender information.</param>
        /// <param name="e">Event information.</param>
        private void OnFocus(object sender, RoutedEventArgs e)
        {
           IsChecked = true;
        }
    }
}
