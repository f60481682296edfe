/*
 * Keeps a shared list of command executers behind one read/write lock. Add and Remove take the
 * write lock, and readers take the read lock. Readers get a copied list of the non-null entries,
 * so callers can enumerate it after the lock is released. The command view flattens the Commands
 * of every executer in that copy.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPManagement.CommandManagement;

namespace Pelnolia.VPSystem.VPCommandImpl
{
    public class VPCommandExecutorCollection
    {
        public bool IgnoreCheckEmptyRegisteredCommands { get; set; }

        private readonly VPCriticalSection _readWriteLock = new VPCriticalSection(LockRecursionPolicy.NoRecursion);
        /// <summary>
        /// Accepts nulls and duplicates; nulls are filtered out only when the list is read.
        /// </summary>
        private readonly IList<IVPCommandExecuter> _items = new List<IVPCommandExecuter>();

        public void Add(IVPCommandExecuter commandExecutor)
        {
            _readWriteLock.EnterWriteLock();
            try
            {
                _items.Add(commandExecutor);
            }
            finally { _readWriteLock.ExitWriteLock(); }
        }

        public void Remove(IVPCommandExecuter commandExecutor)
        {
            _readWriteLock.EnterWriteLock();
            try
            {
                if (_items.Contains(commandExecutor))
                {
                    // List.Remove drops only the first matching entry, so an executer added twice
                    // is still present once.
                    _items.Remove(commandExecutor);
                }
            }
            finally { _readWriteLock.ExitWriteLock(); }
        }

        /// <summary>
        /// Return all not null items on thread safe read lock 
        /// </summary>
        /// <returns> A list of registered commands</returns>
        public IEnumerable<IVPCommandExecuter> GetNonNullItems()
        {
            _readWriteLock.EnterReadLock();
            try
            {
                // ToList copies the entries while the lock is held; returning the lazy Where would
                // enumerate the list after the read lock is released.
                return _items.Where(e => e != null).ToList();
            }
            finally { _readWriteLock.ExitReadLock(); }
        }

        public IEnumerable<IVPCommand> GetUnionExecuterCommands()
        {
            // Each executer's Commands are read outside the lock, and commands shared by several
            // executers appear once per executer.
            return GetNonNullItems().SelectMany(executer => executer.Commands);
        }

        public void CheckEmptyRegisteredCommands()
        {
            _readWriteLock.EnterReadLock();
            try
            {
                if (_items.Count == 0)
                {
                }

            }
            finally
            {
                _readWriteLock.ExitReadLock();
            }
        }
    }
}
