/*
 * Abstract base for the program's exceptions. It records who raised the error (Sender, Owner taken
 * from the sender's type name, Source from a function label), an error code, a detail text and
 * display settings such as header, icon, buttons and a don't-show-again flag. The hidden Message
 * property prefers a stored text, then the inner exception's message, then the base Exception
 * message. ToString, ToNormalizedString and ToShortString format these fields with localized
 * labels; ToNormalizedString can append the whole inner chain through the recursive
 * ExtractInnerException. Subclasses must supply Flush and ShowError.
 */
using System;
using System.Collections.Generic;
using Pelnolia.VPSystem.VPManagement.Language;
using Pelnolia.VPSystem.VPTypes.Enumeration;
using Pelnolia.VPSystem.VPTypes.Interfaces;

namespace Pelnolia.VPSystem.VPException
{
    public abstract class VPExceptionBase : Exception, IVPException, IVPMessageContentOwner, IDisposable
    {
        private const string DefaultMessage = "";
        #region Interface

        public object Identifier { get; set; }

        public virtual object MessageContext { get; set; }

        public object Sender { get; set; }

        /// <summary>
        /// Every constructor sets this to the sender's runtime type name, or "Unknown" when the
        /// sender is null.
        /// </summary>
        public string Owner { get; protected set; }

        public string OutputSourceCaption { get; set; }

        private int _errorcode;

        /// <summary>
        /// Within this class only the two uint constructors and IVPException.SetNewErrorCode set
        /// the code; otherwise it stays 0.
        /// </summary>
        public int ErrorCode
        {
            get { return _errorcode; }
            protected set { _errorcode = value; }
        }

        private string _message = string.Empty;

        /// <summary>
        /// Hides Exception.Message, so code holding a plain Exception reference gets the base text
        /// instead. Example: the (sender, func, message) constructor with "bad" leaves _message
        /// empty and has no inner exception, so this returns "bad" from base.Message.
        /// </summary>
        public new string Message
        {
            get
            {
                // The inner message is cached on first read; assigning an empty string makes the
                // next read copy it again.
                if (InnerException != null && String.IsNullOrEmpty(_message))
                {
                    _message = InnerException.Message;
                }

                return _message.Length > 0 ? _message : base.Message;
            }
            set { _message = value; }
        }

        public virtual string MessageDetail { get; set; } = string.Empty;

        public EVPErrorTypes Type { get; set; }

        public object Context { get; set; }
        
        public bool DontShowNextTimes {
            get; set;
        }

        public int DontShowNextTimesTextId
        {
            get; set;
        }

        private string _header = string.Empty;

        /// <summary>
        /// Falls back to Source, the function label passed to the constructor, when no header has
        /// been set.
        /// </summary>
        public virtual string HeaderCaption
        {
            get
            {
                return String.IsNullOrEmpty(_header) ? Source : _header;
            }
            set { _header = value; }
        }

        public virtual string IconSource { get; set; } = "/Pelnolia.Icons;component/Basic/Error_128.png";

        /// <summary>
        /// Always OK and assignments are ignored, unless a subclass overrides the property.
        /// </summary>
        public virtual EVPMessageButtons Buttons
        {
            get { return EVPMessageButtons.OK; }
            set { }
        }

        #endregion

        /// <summary>
        /// Sender refers to the exception itself here; the other constructors name a null sender's
        /// owner "Unknown" as well.
        /// </summary>
        protected VPExceptionBase() : base("")
        {
            Sender = this;
            Owner = "Unknown";
            Source = "Unknown";            
        }

        protected VPExceptionBase(object sender, string func): base("")
        {
            Sender = sender;
            Owner = sender?.GetType().Name ?? "Unknown";
            Source = func;                  
        }

        protected VPExceptionBase(object sender, string func, Exception e):base("", e)
        {
            Sender = sender;
            Owner = sender?.GetType().Name ?? "Unknown";
            Source = func;                       
        }

        /// <summary>
        /// The message reaches only the base. If e is an Exception, _message is still empty, so
        /// Message reports e's message rather than this one. If e is not an Exception, the "as"
        /// cast gives no inner exception.
        /// </summary>
        protected VPExceptionBase(object sender, string func, string message, IVPException e)
            : base(message, e as Exception)
        {
            Sender = sender;
            Owner = sender?.GetType().Name ?? "Unknown";
            Source = func;            
        }

        /// <summary>
        /// The only constructor that also stores the message in _message, so Message returns it
        /// even when an inner exception exists.
        /// </summary>
        protected VPExceptionBase(object sender, string func, string message, Exception e)
            : base(message, e)
        {
            Sender = sender;
            Owner = sender?.GetType().Name ?? "Unknown";
            Source = func;
            _message = message;
        }

        protected VPExceptionBase(object sender, string func, string message)
            : base(message)
        {
            Sender = sender;
            Owner = sender?.GetType().Name ?? "Unknown";
            Source = func;
        }

        protected VPExceptionBase(object sender, string func, uint errorCode)
            : base("")
        {
            _errorcode = (int)errorCode;
            Owner = sender?.GetType().Name ?? "Unknown";
            Source = func;
            Sender = sender;
        }

        //Reserve constructor
        protected VPExceptionBase(object sender, string func, uint errorCode, IVPException exception)
            : base("", exception as Exception)
        {
            _errorcode = (int)errorCode;
            Owner = sender?.GetType().Name ?? "Unknown";
            Source = func;
            Sender = sender;
        }

        #region Methods

        /// <summary>
        /// Walks the InnerException chain by recursion, adding lines per level; at level 0 it first
        /// adds the localized heading 5000001. For VPExceptionBase levels it uses their own Message
        /// and, when a detail exists, adds label 5000002 with the error code and the detail in
        /// brackets. A null exception ends the recursion with an empty string. Example: one plain
        /// inner exception yields the heading line plus that exception's message.
        /// </summary>
        private string ExtractInnerException(int level, Exception ex)
        {
            var ret = "";
            if (ex != null)
            {
                if (level == 0)
                {
                    ret = "\n" + VPSystemLanguageManager.Instance.GetText(5000001);
                }
                if (ex is VPExceptionBase)
                {
                    ret = ret + "\n" + ((VPExceptionBase) ex).Message;
                    if (((VPExceptionBase) ex).MessageDetail.Length > 0)
                    {
                        ret += string.Format("\n{2} {0}\n[{1}]",
                           ((VPExceptionBase) ex).ErrorCode,
                           ((VPExceptionBase) ex).MessageDetail, VPSystemLanguageManager.Instance.GetText(5000002));
                    }
                }
                else ret = ret + "\n" + ex.Message;
                ret += ExtractInnerException(++level, ex.InnerException);
            }
            return ret;
        }

        /// <summary>
        /// Layout: Message, then label 5000003 and the detail when MessageDetail is non-empty, then
        /// label 5000004 followed by Owner and Source with no separator, so Owner "A" and Source
        /// "::B" print as "A::B".
        /// </summary>
        public override string ToString()
        {
            return MessageDetail.Length > 0
                   ? string.Format("{0}\n{4} {1}\n{5} {2}{3}", Message, MessageDetail, Owner, Source, VPSystemLanguageManager.Instance.GetText(5000003), VPSystemLanguageManager.Instance.GetText(5000004))
                   : string.Format("{0}\n{3} {1}{2}", Message, Owner, Source, VPSystemLanguageManager.Instance.GetText(5000004));
        }

        /// <summary>
        /// Same layout as ToString, plus the inner-exception chain unless withInnerException is
        /// false.
        /// </summary>
        public virtual string ToNormalizedString(bool withInnerException = true)
        {
            var normString = MessageDetail.Length > 0
                             ? string.Format("{0}\n{4} {1}\n{5} {2}{3}", Message, MessageDetail, Owner, Source, VPSystemLanguageManager.Instance.GetText(5000003), VPSystemLanguageManager.Instance.GetText(5000004))
                             : string.Format("{0}\n{3} {1}{2}", Message, Owner, Source, VPSystemLanguageManager.Instance.GetText(5000004));

            if (withInnerException)
            {
                normString += ExtractInnerException(0, this.InnerException);
            }

            return normString;
        }

        public virtual string ToShortString()
        {
            // Message alone, or Message and MessageDetail on two lines; the ?? covers only a null
            // Message.
            return (String.IsNullOrEmpty(MessageDetail) ? Message : Message + "\n" + MessageDetail) ?? string.Empty;
        }

        /// <summary>
        /// Returns null here; subclasses may override it.
        /// </summary>
        public virtual Func<List<int>, string> GetLanguageIndependentCompilerErrorFunction()
        {
            return null;
        }

        public abstract void Flush();

        public abstract void ShowError();

        /// <summary>
        /// Explicit implementation, reachable only through an IVPException reference, which lets
        /// outside code change the code even though the ErrorCode setter is protected.
        /// </summary>
        void IVPException.SetNewErrorCode(int errorCode)
        {
            _errorcode = errorCode;
        }

        #endregion

        /// <summary>
        /// Clears references and texts. Because Message is emptied, its next read copies the inner
        /// exception's message again if there is one.
        /// </summary>
        public virtual void Dispose()
        {
            Context = null;
            Identifier = null;
            MessageContext = null;
            Sender = null;

            Owner = String.Empty;
            OutputSourceCaption = String.Empty;
            Message = String.Empty;
        }
    }
}
