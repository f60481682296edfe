using System;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using System.Collections.Generic;

using Pelnolia.VPSystem.VPException;
using Pelnolia.VPSystem.VPManagement.Language;
using Pelnolia.VPSystem.VPTypes.Constants;
using Pelnolia.VPSystem.VPManagement.OutputManagement;

using Pelnolia.VPSystem.VPTypes.Interfaces;
using Pelnolia.S7System.S7Compiler.Languages;

namespace Pelnolia.S7System.S7Compiler.Exception
{

    /// <summary>
    /// <para>Die Exceptionklasse stellt exceptionspezifische Elemente zur Verfügung.</para>
    /// </summary>
    /// <version>1.05.00</version>
    /// <date>2007-08-01</date>
    public class VPS7CompilerException : VPSystemException
    {
        /// <summary>Die Property liefert für die Exceptionklasse den Languageloader(VPLanguageManager).</summary>
        /// <value>An Property does not take input parameters. It must return the Type.</value>
        public new IVPLanguageManager Langloader
        {
            // This hides the base language manager with the compiler-specific singleton. Lookups
            // made through this property, including those in SetMessage, read the compiler's
            // texts. Code that holds the object as the base type still reaches the base member.
            get { return VPS7SystemCompilerLanguageManager.Instance; }
        }

        /// <summary>
        ///	The Property provides you with Type of error
        /// </summary>
        /// <value>An Property does not take input parameters. It must return the Type.</value> 
        /// <returns>Returns the type of a compilererror.</returns> 
        public EVPCompilerErrorType CompilerErrorType { get; set; }

        /// <summary>
        ///	<para>The constructor of the VPExceptionClass creates a new VPException with the specified error number and message.</para>
        /// </summary>
        /// <param name="sender">Instance of the object where the exception was thrown</param>
        /// <param name="func">Function where the exception was thrown</param>
        public VPS7CompilerException(
            object sender,
            string func)
            : base(sender, func) { }

        /// <summary>
        /// <para>The constructor of the VPExceptionClass creates a new instance with the specified erorr number, message and information about the nested exception.</para>
        /// </summary>
        /// <param name="sender">Instance of the object where the exception was thrown</param>
        /// <param name="func">Function where the exception was thrown</param>
        /// <param name="e">The Exception causing the this exception</param>
        public VPS7CompilerException(
            object sender,
            string func,
            System.Exception e)
            : base(sender, func, e) { }

        /// <summary>
        /// <para>The constructor of the VPExceptionClass creates a new instance with the specified erorr number, message and information about the nested exception.</para>
        /// </summary>
        /// <param name="sender">Instance of the object where the exception was thrown</param>
        /// <param name="func">Function where the exception was thrown</param>
        /// <param name="message">The extra Messageinformations that were not stored in LanguageFile</param>
        /// <param name="e">The Exception causing the this exception</param>
        public VPS7CompilerException(
            object sender,
            string func,
            string message,
            System.Exception e)
            : base(sender, func, message, e) { }

        /// <summary>
        /// <para>The constructor of the VPSystemExceptionClass creates a new instance with the specified erorr number, message and information about the nested exception.</para>
        /// </summary>
        /// <param name="sender">Instance of the object where the exception was thrown</param>
        /// <param name="func">Function where the exception was thrown</param>
        /// <param name="message">The extra Messageinformations that were not stored in LanguageFile</param>
        public VPS7CompilerException(
            object sender,
            string func,
            string message)
            : base(sender, func, message) { }

        /// <summary>
        /// Creates an exception whose message is taken from the compiler language texts for the
        /// given code.
        /// </summary>
        public VPS7CompilerException(
            object sender,
            string func,
            EVPS7CompilerExceptionCode errorcode)
            : base(sender, func, (uint)errorcode)
        {
            // The code is passed to the base constructor as an unsigned number and also resolved
            // here into a localized message, so Message is set at the end of construction.
            this.SetMessage(errorcode);
        }

        /// <summary>
        /// Same as the code-only constructor, but keeps the given system exception as the inner
        /// cause.
        /// </summary>
        public VPS7CompilerException(
            object sender,
            string func,
            EVPS7CompilerExceptionCode errorcode,
            VPSystemException e)
            : base(sender, func, (uint)errorcode, (IVPException)e)
        {
            // The message is resolved from the code in the same way as in the constructor without
            // a cause.
            this.SetMessage(errorcode);
        }

        /// <summary>
        //	<para>Creates a new instance of the VPException class with extra information messages</para>
        /// </summary>
        /// <param name="sender">Instance of the object where the exception was thrown</param>
        /// <param name="func">Function where the exception was thrown</param>
        /// <param name="messages">C-S7 file line</param>
        public VPS7CompilerException(
           object sender,
           string func,
           string[] messages)
            : base(sender, func)
        {
            // The first entry becomes Message and all entries together form MessageDetail.
            this.SetMessage(messages);
        }

        /// <summary>
        //	<para>Creates a new instance of the VPException class with extra information messages</para>
        /// </summary>
        /// <param name="sender">Instance of the object where the exception was thrown</param>
        /// <param name="func">Function where the exception was thrown</param>
        /// <param name="messages">C-S7 file line</param>
        /// <param name="e">The Exception causing the this exception</param>
        public VPS7CompilerException(
            object sender,
            string func,
            string[] messages,
            VPSystemException e)
            : base(sender, func, (System.Exception)e)
        {
            // The cause is passed on as a plain exception, and the messages are applied afterwards
            // just as in the constructor without a cause.
            this.SetMessage(messages);
        }

        /// <summary>
        ///	<para>The Set Message method specified the errorcode and message for the exception.</para>
        /// </summary>
        /// <param name="msgCode">The Message code </param> 
        protected void SetMessage(EVPS7CompilerExceptionCode msgCode)
        {
            // The enum value doubles as the numeric error code, so the code stored here and the
            // key used for the text lookup below always match the value passed in.
            this.ErrorCode = (int)msgCode;
            // Every code-based message starts out as Unknown. Callers that know which program
            // element failed must set CompilerErrorType after construction.
            this.CompilerErrorType = EVPCompilerErrorType.Unknown;

            if ((int)msgCode >= 1000 && (int)msgCode <= 10000)
            {
                // The fallback text is itself looked up under code 9999, and the enum value is
                // then formatted into it. If code 9999 has no entry either, the built-in German
                // default is used, so a message is always produced even when no language entry
                // exists.
                this.Message = this.Langloader.GetText(this.ErrorCode,
                    string.Format(Langloader.GetText(9999, "@Unbekannte Fehlernummer. {0}"), msgCode));
            }
            else
            {
                this.Message = this.Langloader.GetText(this.ErrorCode,
                    string.Format(Langloader.GetText(9999, "@Unbekannte Fehlernummer. {0}"), msgCode));
            }
        }

        /// <summary>
        ///	<para>The Set Message method specified the messagebuffer.</para>
        /// </summary>
        /// <param name="msgBuffer">The msg buffer </param> 
        protected void SetMessage(IList<string> msgBuffer)
        {
            // A null or empty buffer returns early and leaves Message and MessageDetail as the
            // base constructor set them.
            if (msgBuffer == null || msgBuffer.Count <= 0)
                return;

            // The first buffer line becomes the short message. MessageDetail repeats it together
            // with all following lines.
            this.Message = msgBuffer[0];

            // Each line is followed by a line break, including the last one. For example, ["a",
            // "b"] yields "a", a newline, "b" and a trailing newline.
            StringBuilder msgDetail = new StringBuilder();
            foreach (string msg in msgBuffer)
                msgDetail.AppendLine(msg);

            this.MessageDetail = msgDetail.ToString();
        }

        public override void Flush()
        {
            // Output is always sent to the S7 environment controller rather than to a controller
            // chosen by the caller.
            base.Flush(SVPOutputControllerIds.S7EnvironmentController);
        }

        /// <summary>
        /// The criteria are passed on unchanged as an expression, so the controller decides how it
        /// evaluates them.
        /// </summary>
        public override void RemoveOutput(Expression<Func<IVPOutputEntry, bool>> criteria)
        {
            // Clears only those entries of the S7 environment controller that match the criteria.
            // Entries held by other controllers stay untouched.
            this.OutputManager.Controllers[SVPOutputControllerIds.S7EnvironmentController].ClearOutput(criteria);
        }

        /// <summary>
        /// Diese Enumeration repräsentiert ein Skriptfehlertyp (benötigt für die Editorfehlerdatenbank).
        /// </summary>
        /// <version>1.06.00</version>
        /// <date>2009-12-18</date>
        public enum EVPCompilerErrorType
        {
            /// <summary>
            /// Die Property liefert den Typ "Unknown"
            /// </summary>
            Unknown = 0,

            /// <summary>
            /// Die Property liefert den Typ "Label"
            /// </summary>
            Label = 1,

            /// <summary>
            /// Die Property liefert den Typ "Operation"
            /// </summary>
            Operation = 8,

            /// <summary>
            /// Die Property liefert den Typ "Operand"
            /// </summary>
            Operand = 13,

            /// <summary>
            /// Die Property liefert den Typ "Parameter"
            /// </summary>
            Parameter = 23,

            /// <summary>
            /// Die Property liefert den Typ "Comment"
            /// </summary>
            Comment = 42,

            /// <summary>
            /// Die Property liefert den Typ "Callparameter"
            /// </summary>
            Callparameter = 10
        } 
    }
}
