/*
 * The window shell that dialog windows build on. It exposes the Dispatcher, closed state, button
 * list, inline button tray, extended caption, caption-button visibility, size limits and modality.
 * Its methods show, hide, close, resize, center and front the window, and can wait for it to
 * close.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Threading;

namespace Pelnolia.VPSystem.VPManagement.DialogFactory
{
    public interface IVPDialogWindowFrame
    {
        #region Properties

        /// <summary>
        /// WPF elements may only be used on the thread of their Dispatcher; exposing it lets
        /// callers on other threads marshal calls to the window.
        /// </summary>
        Dispatcher Dispatcher { get; }

        bool IsClosed { get; }

        UIElement DialogButtonTrayInlineControl { get; set; }

        List<IVPDialogButton> Buttons { get; set; }
        string HeaderExtendedCaption { get; set; }
        bool CloseButtonVisibility { get; set; }
        bool MaximizeButtonVisibility { get; set; }
        bool MinimizeButtonVisibility { get; set; }
        double Height { get; set; }
        double Width { get; set; }
        double MinHeight { get; set; }
        double MinWidth { get; set; }
        bool IsActive { get; set; }
        bool IsModal { get; set; }
        bool IsMoveable { get; set; }
        bool IsResizable { get; set; }
        bool WaitUntilClose { get; set; }

        #endregion Properties

        #region Public Methods

        void WaitForDialogClosed();
        void BringToFront();
        void CenterDialogWindow();
        void Hide();
        void UnHide();
        void Close();
        void Show();
        void Maximize();
        void Minimize();
        #endregion Public Methods
    }
}
