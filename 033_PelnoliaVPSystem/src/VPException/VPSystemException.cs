using System;
using System.Linq.Expressions;
using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPManagement.OutputManagement;
using Pelnolia.VPSystem.VPObjects.VPModuls;
using Pelnolia.VPSystem.VPTypes;
using Pelnolia.VPSystem.VPTypes.Constants;
using Pelnolia.VPSystem.VPTypes.Enumeration;
using Pelnolia.VPSystem.VPTypes.Interfaces;
using Pelnolia.VPSystem.VPObjects.VPProjectManagement;

namespace Pelnolia.VPSystem.VPException
{
    /// <summary>
    /// Systemausnahme, die als Eintrag in der Ausgabe erscheinen kann.
    /// Class VPSystemException
    /// </summary>
    public class VPSystemException : VPExceptionBase, IVPOutputEntryExt, IVPOutputOwner
    {
        #region fields
        #region private fields
        /// <summary>
        /// Backing field for Path; null or whitespace here makes Path return a single space
        /// instead.
        /// </summary>
        private string _path;
        #endregion
        #endregion

        #region construction

        /// <summary>
        /// Initializes a new instance of the Class VPSystemException
        /// </summary>
        public VPSystemException()
        {
            Initialize();
        }

        /// <summary>
        /// Initializes a new instance of the Class VPSystemException
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="func"></param>
        public VPSystemException(object sender, string func)
            : base(sender, func)
        {
            Initialize();
        }

        /// <summary>
        /// Initializes a new instance of the Class VPSystemException
        /// </summary>
        /// <param name="sender">Objekt, dass die Exception auslöst.</param>
        /// <param name="func">Name der Funktion, in der die Exception aufgetreten ist.</param>
        /// <param name="e">Innere Exception</param>
        public VPSystemException(object sender, string func, System.Exception e)
            : base(sender, func, e)
        {
            Initialize();
        }

        /// <summary>
        /// Initializes a new instance of the Class VPSystemException
        /// </summary>
        /// <param name="sender">Objekt, dass die Exception auslöst.</param>
        /// <param name="func">Name der Funktion, in der die Exception aufgetreten ist.</param>
        /// <param name="message">Meldung</param>
        /// <param name="e">Innere Exception</param>
        public VPSystemException(object sender, string func, string message, IVPException e)
            : base(sender, func, message, e)
        {
            Initialize();
        }

        /// <summary>
        /// Initializes a new instance of the Class VPSystemException
        /// </summary>
        /// <param name="sender">Objekt, dass die Exception auslöst.</param>
        /// <param name="func">Name der Funktion, in der die Exception aufgetreten ist.</param>
        /// <param name="message">Meldung</param>
        /// <param name="e">Innere Exception</param>
        public VPSystemException(object sender, string func, string message, System.Exception e)
            : base(sender, func, message, e)
        {
            Initialize();
        }

        /// <summary>
        /// Initializes a new instance of the Class VPSystemException
        /// </summary>
        /// <param name="sender">Objekt, dass die Exception auslöst.</param>
        /// <param name="func">Name der Funktion, in der die Exception aufgetreten ist.</param>
        /// <param name="message">Meldung</param>
        public VPSystemException(object sender, string func, string message)
            : base(sender, func, message)
        {
            Initialize();
        }

        /// <summary>
        /// Initializes a new instance of the Class VPSystemException
        /// </summary>
        /// <param name="sender">Objekt, dass die Exception auslöst.</param>
        /// <param name="func">Name der Funktion, in der die Exception aufgetreten ist.</param>
        /// <param name="errorCode">Fehlercode (siehe VPSystemErrorCodes)</param>
        public VPSystemException(object sender, string func, uint errorCode)
            : base(sender, func, errorCode)
        {
            Initialize();
        }

        /// <summary>
        /// Initializes a new instance of the Class VPSystemException
        /// </summary>
        /// <param name="sender">Objekt, dass die Exception auslöst.</param>
        /// <param name="func">Name der Funktion, in der die Exception aufgetreten ist.</param>
        /// <param name="errorCode">Fehlercode (siehe VPSystemErrorCodes)</param>
        /// <param name="exception">Innere Exception</param>
        public VPSystemException(object sender, string func, uint errorCode, IVPException exception)
            : base(sender, func, errorCode, exception)
        {
            Initialize();
        }

        private void Initialize()
        {
            // Every constructor runs Initialize, so the time stamp records when the exception
            // object was created, in local time, not when it was flushed.
            this.TimeStamp = DateTime.Now;
            // Owner is only filled when the sender can name itself as an output owner; other
            // senders leave it as the base class set it.
            if (Sender is IVPOutputOwner)
            {
                this.Owner = (Sender as IVPOutputOwner).Caption;
            }
            // An empty message is taken over from the inner exception so the output entry never
            // shows a blank text when a cause exists.
            if ((InnerException != null) && string.IsNullOrEmpty(this.Message))
            {
                this.Message = InnerException.Message;
            }
        }
        #endregion

        #region implementation IVPOutputEntry
        /// <summary>
        /// Wert um den VPException in der Ausgabe einzuteilen
        /// </summary>
        int IVPOutputEntry.ErrorCode
        {
            get
            {
                // The output interface sees the same error code as the exception itself; setting
                // it through the interface changes the exception's code.
                return this.ErrorCode;
            }
            set
            {
                this.ErrorCode = value;
            }
        }

        /// <summary>
        /// Name des Verbrauchers des Objekts.
        /// </summary>
        string IVPOutputEntry.Source
        {
            get
            {
                // Source in the output view and IVPOutputOwner.Caption both read and write
                // OutputSourceCaption, so changing one changes the other.
                return this.OutputSourceCaption;
            }
            set
            {
                this.OutputSourceCaption = value;
            }
        }

        public virtual IVPErrorType ErrorType
        {
            // A new error type object is built from Type on every read, so two reads are not the
            // same instance.
            get { return OutputManager.CreateErrorType(Type); }

            // Null maps to EVPErrorTypes.Unknown rather than throwing.
            set { Type = value == null ? EVPErrorTypes.Unknown : value.ErrorType; }
        }

        /// <summary>
        /// Enumeration der Aktionen
        /// </summary>
        public virtual System.Collections.Generic.IEnumerable<IVPActionItem> Actions
        {
            get
            {
                // The base entry offers no actions; derived exceptions override this to add them.
                yield break;
            }
        }

        public IVPProject Project { get; set; }

        public uint Column { get; set; }

        public uint Index { get; set; }

        public uint Line { get; set; }

        public object MessageObject { get; set; }

        public DateTime TimeStamp { get; private set; }

        public virtual System.Collections.Generic.IEnumerable<IVPOutputEntry> SubItems
        {
            // The chain is walked lazily on each enumeration, starting with the direct inner
            // exception and not this exception itself.
            get { return EnumerateInnerExceptions(InnerException); }
        }

        /// <summary>
        /// Recurses down InnerException until null. An inner exception that is not an
        /// IVPOutputEntry is yielded as null, but its own inner chain is still walked.
        /// </summary>
        System.Collections.Generic.IEnumerable<IVPOutputEntry> EnumerateInnerExceptions(Exception parentException)
        {
            if (parentException != null)
            {
                yield return parentException as IVPOutputEntry;
                foreach (var innerEntry in EnumerateInnerExceptions(parentException.InnerException))
                {
                    yield return innerEntry;
                }
            }
        }


        public IVPDevice Device { get; set; }

        public bool Deleted
        {
            get;
            set;
        }

        public string DeviceName
        {
            // Assumes every device is a VPObjects.VPItem; any other IVPDevice implementation
            // throws InvalidCastException here.
            get { return (Device == null) ? string.Empty : ((VPObjects.VPItem)Device).ItemData.Configurations.Name; }
        }

        public virtual string Path
        {
            // A single space rather than an empty string is returned for an unset path.
            get { return (!string.IsNullOrWhiteSpace(_path)) ? _path : " "; }

            set { _path = value; }
        }

        public IVPOutputEntry Clone(IVPOutputEntry entry)
        {
            // The argument is ignored and the same instance is returned, so a "clone" shares all
            // state with this entry.
            return this;
        }

        public uint Network { get; set; }

        public VPObjects.IVPItem ModelSource { get; set; }
        #endregion

        #region implementation IVPOutputOwner
        /// <summary>
        /// Name oder ID des erzeugenden Objekts
        /// </summary>
        string IVPOutputOwner.Caption
        {
            get
            {
                return this.OutputSourceCaption;
            }
            set
            {
                this.OutputSourceCaption = value;
            }
        }
        #endregion

        #region IVPExceptionSender members

        /// <summary>
        /// Trace Nachricht generieren und in Ablaufverfolgung ausgeben.
        /// </summary>
        public override void Flush()
        {
            try
            {
                if (this.OutputManager == null)
                {
                    return;
                }

                // The caption is built only once, as "Owner.Source", for example "Compiler.Build";
                // a caption set earlier is kept.
                if (string.IsNullOrEmpty(this.OutputSourceCaption))
                {
                    this.OutputSourceCaption = string.Format("{0}.{1}", Owner, Source);
                }

                // Always routed to the log output controller; use Flush(Guid) to target another
                // controller.
                this.OutputManager.RaiseEvent(this, SVPOutputControllerIds.LogOutputController);
            }
            catch (Exception)
            {
            }
        }

        protected IVPOutputManager OutputManager
        {
            // Resolved from the binding manager on every access, so it can be null before that
            // manager is set up.
            get { return VPBindingManager.Instance.OutputManager; }
        }

        #endregion

        #region implementation IVPMessageContentOwner
        ///<inheritdoc/>
        public override object MessageContext
        {
            get { return this.MessageObject; }
            set { this.MessageObject = value; }
        } 
        #endregion
        #region public methods
        #region void ShowError()
        /// <summary>
        /// Ausgibt die entsprechende MessageDialogBox mit der Fehlermeldung.
        /// </summary>
        public override void ShowError()
        {
            VPManagement.DialogFactory.VPDialogProviderFactory.ShowSystemDialogDependingOnTheType(this);
        }
        #endregion

        #region void RemoveOutput(Expression<Func<IVPOutputEntry, bool>> criteria)
        /// <summary>
        /// entfernt alle Entries im Modell die dem Ausdruck entsprechen
        /// </summary>
        /// <param name="criteria">Ausdruck, nach welchem die Entries zu entfernen sind</param>
        public virtual void RemoveOutput(Expression<Func<IVPOutputEntry, bool>> criteria)
        {
        }
        #endregion

        #region void Dispose()
        /// <summary>
        /// An object that can be disposed manually
        /// </summary>
        public override void Dispose()
        {
            try
            {
                // MessageContext is cleared in try so base.Dispose in finally still runs if the
                // setter throws.
                MessageContext = null;
            }
            finally
            {
                base.Dispose();
            }

        }

        #endregion

        #endregion

        #region protected methods
        /// <summary>
        /// Same as Flush but sends to the given controller and does not fill OutputSourceCaption;
        /// exceptions from raising the event are swallowed.
        /// </summary>
        protected void Flush(Guid controllerId)
        {
            try
            {
                if (this.OutputManager != null)
                {
                    this.OutputManager.RaiseEvent(this, controllerId);
                }
            }
            catch (Exception)
            {
            }
        }
        #endregion
    }
}
