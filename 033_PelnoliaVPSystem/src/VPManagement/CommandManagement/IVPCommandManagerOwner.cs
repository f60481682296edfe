namespace Pelnolia.VPSystem.VPManagement.CommandManagement
{
    using System;
    using System.Windows;
    using System.Windows.Input;

    /// <summary>
    /// The main UI class that holds the WPF command bindings; ownerWindowContext null means the
    /// main window.
    /// </summary>
    public interface IVPCommandManagerOwner
    {
        /// <summary>
        /// Appends the command binding. This method must only implemented in main UI class.
        /// </summary>
        /// <param name="commandBinding">The command binding.</param>
        /// <param name="ownerWindowContext">The associate window context <see cref="Window"/></param>
        [Obsolete("use the method with IVPCommand parameter")]
        void AppendCommandBinding(CommandBinding commandBinding, UIElement ownerWindowContext = null);
        /// <summary>
        /// Appends the command binding. This method must only implemented in main UI class.
        /// </summary>
        /// <param name="commandBindings">The command bindings.</param>
        /// <param name="ownerWindowContext">The associate window context <see cref="Window"/></param>
        [Obsolete("use the method with IVPCommandw parameter")]
        void AppendCommandBinding(CommandBinding[] commandBindings, UIElement ownerWindowContext = null);

        /// <summary>
        /// Appends the command binding. This method must oinly implemented in main UI class.
        /// </summary>
        /// <param name="command">The command.</param>
        /// <param name="ownerWindowContext">The associate window context <see cref="Window"/></param>
        void AppendCommandBinding(IVPCommand command, UIElement ownerWindowContext = null);
        /// <summary>
        /// Appends the command binding. This method must oinly implemented in main UI class.
        /// </summary>
        /// <param name="commands">The commands.</param>
        /// <param name="ownerWindowContext">The associate window context <see cref="Window"/></param>
        void AppendCommandBinding(IVPCommands commands, UIElement ownerWindowContext = null);


        /// <summary>
        /// Clears the command bindings. This method must only implemented in main UI class.
        /// </summary>
        /// <param name="ownerWindowContext">The associate window context <see cref="Window"/></param>
        void ClearCommandBindings(UIElement ownerWindowContext = null);

    }
}
