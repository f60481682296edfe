using System;
using System.Windows.Input;

namespace Pelnolia.VPSystem.VPFunctions
{
    /// <summary>
    /// Provides keyboard shortcut keys and utility methods.
    /// </summary>
    public static class VPKeyboardShortCutKey
    {
        /// <summary>
        /// Delegate type for comparing <see cref="KeyEventArgs"/>.
        /// </summary>
        /// <param name="keyEventArgs"></param>
        /// <returns></returns>
        public delegate bool VPKeyEventArgsMatchDelegate(KeyEventArgs keyEventArgs);

        /// <summary>
        /// Allows comparison if <see cref="KeyEventArgs"/> is a key combination that is equal to 'Find' (Strg + F).
        /// </summary>
        public static VPKeyEventArgsMatchDelegate IsFind { get { return (KeyEventArgs arg) => Key.F == arg.Key && ModifierKeys.Control == arg.KeyboardDevice.Modifiers; } }

        /// <summary>
        /// Allows comparison if <see cref="KeyEventArgs"/> is a key combination that is equal to 'Find Next' (pressing F3).
        /// </summary>
        public static VPKeyEventArgsMatchDelegate IsFindNext { get { return (KeyEventArgs arg) => Key.F3 == arg.Key; } }

        /// <summary>
        /// Allows comparison if <see cref="KeyEventArgs"/> is a key combination that is equal to 'Add Network' (Strg + R).
        /// </summary>
        public static VPKeyEventArgsMatchDelegate IsAddNetwork { get { return (KeyEventArgs arg) => Key.R == arg.Key && ModifierKeys.Control == arg.KeyboardDevice.Modifiers; } }

        /// <summary>
        /// Allows comparison if <see cref="KeyEventArgs"/> is a key combination that is equal to 'Replace' (Strg + H).
        /// </summary>
        public static VPKeyEventArgsMatchDelegate IsReplace { get { return (KeyEventArgs arg) => Key.H == arg.Key && ModifierKeys.Control == arg.KeyboardDevice.Modifiers; } }

        /// <summary>
        /// Sets the <see cref="KeyEventArgs.Handled"/> property to 'true' if the passed <see cref="VPKeyEventArgsMatchDelegate"/> check 
        /// is successful and executes the command with the passed command parameter.
        /// </summary>
        /// <param name="args">Instance of <see cref="KeyEventArgs"/> which is to be compared with the passed key event args instance.</param>
        /// <param name="keyEventArgsCheck">An instance of <see cref="VPKeyEventArgsMatchDelegate"/> which holds the conditions for the keyboard 
        /// shortcut key to execute the passed command.</param>
        /// <param name="command">An instance of <see cref="ICommand"/> which is to be executed if the passed keyboard shortcut key is pressed.</param>
        /// <returns><para>'true' if the passed <see cref="KeyEventArgs"/> instance is not null and the passed <see cref="VPKeyEventArgsMatchDelegate"/> 
        /// delegate returns 'true', otherwise 'false'.</para>
        /// <para><see cref="KeyEventArgs.Handled"/> gets set to 'true' if the passed check was successful.</para></returns>
        /// <exception cref="ArgumentNullException">Thrown if the passed parameters <paramref name="keyEventArgsCheck"/> or 
        /// <paramref name="command"/> are null references.</exception>
        public static bool SetHandledAndExecuteCommandIf(this KeyEventArgs args, VPKeyEventArgsMatchDelegate keyEventArgsCheck, ICommand command)
        {
            // Passes a null command parameter to CanExecute and Execute.
            return SetHandledAndExecuteCommandIf<object>(args, keyEventArgsCheck, command, null);
        }

        /// <summary>
        /// Sets the <see cref="KeyEventArgs.Handled"/> property to 'true' if the passed <see cref="VPKeyEventArgsMatchDelegate"/> check 
        /// is successful and executes the command with the passed command parameter.
        /// </summary>
        /// <typeparam name="T">The type of the command parameter which is then passed to the command.</typeparam>
        /// <param name="args">An instance of <see cref="KeyEventArgs"/> which is to be compared with the passed key event args instance.</param>
        /// <param name="keyEventArgsCheck">An instance of <see cref="VPKeyEventArgsMatchDelegate"/> which holds the conditions for the keyboard 
        /// shortcut key to execute the passed command.</param>
        /// <param name="command">An instance of <see cref="ICommand"/> which is to be executed if the passed keyboard shortcut key is pressed.</param>
        /// <param name="commandParameter">An instance of <typeparamref name="T"/> which is the command parameter of the passed command.</param>
        /// <returns><para>'true' if the passed <see cref="KeyEventArgs"/> instance is not null and the passed <see cref="VPKeyEventArgsMatchDelegate"/> 
        /// delegate returns 'true', otherwise 'false'.</para>
        /// <para><see cref="KeyEventArgs.Handled"/> gets set to 'true' if the passed check was successful.</para></returns>
        /// <exception cref="ArgumentNullException">Thrown if the passed parameters <paramref name="keyEventArgsCheck"/> or 
        /// <paramref name="command"/> are null references.</exception>
        public static bool SetHandledAndExecuteCommandIf<T>(this KeyEventArgs args, VPKeyEventArgsMatchDelegate keyEventArgsCheck, ICommand command, T commandParameter)
        {
            if (keyEventArgsCheck == null)
                throw new ArgumentNullException("keyEventArgsCheck");
            if (command == null)
                throw new ArgumentNullException("command");

            // A null args is no match and returns false instead of throwing.
            if (!(args != null && keyEventArgsCheck(args)))
                return false;

            // Handled is set before the CanExecute check, so the key is consumed even when the
            // command cannot run, and true is still returned.
            args.Handled = true;
            if (command.CanExecute(commandParameter))
                command.Execute(commandParameter);
            return true;
        }
    }
}
