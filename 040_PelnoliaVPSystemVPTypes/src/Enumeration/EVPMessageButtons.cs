using System;

namespace Pelnolia.VPSystem.VPTypes.Enumeration
{
    /// <summary>
    /// Enumeration with possible message box buttons.
    /// </summary>
    [FlagsAttribute]
    public enum EVPMessageButtons : uint
    {
        /// <summary>
        /// Adds Ok button to message box
        /// </summary>
        OkButton = 0x0001,
        /// <summary>
        /// Adds cancel button to message box
        /// </summary>
        CancelButton = 0x002,
        /// <summary>
        /// Adds No button to message box
        /// </summary>
        NoButton = 0x004,
        /// <summary>
        /// Adds Yes button to message box.
        /// </summary>
        YesButton = 0x008,
        /// <summary>
        /// Adds Login button to message box.
        /// </summary>
        LoginButton = 0x010,

        /// <summary>
        /// Adds button Ok and Cancel to the message box
        /// </summary>
        OkCancelButton = (OkButton | CancelButton),
        /// <summary>
        /// Adds button Yes and No to the message box.
        /// </summary>
        YesNoButton = (YesButton | NoButton),
        /// <summary>
        /// Adds buttons Yes, No, and Cancel to the message box
        /// </summary>
        YesNoCancelButton = (YesButton | NoButton | CancelButton),
        /// <summary>
        /// Adds button Login and Cancel to the message box.
        /// </summary>
        LoginCancelButton = (LoginButton | CancelButton),

        // Names under which the callers use the buttons above.
        OK = OkButton,
        Ok = OkButton,
        Cancel = CancelButton,
        NOTOK = CancelButton,
        No = NoButton,
        Yes = YesButton,
        Login = LoginButton,
        OkCancel = OkCancelButton,
        YesNo = YesNoButton,
        YES_NO = YesNoButton,
        YesNoCancel = YesNoCancelButton,
        LoginCancel = LoginCancelButton
    }
}
