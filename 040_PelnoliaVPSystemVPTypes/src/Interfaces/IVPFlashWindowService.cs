using System;
using System.Windows;
using Pelnolia.VPSystem.VPTypes.Enumeration;

namespace Pelnolia.VPSystem.VPTypes.Interfaces
{
    /// <summary>
    /// Interface for service flash the messageBox in window caption or tray bar for notification.
    /// </summary>
    public interface IVPFlashWindowService
    {
        /// <summary>
        /// Flash the messageBox
        /// </summary>
        /// <param name="window">The window which should be flashed. If the value is null the last messageBox window is using</param>
        /// <param name="action">Flash action mode. Please see  <see cref="EVPFlashWindowAction"/> for more information.</param>
        /// <param name="count">The count of flashes.</param>
        /// <param name="flashInterval">The flash interval.</param>
        /// <returns></returns>
        /// <exception cref="VPFlashWindowServicePreconditionException">
        /// PreconditionValueLessOrEqualZero The flash interval value less or equal than zero.
        /// PreconditionValueLessZero The flash count value less than zero.
        /// PreconditionNoMessageBox If there is no last messageBox window.
        /// PreconditionLastMessageBoxClosed If the last messageBox window closed.
        /// PreconditionLastMessageBoxOnWrongDispatcher If the last messageBox window works on another dispatcher thread.
        /// PreconditionNoValidWindowHandle If no valid window handle is available for shown window.
        /// </exception>
        /// <exception cref="VPExceptionBase">
        /// Forwards exceptions from <see cref="IOFFlashWindowApi"/>.
        /// </exception>
        bool FlashWindow(Window window = null, EVPFlashWindowAction action = EVPFlashWindowAction.All, uint count = 1, TimeSpan? flashInterval = null);
    }
}
