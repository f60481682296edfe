/*
 * Holds what one compiler call needs for an S7 block: the block, the requested action, a collected
 * error list and a raw error-message string. Compiler error records passed to
 * ExchangeCompilerErrors become error items with recalculated lines. Assigning a new Error runs
 * the virtual FlushError, which for compile actions copies an error-type result into the block's
 * error display.
 */
using System;
using Pelnolia.S7System.Contracts.Variables;
using Pelnolia.S7System.CompilerManagement.Enumeration;
using Pelnolia.S7System.CompilerManagement.Errors;
using Pelnolia.S7System.Interfaces;
using Pelnolia.S7System.S7Block;
using Pelnolia.VPSystem.VPManagement.CompilerManagement;
using Pelnolia.VPSystem.VPObjects;
using Pelnolia.VPSystem.VPTypes;
using Pelnolia.VPSystem.VPTypes.Enumeration;
using Pelnolia.VPSystem.VPTypes.Interfaces;

namespace Pelnolia.S7System.CompilerManagement.Arguments
{
    /// <summary>
    /// Arguments:
    /// Alle notwendigen Daten für den Compiler
    /// IsCachActive -> Cache
    /// </summary>
    public class VPCompilerBaseArguments : IVPCompilerCallArguments
    {
        /// <summary>
        /// Backing field of Error; null means no error has been set and is reported as type Unkown.
        /// </summary>
        private IVPException _error;

        protected EVPErrorTypes ErrorType
        {
            get
            {
                if (_error == null)
                {
                    return EVPErrorTypes.Unkown;
                }
                return _error.Type;
            }
        }

        #region ++++++++++++ PROPERTIES ++++++++++++

        /// <summary>
        /// Compilerfehlermeldungen
        /// </summary>
        public string CompilerErrorMessage { get; set; }

        public VPCompilerErrorList CompilerErrors { get; private set; }

        #endregion //Properties

        #region ++++++++++++ CONSTRUCTORS ++++++++++++

        /// <summary>
        /// The error list is created here, so CompilerErrors is never null after construction.
        /// </summary>
        public VPCompilerBaseArguments(S7Block.S7Block block, EVPCompilerAction action)
        {
            Source = block;
            Action = action;
            CompilerErrors = new VPCompilerErrorList();
        }

        #endregion

        #region ++++++++++++ METHODS ++++++++++++

        /// <summary>
        /// Transformiert den Code und die Zeilennumer der Fehler
        /// </summary>
        /// <param name="transformErrors">Zu transformierende Fehlerinformationen</param>
        public virtual void ExchangeCompilerErrors(VPCompilerErrorInfo[] transformErrors)
        {
            // A null array adds nothing; items are appended to the existing list and never replace
            // earlier entries.
            if (transformErrors == null)
            {
                return;
            }

            foreach (var compilerErrorInfo in transformErrors)
            {
                int line = compilerErrorInfo.LineOfNetwork + 1;
                if (Source is IVPCodeUnit && compilerErrorInfo.NetworkNumber >= 0)
                {
                    line = ((IVPCodeUnit) Source).GetLineOfNetwork((ushort) compilerErrorInfo.NetworkNumber,
                        line); //Line nachberechnet, fehlt im Graphical-Code» line aber vorhanden im Compiler.
                }
                VPCompilerErrorItem item = new VPCompilerErrorItem(this.Action)
                {
                    Source = Source,
                    LineAbsolut = compilerErrorInfo.LineAbsolute,
                    Line = line,
                    Network = compilerErrorInfo.NetworkNumber,
                    ErrorNumber = compilerErrorInfo.ErrorCode,
                    Block = string.Format("{0}{1}", S7BlockTypes.Parse(S7BlockTypes.Cast((byte) compilerErrorInfo.BlockType)),
                        compilerErrorInfo.BlockNumber),
                    ErrorDescription = ""
                };

                this.CompilerErrors.Add(item);
            }
        }

        /// <summary>
        /// Zerlegt den CompilerErrorMessage-String und erzeugt mit Hilfe des Semikolons einen String-Array.
        /// </summary>
        public virtual string[] ExtractErrorMessageStream()
        {
            // Null, empty or whitespace-only text gives an empty array; otherwise every semicolon
            // splits, so "a;b;" yields "a", "b" and an empty last element.
            if (string.IsNullOrWhiteSpace(CompilerErrorMessage))
            {
                return new string[] {};
            }
            return this.CompilerErrorMessage.Split(';');
        }

        /// <summary>
        /// Aktualisiert die Fehlerinformationen 
        /// </summary>
        public virtual bool FlushError()
        {
            //Kompilierfehler
            if (Action != EVPCompilerAction.Compile && Action != EVPCompilerAction.CompileScl)
            {
                // Non-compile actions leave the block untouched and return false;
                // VPCompilerCompileArguments.FlushError runs its own part only after a true
                // result.
                return false;
            }

            if (Source != null && _error != null)
            {
                // Only the Error type writes to the block; warnings and other types fall through,
                // yet the method still returns true.
                switch (ErrorType)
                {
                    case EVPErrorTypes.Error:
                        Source.HasCompileError = true;
                        Source.ItemUI.ItemInfo.ErrorInfo.Source = Source.Name;
                        Source.ItemUI.ItemInfo.ErrorInfo.Number = _error.ErrorCode;
                        Source.ItemUI.ItemInfo.ErrorInfo.Message = _error.Message;
                        Source.ItemUI.ItemInfo.ErrorInfo.Description = _error.MessageDetail;
                        // Clearing first leaves exactly the current error code in the list.
                        Source.ItemUI.ItemInfo.ErrorInfo.LanguageIndependentCompilerErrorNumbers.Clear();
                        Source.ItemUI.ItemInfo.ErrorInfo.LanguageIndependentCompilerErrorNumbers.Add(_error.ErrorCode);
                        Source.ItemUI.ItemInfo.ErrorInfo.CreateLanguageIndependentCompilerErrorText = _error.GetLanguageIndependentCompilerErrorFunction();
                        break;
                }
            }
            return true;
        }

        #endregion //Methods

        #region ++++++++++++ INTERFACES ++++++++++++

        public EVPCompilerAction Action { get; set; }

        public IVPException Error
        {
            get { return _error; }
            set
            {
                // Setting the same error again returns without a second FlushError.
                if (Equals(_error, value))
                {
                    return;
                }

                _error = value;
                // This is a virtual call, so a derived FlushError runs here too.
                FlushError();
            }
        }

        public IVPItem ErrorSource
        {
            get { return this.Source; }
        }

        public S7Block.S7Block Source
        {
            get;
            private set;
        }

        public int ContextHandle { get; set; }

        #endregion //Interfaces
    }
}
