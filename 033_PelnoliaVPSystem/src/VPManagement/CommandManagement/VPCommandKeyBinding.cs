/*
 * Ties a key gesture to its command and builds the WPF KeyBinding from them.
 */
namespace Pelnolia.VPSystem.VPManagement.CommandManagement
{
    using System;
    using System.Windows.Input;

    public sealed class VPCommandKeyBinding : IVPCommandKeyBinding
    {
        private KeyBinding _keybinding;
        private readonly IVPCommand _command;
        /// <summary>
        /// Created on the first read once InputGesture is set and then cached, so a later gesture
        /// change leaves the existing binding as it was; null while no gesture is set.
        /// </summary>
        public KeyBinding KeyBinding => this._keybinding == null && this.InputGesture != null ? (this._keybinding = new KeyBinding(this._command, this.InputGesture)) : this._keybinding;
        InputBinding IVPCommandKeyBinding.KeyBinding => this.KeyBinding;

        public KeyGesture InputGesture { get; set; }
        public int InputGestureTextId { get; set; }
        public bool IsGlobalKeyBinding { get; set; }
        [Obsolete("use the member InputGestureTextId")]
        public string InputGestureText => this.InputGesture != null ? this.InputGesture.DisplayString : string.Empty;

        public VPCommandKeyBinding(IVPCommand command)
        {
            _command = command;
        }
    }
}
