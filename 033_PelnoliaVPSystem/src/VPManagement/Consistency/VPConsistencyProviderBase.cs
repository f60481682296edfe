/*
 * Base for a provider that checks one owning consistency member against a list of validators and
 * hands that member to its engine for queued checks. Validators are taken from the cached
 * registry, so each validator type is one instance shared by all providers. CheckConsistency runs
 * each validator against the owner as long as the engine is running. QueueConsistencyCheck passes
 * the owner to the engine on a separate task.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelnolia.VPSystem.VPManagement.OutputManagement;
using Pelnolia.VPSystem.VPObjects;
using Pelnolia.VPSystem.VPTypes.Enumeration;

namespace Pelnolia.VPSystem.VPManagement.Consistency
{
    public abstract class VPConsistencyProviderBase : IVPConsistencyProvider
    {
        public abstract bool IsNewCodeTimestampNeeded { get; set; }

	    public abstract IVPConsistencyOutputEntry CreateConsistencyMessage(EVPErrorTypes type, string message,
		    EVPConsistencyMessageType msgType, bool createDefaultAction,
		    VPConsistencyJumpToDataItem consistencyJumpToDataItem = null);

	    public abstract void AddConsistencyMessage(IVPConsistencyOutputEntry subMessage);

        protected virtual IVPConsistencyMember Owner { get; }

        protected IVPConsistencyEngineContext ConsistencyEngineContext { get; set; }

        public virtual string ConsistencySourceName => ToString();

        public IVPConsistencyOutputEntry MessageOutputEntryInternal { get; protected set; }

        protected IList<IVPConsistencyValidator> ConsistencyValidators { get; private set; }

        public IVPConsistencyEngine ConsistencyEngine => ConsistencyEngineContext?.ConsistencyEngine;

        protected VPConsistencyProviderBase(IVPConsistencyMember owner, IVPConsistencyEngineContext consistencyEngineContext)
        {
            // The owner is required, but the engine context may be null.
            if(owner == null)
                throw new ArgumentNullException("owner");

            Owner = owner;
            ConsistencyEngineContext = consistencyEngineContext;
            ConsistencyValidators = new List<IVPConsistencyValidator>();
        }

        public virtual bool CheckConsistency()
        {
            var coresult = true;
            // Iterates a copy, so validators may be registered or unregistered during a run.
            foreach (var validator in ConsistencyValidators.ToList())
            {
                // Stops as soon as the engine is not running, returning the result so far; with no
                // context or engine, no validator runs and the result is true.
                if (ConsistencyEngineContext?.ConsistencyEngine?.IsRunning != true)
                    break;

                // &= does not short-circuit, so every validator runs even after one fails: results
                // true, false, true give false after three calls.
                coresult &= validator.CheckConsistency(Owner);
            }
            return coresult;
        }

        public virtual bool CallbackConsistencyAction(EVPActionTypes type, IVPConsistencyOutputEntry context)
        {
            // By default no action is handled.
            return false;
        }

        public void QueueConsistencyCheck()
        {
            
            if (ConsistencyEngineContext != null)
            {
                // The context is read inside the task, when it runs, not when it is scheduled.
                VPThreadProvider.Instance.StartTask(() =>
                {
                    ConsistencyEngineContext.ConsistencyEngine?.QueueConsistencyCheck(Owner);
                });
            }
        }

        protected void RegisterConsistencyValidator<T>() where T : IVPConsistencyValidator
        {
            // Registering the same type twice adds the same shared instance twice.
            ConsistencyValidators.Add(VPConsistencyValidatorRegistryCached.Instance.GetConsistencyValidator<T>());
        }

        protected void UnregisterConsistencyValidator<T>() where T : IVPConsistencyValidator
        {
            var validator = VPConsistencyValidatorRegistryCached.Instance.GetConsistencyValidator<T>();
            if (ConsistencyValidators.Contains(validator))
            {
                // Removes one occurrence of the shared instance.
                ConsistencyValidators.Remove(validator);
            }
        }

        public virtual void OnDispose()
        {
            ConsistencyValidators.Clear();
            // The list is dropped as well as cleared.
            ConsistencyValidators = null;
        }

        public void Dispose()
        {
            OnDispose();
        }
    }
}
