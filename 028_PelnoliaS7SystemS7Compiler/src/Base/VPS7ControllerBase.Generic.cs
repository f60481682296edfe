#region Using Directives

using System;
using Pelnolia.S7System.CompilerManagement.Errors;
using Pelnolia.S7System.CompilerManagement.Interface;
using Pelnolia.S7System.Interfaces;
using Pelnolia.S7System.S7Compiler.Exception;
using Pelnolia.S7System.Types;
using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPManagement.CompilerManagement;

#endregion

namespace Pelnolia.S7System.S7Compiler.Base
{
    /// <summary>
    ///     Defines the <see cref="VPS7ControllerBase{TWrapper}" /> layout.
    /// </summary>
    public abstract class VPS7ControllerBase<TWrapper> : VPS7ControllerBase
        where TWrapper : IVPCompilerWrapper
    {
        #region Fields

        /// <summary>
        ///     Defines a invalid compile handle.
        /// </summary>
        protected const Int32 InvalidHandle = -1;
        /// <summary>
        /// Caches the last mnemonic successfully applied, so that AdjustLanguage skips repeated
        /// background calls.
        /// </summary>
        private EVPMnemonicId _lastSetCompilerLanguage;

        #endregion

        #region Properties

        /// <summary>
        /// The native handle; -1 means not connected.
        /// </summary>
        public Int32 Handle { get; protected set; }

        /// <summary>
        ///     Returns the connection state to the manager
        /// </summary>
        public virtual Boolean IsConnected { get { return Handle != InvalidHandle; } }

        /// <summary>
        ///     Gets or sets the wrapper.
        /// </summary>
        /// <value>The wrapper.</value>
        protected internal TWrapper Wrapper { get; set; }

        public EVPMnemonicId Language
        {
            // When not connected this returns None, and a set is silently ignored.
            get
            {
                // return a invalid id, if the compile controller not connected
                if (!IsConnected) return EVPMnemonicId.None;
                // get the current compile language
                return Wrapper.GetLanguage(Handle);
            }
            set
            {
                // set the compile language, if the compile controller connected
                if (IsConnected)
                    Wrapper.SetLanguage(Handle, value);
            }
        }

        #endregion

        #region public function Connect ...

        /// <summary>
        ///     Establish the compile manager connection by delegating the necessary information
        /// </summary>
        /// <param name="arg">Compile connection arguments</param>
        /// <returns><c>true</c> if the connection to the compile manager is established</returns>
        public virtual bool Connect(IVPCompilerArgument arg)
        {
            try
            {
                // A connected controller returns true without touching arg, so ContextHandle is
                // set only when a new connection is made.
                if (!IsConnected)
                {
                    Int32 handle;
                    if (!Wrapper.Connect(out handle))
                    {
                        // return error, if compile manager was not created
                        arg.Error = new VPS7CompilerException(this, "::Connect",
                            EVPS7CompilerExceptionCode._StartIndex)
                        {
                            OutputSourceCaption = GetOutputCaption(arg.ErrorSource)
                        };

                        InvokeCompilerMessage(arg.Error);

                        return false;
                    }
                    // Handle is assigned only after a successful wrapper connect, so a failure
                    // leaves IsConnected false.
                    Handle = handle;
                    arg.ContextHandle = Handle;
                }
            }
            catch (System.Exception ex)
            {
                // Exceptions are reported, not rethrown; the return value reflects whatever Handle
                // was at the time.
                arg.Error = new VPS7CompilerException(this, "::Connect", ex.Message, ex);
                InvokeCompilerMessage(arg.Error);
            }
            return IsConnected;
        }
        #endregion
        #region public function DisConnect ...
        /// <summary>
        ///     Disconnects from the current compile manager
        /// </summary>
        public virtual void Disconnect()
        {
            if (!IsConnected)
                return;
            try
            {
                Wrapper.Exit(Handle);
                // If Exit throws, Handle stays set and the controller still counts as connected.
                Handle = InvalidHandle;
            }
            catch (System.Exception ex)
            {
                InvokeCompilerMessage(new VPS7CompilerException(this, "::Disconnect", ex.Message, ex)
                {
                    OutputSourceCaption = TagName
                });
            }
        }
        #endregion
        #region Interface IDisposable ...
        protected override void OnDispose()
        {
            // Disconnect must run before the wrapper is cleared, because it calls Exit through the
            // wrapper.
            Disconnect();
            Wrapper = default(TWrapper);
            base.OnDispose();
        }
        #endregion

        #region protected function AdjustLanguage ...
        protected void AdjustLanguage()
        {
            // The early check uses the cache and avoids a background call when the language is
            // unchanged.
            if (!IsConnected || Equals(Wrapper, null) || _lastSetCompilerLanguage == VPS7TokenProvider.SelectedMnemonic)
            {
                return;
            }

            // Runs in the background; the wrapper, handle and selected mnemonic are read again
            // when it executes and may differ from the checks above.
            VPApplicationDispatcherContainer.BackgroundAction(() =>
            {
                var selectedMnemonicId = VPS7TokenProvider.SelectedMnemonic;

                if (Wrapper.GetLanguage(Handle) != selectedMnemonicId)
                {
                    // On failure the cache is left unchanged, so the next call retries.
                    if (!Wrapper.SetLanguage(Handle, selectedMnemonicId)) return;
                }
                this._lastSetCompilerLanguage = selectedMnemonicId;
            }
            );
        }
        #endregion
    }
}
