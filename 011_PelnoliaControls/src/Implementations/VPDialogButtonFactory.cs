/*
 * Builds dialog buttons of type CVPDialogButton, each set up with a localized label, an icon path,
 * a fixed margin and width, and a command bound to caller callbacks. Every command calls the bool
 * callback commandExecuting and the action commandExecuted with that button's EVPDialogButtonTypes
 * value, so one pair of handlers can serve a whole button row and tell the buttons apart by type.
 * Fixed rows exist for OK/Cancel, Yes/No/Cancel and Login/Cancel, plus a four-button wizard row
 * with a synchronous and an asynchronous variant. The overload taking EVPMessageButtons picks one
 * of those rows, then uses RemoveButton to strip buttons whose flag is missing from the value.
 * Each call returns newly built buttons.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Pelnolia.Controls.Language;
using Pelnolia.VPSystem.VPManagement.DialogFactory;
using Pelnolia.VPSystem.VPTypes.BaseTypes;
using Pelnolia.VPSystem.VPTypes.Enumeration;

namespace Pelnolia.Controls.Implementations
{
    /// <summary>
    /// Only the static Instance is ever created, since the constructor is private. The class keeps
    /// no other fields, so repeated calls do not influence each other.
    /// </summary>
    public sealed class VPDialogButtonFactory
    {
        //*****************************************************************************
        #region Members
        // Singleton.
        public static VPDialogButtonFactory Instance = new VPDialogButtonFactory();
        #endregion Members

        //*****************************************************************************
        #region Construktor
        /// <remarks>
        /// private since singleton;
        /// </remarks>
        private VPDialogButtonFactory()
        {
        }
        #endregion Constructor

        //*****************************************************************************
        #region Functions
        /// <summary>
        /// Entfernt einen Button anhand seines ButtonTypes.
        /// </summary>
        /// <param name="dialogButtons"></param>
        /// <param name="buttonType"></param>
        private static void RemoveButton(List<IVPDialogButton> dialogButtons, EVPDialogButtonTypes buttonType)
        {
            // List.Find returns the first button of the given type, or null when none matches, for
            // example in an empty list.
            IVPDialogButton actionResult = dialogButtons.Find(button => button.DialogButtonType == buttonType);

            // Null here means the type is absent, so nothing is removed. This happens for the OK
            // type in the Yes/No/Cancel row, or for every type in an empty list.
            if (actionResult != null)
            {
                // Only that first match is removed, so a second button of the same type would
                // survive. Each row built in this class holds a given type at most once.
                dialogButtons.Remove(actionResult);
            }
        }

        /// <summary>
        /// Erstellt einen Dialogbutton mit den angegebenen Daten.
        /// </summary>
        /// <returns></returns>
        public IVPDialogButton CreateButton(EVPDialogButtonTypes buttonType, Func<EVPDialogButtonTypes, bool> commandExecuting, Action<EVPDialogButtonTypes> commandExecuted)
        {
            // The label text id and icon are those of the same type in the sets below; a type
            // without its own text (id 0) shows "@" plus the enum name with the OK icon. IsDefault
            // and TabIndex 1 are used whatever the button type is.
            var (textId, icon) = buttonType switch
            {
                EVPDialogButtonTypes.OkButton => (100000100, "OK_16"),
                EVPDialogButtonTypes.CancelButton => (100000101, "Cancel_16"),
                EVPDialogButtonTypes.YesButton => (100000109, "OK_16"),
                EVPDialogButtonTypes.NoButton => (100000110, "Abort_16"),
                EVPDialogButtonTypes.PreviousButton => (80000007, "LEFT_16"),
                EVPDialogButtonTypes.NextButton => (80000008, "RIGHT_16"),
                EVPDialogButtonTypes.DoneButton => (80000009, "OK_16"),
                _ => (0, "OK_16")
            };
            // For example, NextButton yields text id 80000008, the fallback "@NextButton", the
            // image path "/Pelnolia.Icons;component/Basic/RIGHT_16.png" and the name
            // "_NextButton". These names differ from the "_btn..." names used by the fixed rows
            // below, and unlike those rows, no button made here gets IsCancel.
            return new CVPDialogButton
            {
                Margin = new System.Windows.Thickness(10, 5, 10, 5),
                Name = String.Format("_{0}", buttonType),
                Label = VPControlsLanguageManager.Instance.GetText(textId, String.Format("@{0}", buttonType)),
                ImageSource = String.Format("/Pelnolia.Icons;component/Basic/{0}.png", icon),
                MinWidth = 100,
                HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center,
                IsDefault = true,
                TabIndex = 1,
                Command = new VPDelegateCommand((o) => commandExecuting(buttonType), (o) => { commandExecuted(buttonType); }),
                DialogButtonType = buttonType
            };
        }

        /// <summary>
        /// Erstellt die Standardbuttons
        /// </summary>
        /// <returns></returns>
        public List<IVPDialogButton> CreateDefaultButtons(Func<EVPDialogButtonTypes, bool> commandExecuting, Action<EVPDialogButtonTypes> commandExecuted)
        {
            // The OK button comes first with TabIndex 1 and IsDefault, and Cancel comes second
            // with TabIndex 2 and IsCancel. The EVPMessageButtons overload starts from this pair
            // and may remove either button afterwards.
            return new List<IVPDialogButton>
            {
                new CVPDialogButton
                {
                    // Thickness takes left, top, right and bottom, so each button gets 10 units on
                    // the sides and 5 above and below. Every button in this class uses the same
                    // margin, MinWidth 100 and centered content.
                    Margin = new System.Windows.Thickness(10, 5, 10, 5),
                    Name = "_btnOK",
                    Label = VPControlsLanguageManager.Instance.GetText(100000100, "@OK"),
                    ImageSource = "/Pelnolia.Icons;component/Basic/OK_16.png",
                    MinWidth = 100,
                    HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center,
                    IsDefault = true,
                    TabIndex = 1,
                    Command = new VPDelegateCommand((o) => commandExecuting(EVPDialogButtonTypes.OkButton), (o) => { commandExecuted(EVPDialogButtonTypes.OkButton); }),
                    DialogButtonType = EVPDialogButtonTypes.OkButton
                },
                new CVPDialogButton
                {
                    Margin = new System.Windows.Thickness(10, 5, 10, 5),
                    Name = "_btnCancel",
                    Label = VPControlsLanguageManager.Instance.GetText(100000101, "@Abbrechen"),
                    ImageSource = "/Pelnolia.Icons;component/Basic/Cancel_16.png",
                    MinWidth = 100,
                    HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center,
                    IsCancel = true,
                    TabIndex = 2,
                    Command = new VPDelegateCommand((o) => commandExecuting(EVPDialogButtonTypes.CancelButton), (o) => { commandExecuted(EVPDialogButtonTypes.CancelButton); }),
                    DialogButtonType = EVPDialogButtonTypes.CancelButton
                }
            };
        }

        /// <summary>
        /// Erstellt die Standardbuttons für einen JaNein Request
        /// </summary>
        /// <returns></returns>
        public List<IVPDialogButton> CreateDefaultRequestButtons(Func<EVPDialogButtonTypes, bool> commandExecuting, Action<EVPDialogButtonTypes> commandExecuted)
        {
            // Yes is the default button with TabIndex 1, while No and Cancel are both flagged
            // IsCancel, with TabIndex 2 and 3. The flags of the message value later decide which
            // of the three remain.
            return new List<IVPDialogButton>
            {
                new CVPDialogButton
                {
                    // Yes uses the "OK_16" icon and No uses "Abort_16", the same pairs that
                    // CreateButton chooses for these types.
                    Margin = new System.Windows.Thickness(10, 5, 10, 5),
                    Name = "_btnYes",
                    Label = VPControlsLanguageManager.Instance.GetText(100000109, "@Ja"),
                    ImageSource = "/Pelnolia.Icons;component/Basic/OK_16.png",
                    MinWidth = 100,
                    HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center,
                    IsDefault = true,
                    TabIndex = 1,
                    Command = new VPDelegateCommand((o) => commandExecuting(EVPDialogButtonTypes.YesButton), (o) => { commandExecuted(EVPDialogButtonTypes.YesButton); }),
                    DialogButtonType = EVPDialogButtonTypes.YesButton
                },
                new CVPDialogButton
                {
                    Margin = new System.Windows.Thickness(10, 5, 10, 5),
                    Name = "_btnNo",
                    Label = VPControlsLanguageManager.Instance.GetText(100000110, "@Nein"),
                    ImageSource = "/Pelnolia.Icons;component/Basic/Abort_16.png",
                    MinWidth = 100,
                    HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center,
                    IsCancel = true,
                    TabIndex = 2,
                    Command = new VPDelegateCommand((o) => commandExecuting(EVPDialogButtonTypes.NoButton), (o) => { commandExecuted(EVPDialogButtonTypes.NoButton); }),
                    DialogButtonType = EVPDialogButtonTypes.NoButton
                },
                new CVPDialogButton
                {
                    Margin = new System.Windows.Thickness(10, 5, 10, 5),
                    Name = "_btnCancel",
                    Label = VPControlsLanguageManager.Instance.GetText(100000101, "@Abbrechen"),
                    ImageSource = "/Pelnolia.Icons;component/Basic/Cancel_16.png",
                    MinWidth = 100,
                    HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center,
                    IsCancel = true,
                    TabIndex = 3,
                    Command = new VPDelegateCommand((o) => commandExecuting(EVPDialogButtonTypes.CancelButton), (o) => { commandExecuted(EVPDialogButtonTypes.CancelButton); }),
                    DialogButtonType = EVPDialogButtonTypes.CancelButton
                }
            };
        }

        /// <summary>
        /// Erstellt die Standardbuttons
        /// </summary>
        /// <returns></returns>
        public List<IVPDialogButton> CreateDefaultLoginButtons(Func<EVPDialogButtonTypes, bool> commandExecuting, Action<EVPDialogButtonTypes> commandExecuted)
        {
            // The login button reports EVPDialogButtonTypes.OkButton and not a login type, so handlers
            // written for OK also handle login, and removing OK by type also removes it.
            return new List<IVPDialogButton>
            {
                new CVPDialogButton
                {
                    // The label uses text id 80000006 and the Login_16 icon. CreateButton cannot
                    // produce either one, since its switch has no login case.
                    Margin = new System.Windows.Thickness(10, 5, 10, 5),
                    Name = "_btnLogin",
                    Label = VPControlsLanguageManager.Instance.GetText(80000006, "@Login"),
                    ImageSource = "/Pelnolia.Icons;component/Basic/Login_16.png",
                    MinWidth = 100,
                    HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center,
                    IsDefault = true,
                    TabIndex = 1,
                    Command = new VPDelegateCommand((o) => commandExecuting(EVPDialogButtonTypes.OkButton), (o) => { commandExecuted(EVPDialogButtonTypes.OkButton); }),
                    DialogButtonType = EVPDialogButtonTypes.OkButton
                },
                new CVPDialogButton
                {
                    Margin = new System.Windows.Thickness(10, 5, 10, 5),
                    Name = "_btnCancel",
                    Label = VPControlsLanguageManager.Instance.GetText(100000101, "@Abbrechen"),
                    ImageSource = "/Pelnolia.Icons;component/Basic/Cancel_16.png",
                    MinWidth = 100,
                    HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center,
                    IsCancel = true,
                    TabIndex = 2,
                    Command = new VPDelegateCommand((o) => commandExecuting(EVPDialogButtonTypes.CancelButton), (o) => { commandExecuted(EVPDialogButtonTypes.CancelButton); }),
                    DialogButtonType = EVPDialogButtonTypes.CancelButton
                }
            };
        }

        /// <summary>
        /// Erstellt die Switch Buttons
        /// </summary>
        public List<IVPDialogButton> CreateDefaultWizzardButtons(Func<EVPDialogButtonTypes, bool> commandExecuting, Action<EVPDialogButtonTypes> commandExecuted)
        {
            // Passing null for the async callback makes the shared builder create plain
            // VPDelegateCommand commands that call commandExecuted.
            return CreateDefaultWizzardButtons(commandExecuting, commandExecuted, null);
        }

        /// <summary>
        /// Erstellt die Switch Buttons
        /// </summary>
        public List<IVPDialogButton> CreateDefaultWizzardButtonsAsync(Func<EVPDialogButtonTypes, bool> commandExecuting, Func<EVPDialogButtonTypes, Task> commandExecutedAsync)
        {
            // Passing null for the action and a task-returning callback makes every button get a
            // VPAsyncDelegateCommand that awaits commandExecutedAsync with the button's type.
            return CreateDefaultWizzardButtons(commandExecuting, null, commandExecutedAsync);
        }

        /// <summary>
        /// Erstellt die Switch Buttons
        /// </summary>
        private List<IVPDialogButton> CreateDefaultWizzardButtons(Func<EVPDialogButtonTypes, bool> commandExecuting, Action<EVPDialogButtonTypes> commandExecuted, Func<EVPDialogButtonTypes, Task> commandExecutedAsync)
        {
            // The row is Previous, Next, Done and Cancel, with TabIndex 1 to 4. Each button's
            // command depends on whether commandExecutedAsync is null, so all four buttons get the
            // same kind of command, and both kinds pass commandExecuting through unchanged. The
            // ICommand cast on the async branch gives the conditional operator one common type for
            // its two branches.
            return new List<IVPDialogButton>
            {
                new CVPDialogButton
                {
                    // Previous carries IsDefault, while Next, Done and Cancel each carry IsCancel.
                    Margin = new System.Windows.Thickness(10, 5, 10, 5),
                    Name = "_btnPrev",
                    Label = VPControlsLanguageManager.Instance.GetText(80000007, "@Zurück"),
                    ImageSource = "/Pelnolia.Icons;component/Basic/LEFT_16.png",
                    MinWidth = 100,
                    HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center,
                    IsDefault = true,
                    TabIndex = 1,
                    Command = commandExecutedAsync == null ? 
                        new VPDelegateCommand((o) => commandExecuting(EVPDialogButtonTypes.PreviousButton), (o) => { commandExecuted(EVPDialogButtonTypes.PreviousButton); }) : 
                        (ICommand)new VPAsyncDelegateCommand((o) => commandExecuting(EVPDialogButtonTypes.PreviousButton), async (o) => { await commandExecutedAsync(EVPDialogButtonTypes.PreviousButton); }),
                    DialogButtonType = EVPDialogButtonTypes.PreviousButton
                },
                new CVPDialogButton
                {
                    Margin = new System.Windows.Thickness(10, 5, 10, 5),
                    Name = "_btnNext",
                    Label = VPControlsLanguageManager.Instance.GetText(80000008, "@Weiter"),
                    ImageSource = "/Pelnolia.Icons;component/Basic/RIGHT_16.png",
                    MinWidth = 100,
                    HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center,
                    IsCancel = true,
                    TabIndex = 2,
                    Command = commandExecutedAsync == null ?
                        new VPDelegateCommand((o) => commandExecuting(EVPDialogButtonTypes.NextButton), (o) => { commandExecuted(EVPDialogButtonTypes.NextButton); }) :
                        (ICommand)new VPAsyncDelegateCommand((o) => commandExecuting(EVPDialogButtonTypes.NextButton), async (o) => { await commandExecutedAsync(EVPDialogButtonTypes.NextButton); }),
                    DialogButtonType = EVPDialogButtonTypes.NextButton
                },
                new CVPDialogButton
                {
                    Margin = new System.Windows.Thickness(10, 5, 10, 5),
                    Name = "_btnDone",
                    Label = VPControlsLanguageManager.Instance.GetText(80000009, "@Fertig"),
                    ImageSource = "/Pelnolia.Icons;component/Basic/OK_16.png",
                    MinWidth = 100,
                    HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center,
                    IsCancel = true,
                    TabIndex = 3,
                    Command = commandExecutedAsync == null ?
                        new VPDelegateCommand((o) => commandExecuting(EVPDialogButtonTypes.DoneButton), (o) => { commandExecuted(EVPDialogButtonTypes.DoneButton); }) :
                        (ICommand)new VPAsyncDelegateCommand((o) => commandExecuting(EVPDialogButtonTypes.DoneButton), async (o) => { await commandExecutedAsync(EVPDialogButtonTypes.DoneButton); }),
                    DialogButtonType = EVPDialogButtonTypes.DoneButton
                },
                new CVPDialogButton
                {
                    Margin = new System.Windows.Thickness(10, 5, 10, 5),
                    Name = "_btnCancel",
                    Label = VPControlsLanguageManager.Instance.GetText(100000101, "@Abbrechen"),
                    ImageSource = "/Pelnolia.Icons;component/Basic/Cancel_16.png",
                    MinWidth = 100,
                    HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center,
                    IsCancel = true,
                    TabIndex = 4,
                    Command = commandExecutedAsync == null ?
                        new VPDelegateCommand((o) => commandExecuting(EVPDialogButtonTypes.CancelButton), (o) => { commandExecuted(EVPDialogButtonTypes.CancelButton); }) :
                        (ICommand)new VPAsyncDelegateCommand((o) => commandExecuting(EVPDialogButtonTypes.CancelButton), async (o) => { await commandExecutedAsync(EVPDialogButtonTypes.CancelButton); }),
                    DialogButtonType = EVPDialogButtonTypes.CancelButton
                }
            };
        }

        /// <summary>
        /// Erstellt die Buttons anhand VPMessageButtons
        /// </summary>
        /// <param name="buttons"></param>
        /// <returns></returns>
        public List<IVPDialogButton> CreateDefaultButtons(EVPMessageButtons buttons, Func<EVPDialogButtonTypes, bool> commandExecuting, Action<EVPDialogButtonTypes> commandExecuted)
        {
            // The list starts empty, so an unmatched value returns an empty list instead of null.
            List<IVPDialogButton> result = new List<IVPDialogButton>();

            // The switch only picks a row; every flag check that trims it comes after the switch.
            switch (buttons)
            {
                // Ok, Cancel and OkCancel all start from the OK/Cancel pair. For Ok alone, for
                // example, the Cancel button is then removed unless the Ok value also shares a bit
                // with Cancel.
                case EVPMessageButtons.Ok:
                case EVPMessageButtons.Cancel:
                case EVPMessageButtons.OkCancel:
                    {
                        // Calls go through the static Instance, which is the same object as this
                        // one, since no other instance can exist.
                        result.AddRange(Instance.CreateDefaultButtons(commandExecuting, commandExecuted));
                        break;
                    }

                // Both login values start from the Login/Cancel row. Because the login button is
                // typed OkButton, it stays only when the value shares a bit with
                // EVPMessageButtons.Ok.
                case EVPMessageButtons.Login:
                case EVPMessageButtons.LoginCancel:
                    {
                        result.AddRange(Instance.CreateDefaultLoginButtons(commandExecuting, commandExecuted));
                        break;
                    }
                // Yes, No, YesNo and YesNoCancel all start from the Yes/No/Cancel row. For YesNo,
                // the Cancel button survives only if that value shares a bit with Cancel.
                case EVPMessageButtons.No:
                case EVPMessageButtons.Yes:
                case EVPMessageButtons.YesNo:
                case EVPMessageButtons.YesNoCancel:
                    {
                        result.AddRange(Instance.CreateDefaultRequestButtons(commandExecuting, commandExecuted));
                        break;
                    }
                // Any other value leaves the list empty, so the removals below find nothing and an
                // empty list is returned.
                default: break;
            }

            // The value is treated as bit flags: a button type is dropped when the value has no
            // bit in common with its flag, whichever row was built. This OK check removes nothing
            // from the Yes/No/Cancel row, since that row has no OK type.
            if ((buttons & EVPMessageButtons.Ok) == 0)
            {
                RemoveButton(result, EVPDialogButtonTypes.OkButton);
            }
            // Cancel exists in all three rows the switch can build, so this check can trim any of
            // them.
            if ((buttons & EVPMessageButtons.Cancel) == 0)
            {
                RemoveButton(result, EVPDialogButtonTypes.CancelButton);
            }
            // No and Yes exist only in the Yes/No/Cancel row, so for the other rows this check and
            // the Yes check find nothing.
            if ((buttons & EVPMessageButtons.No) == 0)
            {
                RemoveButton(result, EVPDialogButtonTypes.NoButton);
            }
            if ((buttons & EVPMessageButtons.Yes) == 0)
            {
                RemoveButton(result, EVPDialogButtonTypes.YesButton);
            }
            // Removal keeps the remaining buttons in the order they were built, which also matches
            // their TabIndex order.
            return result;
        }
        #endregion Functions
    }
}
