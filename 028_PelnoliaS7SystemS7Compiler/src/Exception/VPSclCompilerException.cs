/*
 * Builds SCL compiler exceptions whose message, error code, column and warning type come from
 * plain text, text arrays, an EVPS7CompilerExceptionCode or a VPCompilerErrorItem. Both code-based
 * constructors pass the code to the base and then call SetMessageInternal, which treats codes
 * flagged IsOwnException separately from all other codes.
 */
using Pelnolia.S7System.CompilerManagement.Errors;
using Pelnolia.VPSystem.VPTypes.Enumeration;

namespace Pelnolia.S7System.S7Compiler.Exception
{
    public class VPSclCompilerException : VPS7CompilerException
    {
        public VPSclCompilerException(object sender, string func)
            : base(sender, func)
        {
        }

        public VPSclCompilerException(object sender, string func, System.Exception e)
            : base(sender, func, e)
        {
        }

        public VPSclCompilerException(object sender, string func, string message, System.Exception e)
            : base(sender, func, message, e)
        {
        }

        public VPSclCompilerException(object sender, string func, string message)
            : base(sender, func, message)
        {
        }

        /// <summary>
        /// SetMessageInternal runs after the base constructor, so the message and code it sets are
        /// the ones left on the exception.
        /// </summary>
        public VPSclCompilerException(object sender, string func, EVPS7CompilerExceptionCode errorcode)
            : base(sender, func, errorcode)
        {
            SetMessageInternal(errorcode);
        }

        public VPSclCompilerException(object sender, string func, EVPS7CompilerExceptionCode errorcode, VPSystem.VPException.VPSystemException e)
            : base(sender, func, errorcode, e)
        {
            SetMessageInternal(errorcode);
        }

        public VPSclCompilerException(object sender, string func, string[] messages)
            : base(sender, func)
        {
            SetMessage(messages);
        }

        public VPSclCompilerException(object sender, string func, string[] messages, System.Exception e)
            : base(sender, func, e)
        {
            SetMessage(messages);
        }

        /// <summary>
        /// With a null errorSource, only the state the base built from sender, func and e is kept.
        /// </summary>
        public VPSclCompilerException(object sender, string func, VPCompilerErrorItem errorSource, System.Exception e)
            : base(sender, func, e)
        {
            if (errorSource != null)
            {
                Message = errorSource.ErrorDescription;
                Column = (uint)errorSource.Column;
                // When ErrorNumber has BIT30 set, subtracting BIT30 clears just that bit, so BIT30
                // + 12 becomes ErrorCode 12.
                if ((errorSource.ErrorNumber & S7ConstNames.BIT30) > 0)
                {
                    ErrorCode = errorSource.ErrorNumber - S7ConstNames.BIT30;
                }
                else
                {
                    ErrorCode = errorSource.ErrorNumber;
                }
                // The warning flag only raises Type to Warning; otherwise Type stays as the base
                // left it.
                if((errorSource.CompilerStatusFlags & CompilerManagement.Enumeration.EVPCompilerStatusFlags.Warning) > 0)
                {
                    Type = EVPErrorTypes.Warning;
                }
            }
        }

        private void SetMessageInternal(EVPS7CompilerExceptionCode msgCode)
        {
            if ((msgCode & EVPS7CompilerExceptionCode.IsOwnException) > 0)
            {
                // ErrorCode drops BIT30, but the full code is still used as the text id on the
                // next line.
                ErrorCode = (int)msgCode - S7ConstNames.BIT30;
                CompilerErrorType = EVPCompilerErrorType.Unknown;
                // Langloader looks up the full code; if it finds no text, text 9999 (or its
                // default) is formatted with the stripped ErrorCode as {0}.
                Message = Langloader.GetText((int)msgCode, string.Format(Langloader.GetText(9999, "@Unbekannte Fehlernummer. {0}"), ErrorCode));
            }
            else
            {
                SetMessage(msgCode);
            }
        }
    }
}
