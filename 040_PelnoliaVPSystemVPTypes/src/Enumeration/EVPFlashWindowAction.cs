using System;

namespace Pelnolia.VPSystem.VPTypes.Enumeration
{
    /// <summary>
    /// Enumeration with actions to notify the user about something
    /// </summary>
    [FlagsAttribute]
    public enum EVPFlashWindowAction : uint
    {
        /// <summary>
        ///  Stop flashing. The system restores the window to its original state.
        /// </summary>
        Stop = 0,

        /// <summary>
        ///  Flash the window caption.
        /// </summary>
        Caption = 1,

        /// <summary>
        /// Flash the taskbar button.
        /// </summary>
        Tray = 2,

        /// <summary>
        ///  Flash both the window caption and taskbar button
        /// </summary>
        All = 3,

        /// <summary>
        ///  Flash continuously, until the FLASHW_STOP flag is set.
        /// </summary>
        Unlimited = 4,

        /// <summary>
        /// Flash continuously until the window comes to the foreground.
        /// </summary>
        UntilForeground = 12      // Flash continuously until the window comes to the foreground. 
    }
}
