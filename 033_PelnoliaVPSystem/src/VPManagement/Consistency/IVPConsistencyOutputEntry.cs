/*
 * An output entry for a consistency message. It records the project, engine name, path, message
 * kind, error type and sequence, and links to the engine context and member it came from.
 * AddSubMessage nests further entries under it. ContainsError, ContainsWarning and
 * ContainsActionMember answer questions about the entry. CreateAction builds a message action from
 * an action type and a callback, and RemoveOutput deletes output entries matching an expression.
 */
using System;
using System.Collections.Concurrent;
using System.Linq.Expressions;
using Pelnolia.VPSystem.VPManagement.OutputManagement;
using Pelnolia.VPSystem.VPTypes.Enumeration;

namespace Pelnolia.VPSystem.VPManagement.Consistency
{
    public interface IVPConsistencyOutputEntry : IVPOutputEntry
    {
        #region Properties

        string ProjectName { get; }
        string ConsitencyEngineName { get; set; }
        string Path { get; set; }
        /// <summary>
        /// This is a flags value, so one entry can carry several kinds at once, for example
        /// CompileRequired | CompileError.
        /// </summary>
        EVPConsistencyMessageType ConsistencyMessageType { get; set; }
        EVPErrorTypes Type { get; set; }
        Int32 Sequence { get; set; }
        IVPConsistencyEngineContext ConsistencyEngineAsMessageContext { get; set; }
        IVPConsistencyMember ConsistencyMemberAsIdentifier { get; set; }

        int CurrentActionSequence { get; set; }
        IVPConsistencyMember ConsistencyActionMember { get; }

        #endregion

        #region Public Methods

        /// <summary>
        /// The callback takes an action type and an output entry and returns a bool, the same shape
        /// as IVPConsistencyProvider.CallbackConsistencyAction.
        /// </summary>
        IVPConsistencyMessageAction CreateAction(EVPActionTypes actionType, Func<EVPActionTypes, IVPConsistencyOutputEntry, Boolean> action);
        void AddSubMessage(IVPConsistencyOutputEntry subMessage);
        void Flush();
        void Dispose();
        /// <summary>
        /// This value is nullable, so an entry can have no repair start time.
        /// </summary>
        DateTime? ConsistencyRepairStartTime { get; set; }

        /// <summary>
        /// Determines whether [contains error].
        /// </summary>
        /// <returns>bool.</returns>
        bool ContainsError();

        /// <summary>
        /// Determines whether [contains warning].
        /// </summary>
        /// <returns>bool.</returns>
        bool ContainsWarning();

        /// <summary>
        /// Contains action member.
        /// </summary>
        /// <param name="member">The member.</param>
        /// <returns>bool.</returns>

        bool ContainsActionMember(IVPConsistencyMember member);

        /// <summary>
        /// Removes the output.
        /// </summary>
        /// <param name="criteria">The criteria.</param>
        void RemoveOutput(Expression<Func<IVPOutputEntry, Boolean>> criteria);
        #endregion Public Methods
    }
}
