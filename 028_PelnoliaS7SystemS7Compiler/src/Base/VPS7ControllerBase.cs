/*
 * Provides the shared behaviour of S7 compile controllers: the explicit IVPCompiler entry points
 * cast their arguments and forward to the abstract Call and CallAsync overloads. Errors go to the
 * owner that the controller container assigns through IVPCompiler.CompilerOwner, or are flushed
 * when no S7 owner exists. Compiler error items are turned into VPS7CompilerException objects
 * whose line and network numbers are kept only for program blocks. Debug detail messages are built
 * only while extended test info is active, and output entries can be cleared from the S7
 * environment output controller. Disposal runs through the virtual OnDispose chain.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Text;
using System.Threading.Tasks;
using Pelnolia.S7System.CompilerManagement.Errors;
using Pelnolia.S7System.Enumeration;
using Pelnolia.S7System.Interfaces;
using Pelnolia.S7System.S7Block;
using Pelnolia.S7System.S7Compiler.Exception;
using Pelnolia.S7System.S7Compiler.Languages;
using Pelnolia.VPSystem.VPException;
using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPManagement.CompilerManagement;
using Pelnolia.VPSystem.VPManagement.OutputManagement;
using Pelnolia.VPSystem.VPObjects;
using Pelnolia.VPSystem.VPTypes.Constants;
using Pelnolia.VPSystem.VPTypes.Enumeration;
using Pelnolia.VPSystem.VPTypes.Interfaces;

#endregion

namespace Pelnolia.S7System.S7Compiler.Base
{
    /// <summary>
    ///     Defines the <see cref="VPS7ControllerBase" /> layout.
    /// </summary>
    public abstract class VPS7ControllerBase : IVPCompiler, IDisposable

    {
        #region Fields

        /// <summary>
        ///     Maximal compile error placeholder
        /// </summary>
        protected const Int32 MaxCountOfCompilerErrors = 10;

        /// <summary>
        /// Cache for the manager resolved by CompilerManager; OnDispose resets it, so the next
        /// access resolves it again.
        /// </summary>
        private IVPCompilerManager _compileOwner;

        #endregion

        #region public abstract function Call ...
        /// <summary>
        ///     Invokes the compile operation.
        /// </summary>
        /// <param name="arg">Compiler function arguments</param>
        /// <returns>
        ///     <c> true </c> on success; <c> false </c>
        /// otherwise
        /// </returns>
        public abstract bool Call(IVPCompilerCallArguments arg);
        /// <summary>
        /// Derived controllers implement both the synchronous and the asynchronous compile path;
        /// the explicit interface members below forward to them.
        /// </summary>
        public abstract Task<bool> CallAsync(IVPCompilerCallArguments arg);

        #endregion

        #region public function InvokeCompilerMessage ...

        /// <summary>
        ///     Creates an notify message and invokes the messaging event.
        /// </summary>
        /// <param name="error">The error.</param>
        public virtual void InvokeCompilerMessage(IVPException error)
        {
            // A null error is ignored, so callers can pass the result of factory methods that
            // return null.
            if (error == null)
                // no error
                return;

            // With an owner the error is handed over and not flushed here; Flush runs only when
            // nobody receives the error.
            if (CompilerOwner != null)
            {
                CompilerOwner.OnNotifyMessage(this, error);
                return;
            }

            // free the error object, if no event handler are attached
            error.Flush();
        }

        #endregion

        #region protected property OutputController ...

        protected IVPOutputController OutputController
        {
            get
            {
                // Returns null when no binding manager exists or no S7 environment controller is
                // registered, which is why the ClearOutput methods call it with a
                // null-conditional.
                if (VPBindingManager.Instance == null) return null;
                var mgr = VPBindingManager.Instance.OutputManager;
                if (!mgr.Controllers.ContainsKey(SVPOutputControllerIds.S7EnvironmentController)) return null;
                return mgr.Controllers[SVPOutputControllerIds.S7EnvironmentController];
            }
        }

        #endregion

        #region Interface IVPCompilerFunction

        /// <value>The owner.</value>
        IVPCompilerOwner IVPCompiler.CompilerOwner { get; set; }

        protected IVPS7CompilerOwner CompilerOwner
        {
            // Null when no owner is set or the owner does not implement IVPS7CompilerOwner.
            get { return ((IVPCompiler) this).CompilerOwner as IVPS7CompilerOwner; }
        }

        /// <summary>
        ///     Gets the compiler manager.
        /// </summary>
        /// <value>The compiler manager.</value>
        public IVPCompilerManager CompilerManager
        {
            // Resolved on first access and then cached in _compileOwner; this needs CompilerOwner
            // to be set.
            get { return _compileOwner ?? (_compileOwner = CompilerOwner.GetManagerByCompileController(this)); }
        }

        public EVPS7CompilerType Type { get; protected set; }

        #endregion


        #region Interface IVPCompiler

        public string TagName { get; set; }


        /// <summary>
        /// The argument must be an IVPCompilerCallArguments; any other type makes the cast throw
        /// InvalidCastException.
        /// </summary>
        bool IVPCompiler.Call(IVPCompilerArgument arg)
        {
            return Call((IVPCompilerCallArguments)arg);
        }

        async Task<bool> IVPCompiler.CallAsync(IVPCompilerArgument arg)
        {
            return await CallAsync((IVPCompilerCallArguments)arg);
        }

        public string GetOutputCaption(IVPItem source)
        {
            // For an S7 block the caption is type name plus number, e.g. a DB header with number
            // 10 gives "DB10"; any other source falls back to TagName.
            var block = source as S7Block.S7Block;
            if (block == null)
                return TagName;

            return $"{block.Header.BlockType}{block.Header.BlockNumber}";
        }
        protected VPSystemException CreateDebugBinaryException(IEnumerable<byte> binaryStream,
            System.Exception innerException = null)
        {
            if (binaryStream == null) return null;

            // Without extended test info active this returns null even for a non-null stream, so
            // no detail message is produced.
            if (VPBindingManager.Instance.IsShowingExtendedTestInfoActive)
            {
                var output = "0000: ";
                var result = new StringBuilder();
                var index = 0;
                var offset = 0;

                foreach (var value in binaryStream)
                {
                    // Writes 16 bytes per line as two-digit hex with a four-digit hex offset
                    // prefix; 20 bytes give "0000: " followed by 16 pairs, then "0010: " followed
                    // by 4 pairs.
                    if (index == 16)
                    {
                        result.AppendLine(output);

                        offset += index;

                        output = $"{offset:X4}: ";

                        index = 0;
                    }
                    output += $"{value:X2}";

                    index++;
                }

                // Emits the last, partially filled line; an empty stream gives no lines but still
                // produces the message.
                if (index > 0)
                    result.AppendLine(output);

                // Text 806 comes from the language manager, with the given default text as
                // fallback.
                var error = new VPSystemException(this, " ", VPS7SystemCompilerLanguageManager.Instance.GetText(806, "@Ergebnis der Bausteingenerierung"), innerException);
                error.MessageDetail = result.ToString();
                error.Type = EVPErrorTypes.Information;
                return error;
            }
            return null;
        }

        protected VPSystemException CreateDebugAsciiStreamException(StringBuilder asciiStream, IVPItem source)
        {
            // Streams that are null or shorter than 50 characters produce no debug message.
            if (asciiStream == null || asciiStream.Length < 50) return null;

            if (VPBindingManager.Instance.IsShowingExtendedTestInfoActive)
            {
                var error = new VPSystemException(this,
                    " ", VPS7SystemCompilerLanguageManager.Instance.GetText(810, "@Generierter Bausteininhalt im ASCII Format"));
                error.MessageDetail = asciiStream.ToString();
                error.ModelSource = source;
                error.Type = EVPErrorTypes.Information;
                return error;
            }
            return null;
        }
        #endregion

        // error handling

        #region protected function ClearOutput ...

        protected void ClearOutput(string identifier)
        {
            OutputController?.ClearOutput(item =>
                item.Identifier != null &&
                Equals(item.Identifier.ToString(), identifier));
        }

        protected void ClearOutput(object identifier)
        {
            OutputController?.ClearOutput(item => Equals(item.Identifier, identifier));
        }

        protected void ClearOutput(string outputSource, object context)
        {
            OutputController?.ClearOutput(item => item.Source.IndexOf(outputSource, StringComparison.Ordinal) >= 0 &&
                                                  Equals(item.MessageObject, context));
        }

        #endregion

        #region protected function Flush ...

        protected void Flush(IVPException error)
        {
            if (error != null)
                error.Flush();
        }

        #endregion

        #region protected function GetCompileErrorArray ...

        protected static VPCompilerErrorInfo[] GetCompileErrorArray(Int32 arrayLen)
        {
            return new VPCompilerErrorInfo[arrayLen];
        }

        protected static VPCompilerErrorInfo[] GetCompileErrorArray()
        {
            return new VPCompilerErrorInfo[MaxCountOfCompilerErrors];
        }
        #endregion

        protected virtual VPSystemException CreateInnerErrorDetail(VPCompilerErrorItem errorItem,
            VPSystemException innerException)
        {
            // Items without a source produce no exception, so callers must handle a null result.
            if (errorItem?.Source == null)
                return null;
            
            var model = errorItem.Source.ToString();
            var message = errorItem.ErrorDescription;
            var errorCode = (EVPS7CompilerExceptionCode)errorItem.ErrorNumber;

            // A non-empty block name replaces the source's string form as the model text.
            if (!string.IsNullOrEmpty(errorItem.Block))
                model = errorItem.Block;

            if (!(errorItem.Source is IVPS7BlockMonitoringOwner))
            {
                // For this code on a code unit DI source, the item's ErrorNumber becomes 1028 when
                // InstanceReference is null and 1027 otherwise; errorCode was read before, so the
                // exception below keeps the original code.
                if (errorCode == EVPS7CompilerExceptionCode.S7C_ERROR_CALL_DI_EMPTY)
                {
                    if (errorItem.Source is IVPCodeUnitDI)
                        errorItem.ErrorNumber =
                            ((IVPCodeUnitDI) errorItem.Source).InstanceReference == null
                                ? 1028
                                : 1027;
                }
                // Line and network are set to 0 unless the source is a program block; the column
                // is not set in this branch.
                var error = new VPS7CompilerException(this, model, errorCode, innerException)
                    {
                        Line = (UInt32) (IsProgramBlock(errorItem.Source) ? errorItem.Line : 0),
                        Network = (UInt32) (IsProgramBlock(errorItem.Source) ? errorItem.Network : 0),
                        ModelSource = errorItem.Source
                    };
                error.MessageDetail = message;
                error.OutputSourceCaption = GetOutputCaption(errorItem.Source);
                return error;
            }
            
            // Sources that are IVPS7BlockMonitoringOwner keep column and network as given; the
            // line is zeroed for non-program blocks or when the error code is the one listed in
            // ShouldIgnoreLineNumber.
            var ignoreLineNumber = this.ShouldIgnoreLineNumber(errorCode);
            var errorDetail = new VPS7CompilerException(this, model, errorCode, innerException)
            {
                Column = (UInt32) errorItem.Column,
                Line = (UInt32) ((IsProgramBlock(errorItem.Source) && !ignoreLineNumber) ? errorItem.Line : 0),
                Network = (UInt32) errorItem.Network,
                ModelSource = errorItem.Source
            };
            errorDetail.OutputSourceCaption = GetOutputCaption(errorItem.Source);
            errorDetail.MessageDetail = message;
            return errorDetail;
        }

        protected bool ShouldIgnoreLineNumber(EVPS7CompilerExceptionCode s7CompilerExceptionCode)
        {
            // Only this single error code suppresses the line number.
            return EVPS7CompilerExceptionCode.S7C_ERROR_ANZ_KL_AUF_ZU_FEHLER == s7CompilerExceptionCode;
        }

        protected bool IsProgramBlock(IVPItem source)
        {
            var sourceBlock = source as S7Block.S7Block;
            // A program block is an S7Block whose type is neither DB, UDT nor the value 170; every
            // other source, including null, is not one.
            return sourceBlock != null &&
                   sourceBlock.Header.BlockType != EVPBlockTypes.DB &&
                   (sourceBlock.Header.BlockType != EVPBlockTypes.UDT) &&
                   (sourceBlock.Header.BlockType != (EVPBlockTypes)(170));
        }
        #region Interface IDisposable

        /// <summary>
        /// Delegates to the virtual OnDispose so that derived controllers, such as the generic base
        /// that disconnects and drops its wrapper, can extend cleanup.
        /// </summary>
        public void Dispose()
        {
            OnDispose();
        }

        #endregion

        protected virtual void OnDispose()
        {
            // Clears only the cached manager; derived overrides call this base method after their
            // own cleanup.
            _compileOwner = null;
        }
    }
}
