using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Infragistics.Controls.Menus;
using Infragistics.Windows.DockManager;
using EcEniEngine;
using EcViewModel;

namespace EcView
{
    public partial class MainDialogCtrl
    {
        /// <summary>
        /// ctrl containing the main user interface of EcView
        /// </summary>
        public MainDialogCtrl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// axuiliary: extracts the CommandProvider from the MenuItemViewModel
        /// </summary>
        private void XamContextMenuClicked(object sender, ItemClickedEventArgs e)
        {
            // Only menu items whose DataContext is a MenuItemViewModel with a command that can run
            // now do anything; the command receives the click event args as its parameter.
            var frameworkElement = e.Item as FrameworkElement;
            var menuItemViewModel = frameworkElement?.DataContext as MenuItemViewModel;
            if (menuItemViewModel?.Command != null && menuItemViewModel.Command.CanExecute(e))
                menuItemViewModel.Command.Execute(e);
        }

        void DeviceEditorLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // When focus leaves the device tabs for the project tree, it is sent back to the tab
            // control. A move to any other element is left alone.
            if (e.NewFocus == _projectEditor && !_deviceEditor.IsFocused)
            {
                _deviceEditor.Focus();
            }
        }

        public void LoadDockManagerLayout(string data)
        {
            // If the converter returns null, the current dock layout is kept.
            var dataArray = EcTypeConverter.ConvertStringToByteArrayNoBlanks(data);
            if (dataArray == null)
                return; // invalid input
            var stream = new MemoryStream(dataArray);
            DockManager.LoadLayout(stream);
        }

        public string SaveDockManagerLayout()
        {
            var stream = new MemoryStream();
            DockManager.SaveLayout(stream);
            // Blanks are removed so that the saved text matches the blank-free form that
            // LoadDockManagerLayout converts back.
            return EcTypeConverter.ConvertByteArrayToString(stream.ToArray()).Replace(" ", "");
        }
    }
}
