using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Pelnolia.VPSystem.VPManagement;

namespace Pelnolia.Communication.Password.PasswordRequest
{
    /// <summary>
    /// Asks for a device's password in a modal dialog on the UI thread. OK hands the password to
    /// the authentification, cancel or closing the dialog cancels it.
    /// </summary>
    public class VPPasswordRequestDialogOwner
    {
        private readonly IVPDeviceAuthentification _authentification;
        private readonly string _deviceName;
        private readonly string _title;

        public VPPasswordRequestDialogOwner(IVPDeviceAuthentification authentification, string deviceName, string title)
        {
            _authentification = authentification;
            _deviceName = deviceName;
            _title = title;
        }

        /// <summary>
        /// Returns true when a password was sent, false when the prompt was cancelled.
        /// </summary>
        public bool? ShowDialog()
        {
            // Stays null unless ShowWindow ran and returned.
            bool? result = null;
            VPApplicationDispatcherContainer.BackgroundAction(() => result = ShowWindow(), DispatcherPriority.Normal);
            // Anything other than true, including null, is handled as cancel.
            if (result == true)
                return true;
            // On cancel the authentification is told so, rather than left without a password.
            _authentification.CancelAuthentification();
            return false;
        }

        private bool? ShowWindow()
        {
            PasswordBox passwordBox = new PasswordBox { Margin = new Thickness(0, 4, 0, 8) };
            // Enter triggers OK; with IsCancel, Escape closes the dialog with false.
            Button ok = new Button { Content = "OK", IsDefault = true, MinWidth = 75, Margin = new Thickness(0, 0, 8, 0) };
            Button cancel = new Button { Content = "Abbrechen", IsCancel = true, MinWidth = 75 };
            StackPanel buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            buttons.Children.Add(ok);
            buttons.Children.Add(cancel);
            StackPanel panel = new StackPanel { Margin = new Thickness(12) };
            panel.Children.Add(new TextBlock { Text = _deviceName });
            panel.Children.Add(passwordBox);
            panel.Children.Add(buttons);
            Window window = new Window
            {
                Title = _title,
                Content = panel,
                SizeToContent = SizeToContent.WidthAndHeight,
                MinWidth = 300,
                ResizeMode = ResizeMode.NoResize,
                WindowStartupLocation = WindowStartupLocation.CenterScreen
            };
            ok.Click += (s, e) =>
            {
                // The password goes out before DialogResult is set, since setting it closes the
                // modal window.
                _authentification.SendPasswordAuthentification(passwordBox.Password);
                window.DialogResult = true;
            };
            // Focus on Loaded lets the user type right away.
            window.Loaded += (s, e) => passwordBox.Focus();
            // Only OK returns true; the close button and cancel return false.
            return window.ShowDialog();
        }
    }
}
