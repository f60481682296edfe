/*
 * Runs one background loop per engine that takes queued consistency members from a blocking queue
 * and checks each one on its own long-running task, with a semaphore capping how many checks run
 * at once. A member queued while it is still waiting is dropped, and a member queued while it is
 * being checked is marked and queued again once that check ends and a delay passes. StartEngine
 * creates the token source and semaphore and starts RunEngine, and StopEngine cancels them.
 * Subclasses supply OnInitialize, which runs on the first start only, OnReStartEngine for later
 * starts, and OnCheckConsistency for the check itself.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using Pelnolia.VPSystem.VPManagement.Language;
using Pelnolia.VPSystem.VPManagement.Logging;

namespace Pelnolia.VPSystem.VPManagement.Consistency
{
	public abstract class VPConsistencyEngineBase : IVPConsistencyEngine
	{
		/// <summary>
		/// Static, so starting, stopping and initializing are serialized across all engine
		/// instances, not just this one.
		/// </summary>
		private static readonly object SyncLook = new object();

		protected IVPConsistencyEngineContext Context;

		public Guid Id { get; protected set; }

		public abstract string Name { get; }

		/// <summary>
		/// True from StartEngine until StopEngine, because only those two methods set or clear the
		/// token source.
		/// </summary>
		public virtual bool IsRunning => _cancellationTokenSource != null;

		/// <summary>
		/// Gives CancellationToken.None while the engine is stopped.
		/// </summary>
		CancellationToken IVPConsistencyEngine.CancellationToken => _cancellationTokenSource?.Token ?? CancellationToken.None;

		/// <summary>
		/// Initial count of the semaphore, which is the most checks that can run at the same time.
		/// </summary>
		private readonly int _maxThreads;
		private bool _isInitialized;
		private CancellationTokenSource _cancellationTokenSource;
		// The thread-safe collection that holds to be processed IVPConsistencyMembers
		private readonly BlockingCollection<IVPConsistencyMember> _consistencyMembersToCheck;
		// That means all from the _consistencyMembersToCheck
		private readonly ConcurrentDictionary<IVPConsistencyMember, bool> _consistencyMembersToCheckDictionary;
		// For faster member access
		private readonly ConcurrentDictionary<IVPConsistencyMember, bool> _activeConsistencyMembers;
		// To check to add to _consistencyMembersToCheck again
		private readonly ConcurrentDictionary<IVPConsistencyMember, bool> _consistencyMembersToQueue;
		/// <summary>
		/// Created anew on each start; running checks keep a reference to the one they took their
		/// slot from.
		/// </summary>
		private SemaphoreSlim _semaphoreSlim;
		/// <summary>
		/// Used both as the wait before the next check after SuspendEngine and as the wait before a
		/// member is queued again.
		/// </summary>
		private readonly TimeSpan _delayForDuplicatesCheck;
		/// <summary>
		/// Set by SuspendEngine and reset by the loop after one wait, so a suspend delays only the
		/// next check.
		/// </summary>
		private bool _isSuspendedDelay;

		protected VPConsistencyEngineBase(Guid id, IVPConsistencyEngineContext context, int maxThreads, TimeSpan delayForDuplicatesCheck)
		{
			if (context == null)
			{
				throw new ArgumentNullException(nameof(context));
			}

			Id = id;
			Context = context;
			_maxThreads = maxThreads;
			_delayForDuplicatesCheck = delayForDuplicatesCheck;
			_consistencyMembersToCheck = new BlockingCollection<IVPConsistencyMember>();
			_consistencyMembersToCheckDictionary = new ConcurrentDictionary<IVPConsistencyMember, bool>();
			_activeConsistencyMembers = new ConcurrentDictionary<IVPConsistencyMember, bool>();
			_consistencyMembersToQueue = new ConcurrentDictionary<IVPConsistencyMember, bool>();
		}

		#region Implementation of IVPConsistencyEngine
		public virtual void StartEngine()
		{
			lock (SyncLook)
			{
				try
				{
					if (IsRunning)
					{
						return;
					}
					
					// The token source must be assigned before the task starts, so IsRunning is
					// already true when RunEngine runs.
					_cancellationTokenSource = new CancellationTokenSource();
					_semaphoreSlim = new SemaphoreSlim(_maxThreads);
					VPThreadProvider.Instance.StartLongRunTaskObserved(RunEngine, _cancellationTokenSource);
					var msg = string.Format(VPGlobalLanguageManager.Instance.GetText(5000105, "The consistency engine <{0}> started."), Id);
					VPLoggingFunctions.Debug(this, msg);
				}
				catch(Exception)
				{
					var errorMsg = string.Format(
						VPGlobalLanguageManager.Instance.GetText(5000106, "The consistency engine <{0}> could not be started."), Id);
					VPLoggingFunctions.Error(this, errorMsg);
				}
			}
		}

		public virtual void StopEngine()
		{
			lock (SyncLook)
			{
				try
				{
					if (!IsRunning)
					{
						return;
					}

					// RunEngine holds the token of this source, so cancelling it still ends the
					// loop after the field is cleared; the next StartEngine builds a new source.
					_cancellationTokenSource.Cancel();
					_cancellationTokenSource = null;
					var msg = string.Format(VPGlobalLanguageManager.Instance.GetText(5000107, "The consistency engine <{0}> stopped."), Id);
					VPLoggingFunctions.Debug(this, msg);
				}
				catch (Exception)
				{
					var errorMsg = string.Format(
						VPGlobalLanguageManager.Instance.GetText(5000108, "The consistency engine <{0}> could not be stopped."),
						Id);
					VPLoggingFunctions.Error(this, errorMsg);
				}
			}
		}

		public virtual void QueueConsistencyCheck(IVPConsistencyMember consistencyMember)
		{
			AddConsistencyMember(consistencyMember);
		}

		public void SuspendEngine()
		{
			_isSuspendedDelay = true;
		}

		private void RunEngine(CancellationToken cancellationToken)
		{
			// The first run calls OnInitialize; later runs after a stop and restart call
			// OnReStartEngine instead.
			if (!_isInitialized)
			{
				Initialize();
			}
			else
			{
				OnReStartEngine();
			}

			while (!cancellationToken.IsCancellationRequested)
			{
				var nextConsistencyMember = GetNextConsistencyMember(cancellationToken);
				// A null result means the take was cancelled or failed, so the loop goes back to
				// test the token.
				if (nextConsistencyMember == null)
				{
					continue;
				}

				try
				{
					// Blocks until a check slot is free; with a limit of 4, a fifth member waits
					// here until a running check releases its slot.
					_semaphoreSlim.Wait(cancellationToken);
					if (_isSuspendedDelay)
					{
						// WaitOne returns early when the token is cancelled, so a stop does not
						// have to wait out the full delay.
						cancellationToken.WaitHandle.WaitOne(_delayForDuplicatesCheck);
					}
				}
				catch (OperationCanceledException)
				{
					// On cancellation the member already taken from the queue is dropped, not put
					// back, and its bookkeeping entries are removed.
					_activeConsistencyMembers.TryRemove(nextConsistencyMember, out _);
					_consistencyMembersToQueue.TryRemove(nextConsistencyMember, out _);
					return;
				}
				finally
				{
					// Runs on both success and cancellation, so the suspend flag never outlives
					// one pass.
					_isSuspendedDelay = false;
				}

				CheckConsistency(nextConsistencyMember, cancellationToken);
			}
		}

		private void Initialize()
		{
			// Checked again under the lock so OnInitialize runs once per instance; the flag is set
			// only after it returns, so a throwing OnInitialize is tried again on the next start.
			lock (SyncLook)
			{
				if (_isInitialized)
				{
					return;
				}

				OnInitialize();
				_isInitialized = true;
			}
		}

		private void CheckConsistency(IVPConsistencyMember consistencyMember, CancellationToken cancellationToken)
		{
			// Prevent capturing _semaphoreSlim by Task
			var semaphore = _semaphoreSlim;

			// The check runs on a separate task, so the loop can hand out the next member while up
			// to the semaphore limit run at once.
			VPThreadProvider.Instance.StartLongRunTask(ct =>
			{
				try
				{
					if (!ct.IsCancellationRequested)
					{
						OnCheckConsistency(consistencyMember, ct);
					}

					// The task returns true when the check completes and false when it threw; the
					// exception is logged and not rethrown.
					return true;
				}
				catch (Exception e)
				{
					VPLoggingFunctions.Error(this, e);
				}
				finally
				{
					// The slot is released and the active mark removed before CheckMembersToQueue,
					// so the re-add there is not treated as a member still being checked.
					semaphore.Release();
					_activeConsistencyMembers.TryRemove(consistencyMember, out _);

					CheckMembersToQueue(consistencyMember, ct);
				}

				return false;
			}, cancellationToken);
		}

		/// <summary>
		/// Example: member M is queued twice while being checked; the first request marks M here,
		/// the second returns early in AddConsistencyMember, and after the check M is queued once
		/// after the delay.
		/// </summary>
		private void CheckMembersToQueue(IVPConsistencyMember consistencyMember, CancellationToken cancellationToken)
		{
			if (_consistencyMembersToQueue.ContainsKey(consistencyMember))
			{
				try
				{
					if (!cancellationToken.IsCancellationRequested)
					{
						// This delay runs on the check's own task after its semaphore slot has
						// already been released.
						cancellationToken.WaitHandle.WaitOne(_delayForDuplicatesCheck);
					}
				}
				catch (OperationCanceledException) { } // OK
				// The mark must be removed before AddConsistencyMember, which would otherwise
				// return early on seeing it.
				_consistencyMembersToQueue.TryRemove(consistencyMember, out _);

				if (!cancellationToken.IsCancellationRequested)
				{
					AddConsistencyMember(consistencyMember);
				}
			}
		}

		/// <summary>
		/// Decides between dropping a request, marking it for a later re-queue, or putting it in
		/// the queue.
		/// </summary>
		private void AddConsistencyMember(IVPConsistencyMember consistencyMember)
		{
			if (consistencyMember == null)
			{
				return;
			}

			if (_consistencyMembersToQueue.ContainsKey(consistencyMember))
			{// Member is queued to be checked again
				return;
			}

			if (_activeConsistencyMembers.ContainsKey(consistencyMember))
			{// Member is proccessing atm
				_consistencyMembersToQueue.TryAdd(consistencyMember, true);
				return;
			}

			// BlockingCollection has no lookup, so this dictionary's atomic TryAdd is what keeps a
			// member in the queue at most once.
			if (_consistencyMembersToCheckDictionary.TryAdd(consistencyMember, true))
			{
				_consistencyMembersToCheck.TryAdd(consistencyMember);
			}
		}

		private IVPConsistencyMember GetNextConsistencyMember(CancellationToken cancellationToken)
		{
			try
			{
				// A timeout of -1 waits with no limit, until a member arrives or the token is
				// cancelled, which throws OperationCanceledException.
				if (_consistencyMembersToCheck.TryTake(out var member, -1, cancellationToken))
				{
					// The member is marked active before it leaves the pending dictionary, so a
					// request arriving in between is either ignored as a duplicate or marked for a
					// re-queue.
					_activeConsistencyMembers.TryAdd(member, true);
					_consistencyMembersToCheckDictionary.TryRemove(member, out _);

					return member;
				}
			}
			catch (OperationCanceledException)
			{
				// OK, task was be cancelled
			}
			catch (ArgumentNullException)
			{
				// Better than check whether the token is cancelled or not
			}

			return null;
		}

		#region Abstract Methods
		protected abstract void OnInitialize();

		protected abstract void OnCheckConsistency(IVPConsistencyMember consistencyMember, CancellationToken token);
		#endregion


		/// <summary>
		/// Hook for a restart after a stop; the default does nothing and it runs on the engine's
		/// background task.
		/// </summary>
		protected virtual void OnReStartEngine() { }

		#endregion

		#region Implementation of IDisposable
		public void Dispose()
		{
			OnDispose();
		}

		protected virtual void OnDispose()
		{
			try
			{
				// Stops the loop first so it is cancelled before the collections and semaphore it
				// uses are cleared and disposed.
				StopEngine();

				_activeConsistencyMembers?.Clear();
				_consistencyMembersToCheck?.Dispose();
				_consistencyMembersToCheckDictionary?.Clear();
				_consistencyMembersToQueue?.Clear();
				_semaphoreSlim?.Dispose();

				Context = null;
			}
			finally
			{
				// Logged in finally, so it is written even when cleanup throws.
				VPLoggingFunctions.Write(this, $"Consistency engine [{Id}] task closed..", VPLogCategory.Debug);
			}
		}
		#endregion
	}
}
