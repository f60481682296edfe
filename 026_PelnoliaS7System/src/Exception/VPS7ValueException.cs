using System;

using Pelnolia.VPSystem.VPException;
using Pelnolia.VPSystem.VPManagement.Language;
using Pelnolia.VPSystem.VPTypes.Interfaces;
using Pelnolia.S7System.Languages;

namespace Pelnolia.S7System.Exception
{
    /// <summary>
    /// Value conversion exception whose message is chosen from the error code and looked up in the
    /// S7 language texts.
    /// </summary>
    public class VPS7ValueException : VPSystemException
    {
        /// <summary>
        /// Gets the loader.
        /// </summary>
        /// <value> The loader. </value>
        public IVPLanguageManager Langloader
        {
            get { return VPS7SystemLanguageManager.Instance; }
        }

        /// <summary>
        /// Liefert oder setzt den TypeCode des Quell-Datentyp.
        /// </summary>
        /// <value>Der TypeCode des Quell-Datentyp.</value>
        public TypeCode SourceTypeCode { get; set; }

        /// <summary>
        /// Liefert oder setzt den TypeCode des Ziel-Datentyp.
        /// </summary>
        /// <value>Der TypeCode des Ziel-Datentyp.</value>
        public TypeCode TargetTypeCode { get; set; }

        #region - Construction -

        /// <summary>
        /// Initializes a new instance of the <see cref="VPS7ValueException"/> class.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="func">The func.</param>
        public VPS7ValueException(object sender, string func)
            : base(sender, func)
        {
        }

        /// <summary>
        /// Constructors without an error code leave Message to the base class; SetMessage is not
        /// called.
        /// </summary>
        public VPS7ValueException(object sender, string func, System.Exception e)
            : base(sender, func, e)
        {
        }

        public VPS7ValueException(object sender, string func, string message, System.Exception e)
            : base(sender, func, message, e)
        {
        }
        public VPS7ValueException(object sender, string func, string message)
            : base(sender,func,message)
        {
            
        }

        /// <summary>
        /// The error code goes to the base as uint and the message is filled in from it.
        /// </summary>
        public VPS7ValueException(object sender, string func, EVPS7ValueExceptionCode errorcode)
            : base(sender, func, (uint)errorcode)
        {
            this.SetMessage(errorcode);
        }

        /// <summary>
        /// Source and target type codes must be set before SetMessage, because the
        /// SourceTypeNotEquals text formats them.
        /// </summary>
        public VPS7ValueException(object sender, string func, EVPS7ValueExceptionCode errorcode, TypeCode source, TypeCode target)
            :base(sender,func,(uint)errorcode)
        {
            this.SourceTypeCode = source;

            this.TargetTypeCode = target;


            this.SetMessage(errorcode);
        }

    

        /// <summary>
        /// Initializes a new instance of the <see cref="VPS7ValueException"/> class.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="func">The func.</param>
        /// <param name="errorcode">The errorcode.</param>
        /// <param name="e">The e.</param>
        public VPS7ValueException(object sender, string func, EVPS7ValueExceptionCode errorcode, VPS7ValueException e)
            : base(sender, func, (uint)errorcode, e)
        {
            this.SetMessage(errorcode);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="VPS7ValueException"/> class.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="func">The func.</param>
        /// <param name="errorcode">The errorcode.</param>
        /// <param name="e">The e.</param>
        public VPS7ValueException(object sender, string func, EVPS7ValueExceptionCode errorcode, System.Exception e)
            : base(sender, func, e)
        {
            // This base overload takes no code, so ErrorCode is set here before the message
            // lookup.
            this.ErrorCode = (int)errorcode;
            this.SetMessage(errorcode);
        }

        private void SetMessage(EVPS7ValueExceptionCode msgItem)
        {
            // Codes without a case leave Message as the base set it.
            switch (msgItem)
            {
                case EVPS7ValueExceptionCode.InvalidTypeConversion:
                    // These two texts have no fallback string, unlike the cases below, which pass
                    // a default text.
                    this.Message = Langloader.GetText(20010040);
                    break;
                case EVPS7ValueExceptionCode.SourceTypeNotEquals:
                    // Type codes print by enum name, e.g. "Int16" and "Double"; unset ones print
                    // as "Empty".
                    this.Message = String.Format(Langloader.GetText(20010041), Enum.GetName(typeof(TypeCode), SourceTypeCode), Enum.GetName(typeof(TypeCode), TargetTypeCode));
                    break;
                case EVPS7ValueExceptionCode.InvalidAoTValue:
                    this.Message = VPS7SystemLanguageManager.Instance.GetText(20010033, "@Die Wertvorbelegung für den Array Datentyp ist ungültig. [Elementare, 6(10),...]");
                    break;
                case EVPS7ValueExceptionCode.InvalidArgument:
                    this.Message = VPS7SystemLanguageManager.Instance.GetText(20010034, "@Der Übergabeparameter ist ungültig.");
                    break;
                case EVPS7ValueExceptionCode.InvalidCast:
                    this.Message = VPS7SystemLanguageManager.Instance.GetText(20010035, "@Die Wertumwandlung konnte nicht ausgeführt werden.");
                    break;
                case EVPS7ValueExceptionCode.Overflow:
                    this.Message = VPS7SystemLanguageManager.Instance.GetText(20010036, "@Der Wert für diesen Datentyp ist ungültig (Überlauf).");
                    break;
            }
        }
        #endregion - Construction -
    }
}
