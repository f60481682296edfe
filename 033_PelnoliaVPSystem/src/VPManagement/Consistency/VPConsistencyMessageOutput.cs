/*
 * Consistency message entry built on the system exception type and shown through the consistency
 * output controller. It keeps its own actions and sub-messages in lists guarded by one lock, and
 * hands callers sorted snapshot copies of them. The engine context and the member are stored in
 * the base MessageObject and Identifier, so those properties and the typed ones share state.
 * Messages come from a message code looked up in the language manager or from a list of strings,
 * and the error type gets a consistency icon chosen by Type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using Pelnolia.VPSystem.VPException;
using Pelnolia.VPSystem.VPManagement.Language;
using Pelnolia.VPSystem.VPManagement.OutputManagement;
using Pelnolia.VPSystem.VPObjects;
using Pelnolia.VPSystem.VPTypes.Constants;
using Pelnolia.VPSystem.VPTypes.Enumeration;
using Pelnolia.VPSystem.VPTypes.Interfaces;

namespace Pelnolia.VPSystem.VPManagement.Consistency
{
    public class VPConsistencyMessageOutput : VPSystemException, IVPConsistencyOutputEntry
    {
        /// <summary>
        /// Returns the system language manager singleton on each access.
        /// </summary>
        public IVPLanguageManager Langloader { get { return VPSystemLanguageManager.Instance; } }

        public int Sequence { get; set; }

        /// <summary>
        /// Shares storage with the base MessageObject; any other object stored there reads back as
        /// null.
        /// </summary>
        public IVPConsistencyEngineContext ConsistencyEngineAsMessageContext
        {
            get { return MessageObject as IVPConsistencyEngineContext; }
            set { MessageObject = value; }
        }

        public IVPConsistencyMember ConsistencyMemberAsIdentifier
        {
            get { return Identifier as IVPConsistencyMember; }
            set { Identifier = value; }
        }

        /// <summary>
        /// Set by VPConsistencyMessageAction to the sequence of the action that last ran on this
        /// entry.
        /// </summary>
        public int CurrentActionSequence { get; set; }

        private IVPConsistencyMember _consistencyActionMember;

        public IVPConsistencyMember ConsistencyActionMember
        {
            // Falls back to the identifier member until set; setting it back to null restores that
            // fallback.
            get { return _consistencyActionMember ?? ConsistencyMemberAsIdentifier; }
            set { _consistencyActionMember = value; }
        }

        private readonly IList<IVPActionItem> _actions = new List<IVPActionItem>();
        private readonly IList<IVPConsistencyOutputEntry> _subMessages = new List<IVPConsistencyOutputEntry>();
        /// <summary>
        /// Guards both the action and sub-message lists.
        /// </summary>
        private readonly object _syncRoot = new object();

        #region Constructores
        public VPConsistencyMessageOutput(object sender, string func)
            : base(sender, func)
        { }

        public VPConsistencyMessageOutput(object sender, string func, Exception e)
            : base(sender, func, e)
        { }

        public VPConsistencyMessageOutput(object sender, string func, string message, Exception e)
            : base(sender, func, message, e)
        { }

        public VPConsistencyMessageOutput(object sender, string func, string message)
            : base(sender, func, message)
        { }

        public VPConsistencyMessageOutput(object sender, string func, EVPConsistencyMessageCodes msgCode)
            : base(sender, func, (uint)msgCode)
        {
            // Replaces the base message with the localized text for the code.
            SetMessage(msgCode);
        }

        public VPConsistencyMessageOutput(object sender, string func, EVPConsistencyMessageCodes msgCode, IVPException e)
            : base(sender, func, (uint)msgCode, e)
        {
            SetMessage(msgCode);
        }

        public VPConsistencyMessageOutput(object sender, string func, string[] messages)
            : base(sender, func)
        {
            SetMessage(messages);
        }

        public VPConsistencyMessageOutput(object sender, string func, string[] messages, Exception e)
            : base(sender, func, e)
        {
            SetMessage(messages);
        }

        public VPConsistencyMessageOutput()
        {
        }
        #endregion

        #region Implementation of IDisposable
        public override void Dispose()
        {
            try
            {
                if (_actions != null)
                {
                    // Each action is disposed and the list cleared under the lock, so no action is
                    // added while they are disposed.
                    lock (_syncRoot)
                    {
                        if (_actions != null)
                        {
                            foreach (var vpActionItem in _actions)
                            {
                                vpActionItem.Dispose();
                            }
                            _actions.Clear();
                        }
                    }
                }

                // Clearing both base slots also clears ConsistencyMemberAsIdentifier and
                // ConsistencyEngineAsMessageContext.
                Identifier = null;
                ConsistencyEngineAsMessageContext = null;
            }
            finally
            {
                // The base dispose runs in finally, even when an action's Dispose throws.
                base.Dispose();
            }
        }
        #endregion

        public DateTime? ConsistencyRepairStartTime { get; set; }

        /// <summary>
        /// True when this entry or one of its direct sub items is an error; deeper levels are not
        /// inspected.
        /// </summary>
        public bool ContainsError()
        {
            if (ErrorType.ErrorType != EVPErrorTypes.Error)
                return SubItems.Any(x => x.ErrorType.ErrorType == EVPErrorTypes.Error);
            return true;
        }

        public bool ContainsWarning()
        {
            if (ErrorType.ErrorType != EVPErrorTypes.Warning)
                return SubItems.Any(x => x.ErrorType.ErrorType == EVPErrorTypes.Warning);
            return true;
        }

        public bool ContainsActionMember(IVPConsistencyMember member)
        {
            // Uses reference equality and recurses only through sub items that are
            // VPConsistencyMessageOutput.
            return ConsistencyActionMember == member ||
                   SubItems.OfType<VPConsistencyMessageOutput>().Any(sub => sub.ContainsActionMember(member));
        }

        private void SetMessage(EVPConsistencyMessageCodes msgCode)
        {
            ErrorCode = (int) msgCode;
            ConsistencyMessageType = EVPConsistencyMessageType.Valid;
            // When the code has no text, the fallback is a localized "unknown error number" line
            // with the code's enum name formatted into it.
            var text = Langloader.GetText(ErrorCode, string.Format(Langloader.GetText(100035026, "@Unbekannte Fehlernummer. {0}"), msgCode));
            Message = text;
        }

        private void SetMessage(IList<string> msgBuffer)
        {
            // A null or empty list leaves the message unchanged.
            if (msgBuffer == null || msgBuffer.Count <= 0)
                return;

            // Example: for "A" and "B", Message becomes "A" and MessageDetail becomes "A",
            // newline, "B", newline, because every line, the first included, is appended with
            // AppendLine.
            Message = msgBuffer[0];

            var sb = new StringBuilder();
            foreach (var s in msgBuffer)
            {
                sb.AppendLine(s);
            }

            MessageDetail = sb.ToString();
        }

        public override IEnumerable<IVPActionItem> Actions
        {
            get
            {
                lock (_syncRoot)
                {
                    // Returns a sorted copy taken under the lock, so callers can enumerate it
                    // while other threads add actions; OrderBy is stable, so equal sequences keep
                    // their insertion order.
                    return _actions.OrderBy(act => act.Sequence).ToList();
                }
            }
        }

        public override IEnumerable<IVPOutputEntry> SubItems
        {
            get
            {
                lock (_syncRoot)
                {
                    return _subMessages.OrderBy(msg => msg.Sequence).ToList();
                }
            }
        }

        public override void Flush()
        {
            // Sends this entry to the consistency output controller instead of the base default.
            Flush(SVPOutputControllerIds.S7ConsistencyController);
        }

        public override void RemoveOutput(Expression<Func<IVPOutputEntry, bool>> criteria)
        {
            // Does nothing when that controller is not registered.
            if (OutputManager.Controllers.ContainsKey(SVPOutputControllerIds.S7ConsistencyController))
                OutputManager.Controllers[SVPOutputControllerIds.S7ConsistencyController].ClearOutput(criteria);
        }

        public override IVPErrorType ErrorType
        {
            get
            {
                // Rebuilt from Type on each read, so a value given to the setter is not what the
                // getter returns.
                var errorType = OutputManager.CreateErrorType(Type);
                if (errorType != null)
                {
                    switch (Type)
                    {
                        case EVPErrorTypes.Error:
                            errorType.ImageSource = "/Pelnolia.Icons;component/Environment/Consistency_Error_16.png";
                            break;
                        case EVPErrorTypes.Warning:
                            errorType.ImageSource = "/Pelnolia.Icons;component/Environment/Consistency_Warning_16.png";
                            break;
                        case EVPErrorTypes.Information:
                        case EVPErrorTypes.None:
                            // Information and None share the OK icon; any other type keeps
                            // whatever CreateErrorType set.
                            errorType.ImageSource = "/Pelnolia.Icons;component/Environment/Consistency_OK_16.png";
                            break;

                    }
                }
                return errorType;
            }
            set { base.ErrorType = value; }
        }

        public EVPConsistencyMessageType ConsistencyMessageType { get; set; }

        public string ProjectName 
        {
            get { return Project == null ? string.Empty : Project.Name; }
        }

        public string ConsitencyEngineName { get; set; }

        public IVPConsistencyMessageAction CreateAction(EVPActionTypes actionType, Func<EVPActionTypes, IVPConsistencyOutputEntry, bool> action)
        {
            var act = new VPConsistencyMessageAction(actionType, action);

            lock (_syncRoot)
            {
                // The action is stored under the lock and returned so the caller can set it up
                // further.
                _actions.Add(act);
            }

            return act;
        }

        public void AddSubMessage(IVPConsistencyOutputEntry subMessage)
        {
            if (subMessage == null)
                return;

            lock (_syncRoot)
            {
                // Null and already present sub-messages are ignored, so each is kept once.
                if (_subMessages.Contains(subMessage))
                    return;

                _subMessages.Add(subMessage);
            }
        }
    }
}
