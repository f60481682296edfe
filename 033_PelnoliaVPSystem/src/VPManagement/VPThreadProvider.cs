/*
 * Starts delegates on the thread pool through Task.Factory and Task.Run, in plain,
 * parent-attached, long-running and cancellable variants, behind one lazily created shared
 * instance. Each non-repetitive start method runs its delegate inside a private helper that
 * catches and discards any exception, so a value-returning task then finishes with default(TR).
 * The observed variants pair each task with a CancellationTokenSource and record the pair in
 * Observing. SignalCancelOnRegisteredCancellationToken later drains that dictionary, cancels the
 * unfinished tasks, waits up to 30 seconds, logs what is left and disposes every drained source.
 * Constructing the instance also subscribes to TaskScheduler.UnobservedTaskException, so faults
 * nobody awaited are logged instead of escalated.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Pelnolia.VPSystem.VPException;
using Pelnolia.VPSystem.VPManagement.Language;
using Pelnolia.VPSystem.VPManagement.Logging;
using Pelnolia.VPSystem.VPTypes.Enumeration;

#pragma warning disable 4014
namespace Pelnolia.VPSystem.VPManagement
{
    /// <summary>
    /// The constructor is protected, so outside code reaches the provider through Instance, while a
    /// subclass could still create more instances, each adding its own unobserved-exception
    /// handler.
    /// </summary>
    public class VPThreadProvider : IVPThreadProvider
    {
        /// <summary>
        /// Creates the provider on first read; Lazy&lt;T&gt; in its default thread-safe mode runs
        /// the constructor, and so the event subscription, once even under concurrent first access.
        /// </summary>
        public static IVPThreadProvider Instance => LazyInstance.Value;
        private static readonly Lazy<IVPThreadProvider> LazyInstance = new Lazy<IVPThreadProvider>(() => new VPThreadProvider());
        /// <summary>
        /// Maps each registered CancellationTokenSource to the task it controls. Keys compare by
        /// reference, so one source can track only one task at a time, and
        /// SignalCancelOnRegisteredCancellationToken empties the map rather than only reading it.
        /// </summary>
        public ConcurrentDictionary<CancellationTokenSource, Task> Observing { get; }
        protected VPThreadProvider()
        {
            this.Observing = new ConcurrentDictionary<CancellationTokenSource, Task>();

            // This class holds no matching unsubscription, so the static event keeps the instance
            // reachable for the life of the process.
            TaskScheduler.UnobservedTaskException += OnTaskSchedulerOnUnobservedTaskException;
        }

        /// <summary>
        /// Returns a new, independent source on every call; after the observed start methods
        /// register it, SignalCancelOnRegisteredCancellationToken is where it gets disposed.
        /// </summary>
        public CancellationTokenSource CreateCancellationTokenSource()
        {
            return new CancellationTokenSource();
        }

        /// <summary>
        /// Cancels and waits out every task registered so far, then disposes their sources; it
        /// returns true whether the tasks finished, faulted or were still running after the
        /// timeout.
        /// </summary>
        public bool SignalCancelOnRegisteredCancellationToken()
        {
            // Snapshotting and then clearing means registrations made while this method runs land
            // in the fresh dictionary and are neither cancelled nor disposed by this pass.
            var observing = Observing.ToList();
            Observing.Clear();

            // Only tasks not yet in a final state are cancelled and waited on; for example, of
            // three entries with status RanToCompletion, Running and WaitingToRun, just the last
            // two stay in this list.
            var cancelableObserving =
                observing.Where(
                    kv =>
                        kv.Value.Status != TaskStatus.Canceled &&
                        kv.Value.Status != TaskStatus.Faulted &&
                        kv.Value.Status != TaskStatus.RanToCompletion)
                    .ToList();

            // A task that has not begun running ends as Canceled without running its delegate,
            // while a delegate that is already running only stops if it checks the token itself.
            cancelableObserving.ForEach(t => t.Key.Cancel());

            try
            {
                // Blocks the caller for at most 30000 ms; on timeout WaitAll returns false without
                // throwing and the still-running tasks are reported in the finally block. If all
                // finish in time and any ended Canceled or Faulted, WaitAll throws the
                // AggregateException handled below. An empty array returns at once.
                Task.WaitAll(cancelableObserving.Select(kv => kv.Value).ToArray(), 30000);
            }
            catch (AggregateException ex)
            {
                // Each inner exception is logged on its own: a cancellation at Information level
                // with the task's status, anything else with its type name and message and no Type
                // set.
                foreach (var innerException in ex.InnerExceptions)
                {
                    var cancelException = innerException as TaskCanceledException;
                    if (cancelException != null)
                    {
                        new VPSystemException(cancelException.Task, "::SignalCancelOnRegisteredCancellationToken",
                            string.Format(VPSystemLanguageManager.Instance.GetText(100101106, "@A task (Id: {0}) is canceled."),
                                cancelException.Task.Status)) { Type = EVPErrorTypes.Information }.Flush();
                    }
                    else
                    {
                        new VPSystemException(innerException.Source, "::SignalCancelOnRegisteredCancellationToken",
                            string.Format(VPSystemLanguageManager.Instance.GetText(100101107, "@A task is canceled with exception {0} - {1}."), innerException.GetType().Name, innerException.Message)).Flush();
                    }
                }
            }
            finally
            {
                // Runs whether or not WaitAll threw; any task still in a non-final state here,
                // such as after the 30-second timeout, is logged at Information level and left
                // running.
                foreach (var task in cancelableObserving.Select(kv => kv.Value))
                {
                    switch (task.Status)
                    {
                        case TaskStatus.Created:
                        case TaskStatus.WaitingForActivation:
                        case TaskStatus.WaitingToRun:
                        case TaskStatus.Running:
                        case TaskStatus.WaitingForChildrenToComplete:
                            new VPSystemException(task, "::SignalCancelOnRegisteredCancellationToken",
                                string.Format(VPSystemLanguageManager.Instance.GetText(100101108, "@A task is continue running with state {0}."), task.Status)) { Type = EVPErrorTypes.Information }.Flush();
                            break;
                    }
                }
                // Disposes every drained source, including those of finished tasks and those a
                // caller passed in, so a caller must not use such a source afterwards; its Token
                // property then throws ObjectDisposedException.
                observing.ForEach(kv => kv.Key.Dispose());
            }

            return true;
        }

        /// <summary>
        /// Null arguments are ignored without logging. TryAdd fails only when this source is
        /// already a key; for example, passing one caller-supplied source to two
        /// StartLongRunTaskObserved calls starts both tasks on the shared token, but the second is
        /// logged as not added and is not tracked.
        /// </summary>
        public void RegisterCancellationTokenSource(Task task, CancellationTokenSource cancellation)
        {
            if (cancellation == null || task == null)
                return;

            // The catch only logs, so a failed registration never stops the already started task
            // and never reaches the caller.
            try
            {
                if (!Observing.TryAdd(cancellation, task))
                {
                    new VPSystemException(task, "::RegisterCancellationTokenSource", string.Format(VPSystemLanguageManager.Instance.GetText(100101109, "@Add the task (Id: {0}) to observe list is failed."), task.Id)).Flush();
                }
            }
            catch (Exception ex)
            {
                new VPSystemException(ex.Source, "::RegisterCancellationTokenSource",
                    string.Format(VPSystemLanguageManager.Instance.GetText(100101110, "@Add the task to observe list is failed with exception {0} - {1}."), ex.GetType().Name, ex.Message)).Flush();
            }
        }

        /// <summary>
        /// No token is linked, so this task cannot be cancelled through this class, and with no
        /// scheduler given the factory uses TaskScheduler.Current. A null delegate returns null
        /// rather than a task, so callers must check before awaiting.
        /// </summary>
        public Task StartTask(ThreadStart methodPointer)
        {
            if (methodPointer == null)
                return null;

            return Task.Factory.StartNew(() => StartThreadInstance(methodPointer), TaskCreationOptions.PreferFairness);
        }

        /// <summary>
        /// Resolves to the (object, TP) helper, which casts methodPointer back to Func&lt;TP,
        /// TR&gt;; the task yields the delegate's result, or default(TR), such as 0 for int, if it
        /// throws.
        /// </summary>
        public Task<TR> StartTask<TR, TP>(Func<TP, TR> methodPointer, TP param)
        {
            if (methodPointer == null)
                return null;

            return Task<TR>.Factory.StartNew(() => StartThreadInstance<TR, TP>(methodPointer, param), TaskCreationOptions.PreferFairness);
        }

        /// <summary>
        /// Two-argument form of the one-parameter starter; a throwing delegate yields default(TR),
        /// such as null for a reference type.
        /// </summary>
        public Task<TR> StartTask<TR, TP1, TP2>(Func<TP1, TP2, TR> methodPointer, TP1 param1, TP2 param2)
        {
            if (methodPointer == null)
                return null;

            return Task<TR>.Factory.StartNew(() => StartThreadInstance<TR, TP1, TP2>(methodPointer, param1, param2), TaskCreationOptions.PreferFairness);
        }

        /// <summary>
        /// AttachedToParent makes the new task a child of the task currently running, if any, so
        /// that parent does not complete until this one ends; a parent created with
        /// DenyChildAttach, such as one from StartLongRunTask or Task.Run, ignores the attachment.
        /// </summary>
        public Task StartAttachedTask(ThreadStart methodPointer)
        {
            if (methodPointer == null)
                return null;

            return Task.Factory.StartNew(() => StartThreadInstance(methodPointer), TaskCreationOptions.AttachedToParent);
        }

        /// <summary>
        /// Task.Factory is the non-generic factory here, so the generic StartNew overload infers TR
        /// from the lambda and still returns Task&lt;TR&gt;.
        /// </summary>
        public Task<TR> StartAttachedTask<TR, TP>(Func<TP, TR> methodPointer, TP param)
        {
            if (methodPointer == null)
                return null;

            return Task.Factory.StartNew(() => StartThreadInstance<TR, TP>(methodPointer, param), TaskCreationOptions.AttachedToParent);
        }

        /// <summary>
        /// Two-argument counterpart of the attached form; child-task and default(TR) behaviour
        /// match the overloads above.
        /// </summary>
        public Task<TR> StartAttachedTask<TR, TP1, TP2>(Func<TP1, TP2, TR> methodPointer, TP1 param1, TP2 param2)
        {
            if (methodPointer == null)
                return null;

            return Task.Factory.StartNew(() => StartThreadInstance<TR, TP1, TP2>(methodPointer, param1, param2), TaskCreationOptions.AttachedToParent);
        }

        /// <summary>
        /// LongRunning hints the default scheduler to give the delegate its own thread instead of a
        /// pool thread, and DenyChildAttach keeps tasks started inside it with AttachedToParent
        /// from becoming its children, so it completes when its own delegate returns.
        /// </summary>
        public Task StartLongRunTask(ThreadStart methodPointer)
        {
            if (methodPointer == null)
                return null;

            // default(CancellationToken) can never be cancelled, and the explicit
            // TaskScheduler.Default keeps this task off any custom current scheduler.
            return Task.Factory.StartNew(() => StartThreadInstance(methodPointer), default(CancellationToken), TaskCreationOptions.DenyChildAttach | TaskCreationOptions.LongRunning, TaskScheduler.Default);
        }

        public Task<TR> StartLongRunTask<TR, TP>(Func<TP, TR> methodPointer, TP param)
        {
            if (methodPointer == null)
                return null;

            return Task<TR>.Factory.StartNew(() => StartThreadInstance<TR, TP>(methodPointer, param), default(CancellationToken), TaskCreationOptions.DenyChildAttach | TaskCreationOptions.LongRunning, TaskScheduler.Default);
        }

        /// <summary>
        /// Combines the dedicated-thread hint with attachment to the current parent task; unlike
        /// StartLongRunTask it does not deny children of its own.
        /// </summary>
        public Task StartAttachedLongRunTask(ThreadStart methodPointer)
        {
            if (methodPointer == null)
                return null;

            return Task.Factory.StartNew(() => StartThreadInstance(methodPointer), default(CancellationToken), TaskCreationOptions.LongRunning | TaskCreationOptions.AttachedToParent, TaskScheduler.Default);
        }

        public Task<TR> StartAttachedLongRunTask<TR, TP>(Func<TP, TR> methodPointer, TP param)
        {
            if (methodPointer == null)
                return null;

            return Task.Factory.StartNew(() => StartThreadInstance<TR, TP>(methodPointer, param), default(CancellationToken), TaskCreationOptions.LongRunning | TaskCreationOptions.AttachedToParent, TaskScheduler.Default);
        }

        public Task<TR> StartAttachedLongRunTask<TR, TP1, TP2>(Func<TP1, TP2, TR> methodPointer, TP1 param1, TP2 param2)
        {
            if (methodPointer == null)
                return null;

            return Task.Factory.StartNew(() => StartThreadInstance<TR, TP1, TP2>(methodPointer, param1, param2), default(CancellationToken), TaskCreationOptions.LongRunning | TaskCreationOptions.AttachedToParent, TaskScheduler.Default);
        }

        /// <summary>
        /// Shared body for the ThreadStart starters: it runs the delegate and swallows any
        /// exception, so a throwing delegate still leaves its task RanToCompletion and nothing from
        /// it reaches UnobservedTaskException.
        /// </summary>
        private static void StartThreadInstance(ThreadStart innerMethod)
        {
            if (innerMethod == null)
                return;

            try
            {
                innerMethod();
            }
            catch (Exception)
            {
                // ignored
            }
        }

        /// <summary>
        /// Takes the delegate as object and recovers it with an as-cast; a mismatched or null
        /// delegate is not run and default(TR) is returned, the same value a throwing delegate
        /// produces, so the result alone cannot tell these cases apart.
        /// </summary>
        private static TR StartThreadInstance<TR, TP>(object innerMethod, TP param)
        {
            var method = innerMethod as Func<TP, TR>;
            if (method != null)
            {
                try
                {
                    return method(param);
                }
                catch (Exception)
                {
                    // ignored
                }
            }

            return default(TR);
        }

        /// <summary>
        /// Two-parameter version of the cast-and-call helper, with the same default(TR) fallback.
        /// </summary>
        private static TR StartThreadInstance<TR, TP1, TP2>(object innerMethod, TP1 param1, TP2 param2)
        {
            var method = innerMethod as Func<TP1, TP2, TR>;
            if (method != null)
            {
                try
                {
                    return method(param1, param2);
                }
                catch (Exception)
                {
                    // ignored
                }
            }

            return default(TR);
        }

        /// <summary>
        /// Helper for the observed void starters; the token lets the delegate poll for
        /// cancellation, but an OperationCanceledException it throws is swallowed here too, so such
        /// a task ends RanToCompletion rather than Canceled.
        /// </summary>
        private static void StartThreadInstance(Action<CancellationToken> innerMethod, CancellationToken token)
        {
            if (innerMethod == null)
                return;

            try
            {
                innerMethod(token);
            }
            catch (Exception)
            {
                // ignored
            }
        }

        /// <summary>
        /// Token-aware one-parameter helper: a null delegate or any exception, including a
        /// cancellation exception, yields default(TR).
        /// </summary>
        private static TR StartThreadInstance<TR, TP>(
            Func<TP, CancellationToken, TR> innerMethod, TP param, CancellationToken token)
        {
            if (innerMethod == null)
                return default(TR);

            try
            {
                return innerMethod(param, token);
            }
            catch (Exception)
            {
                // ignored
            }

            return default(TR);
        }

        private static TR StartThreadInstance<TR, TP1, TP2>(Func<TP1, TP2, CancellationToken, TR> innerMethod, TP1 param1, TP2 param2, CancellationToken token)
        {
            if (innerMethod == null)
                return default(TR);

            try
            {
                return innerMethod(param1, param2, token);
            }
            catch (Exception)
            {
                // ignored
            }

            return default(TR);
        }

        /// <summary>
        /// Creates its own source, starts the task with that token, then registers the pair. The
        /// task can finish before registration; it then stays in Observing until
        /// SignalCancelOnRegisteredCancellationToken drains it, which skips it by status but still
        /// disposes its source.
        /// </summary>
        public Task StartTaskObserved(Action<CancellationToken> methodPointer)
        {
            if (methodPointer == null)
                return null;

            var cancellation = this.CreateCancellationTokenSource();
            // Passing the token to StartNew as well lets a cancel issued before the delegate
            // starts mark the task Canceled without running it.
            var task = Task.Factory.StartNew(() => StartThreadInstance(methodPointer, cancellation.Token), cancellation.Token, TaskCreationOptions.PreferFairness, TaskScheduler.Default);
            this.RegisterCancellationTokenSource(task, cancellation);

            return task;
        }

        /// <summary>
        /// Generic counterpart; the Task&lt;TR&gt; result is default(TR) when the delegate throws,
        /// including when it throws on seeing cancellation.
        /// </summary>
        public Task<TR> StartTaskObserved<TR, TP>(Func<TP, CancellationToken, TR> methodPointer, TP param)
        {
            if (methodPointer == null)
                return null;

            var cancellation = this.CreateCancellationTokenSource();
            var task = Task<TR>.Factory.StartNew(() => StartThreadInstance(methodPointer, param, cancellation.Token), cancellation.Token, TaskCreationOptions.PreferFairness, TaskScheduler.Default);
            this.RegisterCancellationTokenSource(task, cancellation);

            return task;
        }

        /// <summary>
        /// Uses the caller's source instead of creating one, so several tasks can share one token,
        /// but only the first registration of that source is tracked, and
        /// SignalCancelOnRegisteredCancellationToken will dispose it.
        /// </summary>
        public Task StartAttachedTaskObserved(Action<CancellationToken> methodPointer, CancellationTokenSource cancellation)
        {
            if (cancellation == null || methodPointer == null)
                return null;

            var task = Task.Factory.StartNew(() => StartThreadInstance(methodPointer, cancellation.Token), cancellation.Token, TaskCreationOptions.AttachedToParent, TaskScheduler.Default);
            this.RegisterCancellationTokenSource(task, cancellation);

            return task;
        }

        /// <summary>
        /// Repeats the action with a pause between runs until the source is cancelled; a null
        /// source makes the returned task fault with NullReferenceException, since it is
        /// dereferenced inside the try but that exception type is not caught.
        /// </summary>
        public async Task StartRepetitiveTaskAsync(Action<CancellationToken> action,
            TimeSpan interval, CancellationTokenSource cancellationTokenSource, TimeSpan? initialDelay = null, bool continueOnCapturedContext = false)
        {
            try
            {
                // The optional first delay is cancellable; cancelling during it throws
                // TaskCanceledException, caught below, so the action never runs.
                if (initialDelay != null)
                    await Task.Delay(initialDelay.Value, cancellationTokenSource.Token).ConfigureAwait(continueOnCapturedContext);

                while (!cancellationTokenSource.IsCancellationRequested)
                {
                    // The action runs on a pool thread and is awaited, so runs never overlap and
                    // the interval counts from the end of one run; a 2 s action with a 5 s
                    // interval starts runs about 7 s apart. Any exception from the action other
                    // than the two caught types ends the loop and faults the returned task.
                    await Task.Run(() =>
                    {
                        action.Invoke(cancellationTokenSource.Token);
                    }).ConfigureAwait(continueOnCapturedContext);

                    // The recheck skips the wait when cancellation came during the action; a
                    // cancel during the wait surfaces as TaskCanceledException and ends the loop
                    // quietly.
                    if (!cancellationTokenSource.IsCancellationRequested)
                        await Task.Delay(interval, cancellationTokenSource.Token).ConfigureAwait(continueOnCapturedContext);
                }
            }
            catch (ObjectDisposedException)
            {
            }
            catch (TaskCanceledException)
            {

            }
        }

        /// <summary>
        /// Hands the source itself to the action, so the action can end the loop by calling Cancel
        /// on it.
        /// </summary>
        public async Task StartRepetitiveTaskAsync(Action<CancellationTokenSource> action,
            TimeSpan interval, CancellationTokenSource cancellationTokenSource, TimeSpan? initialDelay = null, bool continueOnCapturedContext = false)
        {
            try
            {
                if (initialDelay != null)
                    await Task.Delay(initialDelay.Value, cancellationTokenSource.Token).ConfigureAwait(continueOnCapturedContext);

                while (!cancellationTokenSource.IsCancellationRequested)
                {
                    await Task.Run(() =>
                    {
                        action.Invoke(cancellationTokenSource);
                    }).ConfigureAwait(continueOnCapturedContext);

                    // This delay takes no token, so a cancel issued during it is seen only when
                    // the while condition is tested after the full interval, up to 60 s late with
                    // a 60 s interval.
                    if (!cancellationTokenSource.IsCancellationRequested)
                        await Task.Delay(interval).ConfigureAwait(continueOnCapturedContext);
                }
            }
            catch (ObjectDisposedException)
            {
            }
            catch (TaskCanceledException)
            {
            }
        }

        /// <summary>
        /// Attached variant with its own registered source; the child relation follows the same
        /// rules as StartAttachedTask.
        /// </summary>
        public Task StartAttachedTaskObserved(Action<CancellationToken> methodPointer)
        {
            if (methodPointer == null)
                return null;

            var cancellation = this.CreateCancellationTokenSource();
            var task = Task.Factory.StartNew(() => StartThreadInstance(methodPointer, cancellation.Token), cancellation.Token, TaskCreationOptions.AttachedToParent, TaskScheduler.Default);
            this.RegisterCancellationTokenSource(task, cancellation);

            return task;
        }

        /// <summary>
        /// Generic attached variant; its own source is created and registered before the task is
        /// returned.
        /// </summary>
        public Task<TR> StartAttachedTaskObserved<TR, TP>(Func<TP, CancellationToken, TR> methodPointer, TP param)
        {
            if (methodPointer == null)
                return null;

            var cancellation = this.CreateCancellationTokenSource();
            var task = Task<TR>.Factory.StartNew(() => StartThreadInstance(methodPointer, param, cancellation.Token), cancellation.Token, TaskCreationOptions.AttachedToParent, TaskScheduler.Default);
            this.RegisterCancellationTokenSource(task, cancellation);

            return task;
        }

        /// <summary>
        /// Two-parameter attached variant; a throwing delegate yields default(TR) as in the other
        /// generic starters.
        /// </summary>
        public Task<TR> StartAttachedTaskObserved<TR, TP1, TP2>(Func<TP1, TP2, CancellationToken, TR> methodPointer, TP1 param1, TP2 param2)
        {
            if (methodPointer == null)
                return null;

            var cancellation = this.CreateCancellationTokenSource();
            var task = Task<TR>.Factory.StartNew(() => StartThreadInstance(methodPointer, param1, param2, cancellation.Token), cancellation.Token, TaskCreationOptions.AttachedToParent, TaskScheduler.Default);
            this.RegisterCancellationTokenSource(task, cancellation);

            return task;
        }

        /// <summary>
        /// LongRunning without DenyChildAttach, so tasks started inside with AttachedToParent
        /// become children of this one.
        /// </summary>
        public Task StartLongRunTaskObserved(Action<CancellationToken> methodPointer)
        {
            if (methodPointer == null)
                return null;

            var cancellation = this.CreateCancellationTokenSource();
            var task = Task.Factory.StartNew(() => StartThreadInstance(methodPointer, cancellation.Token), cancellation.Token,
                TaskCreationOptions.LongRunning, TaskScheduler.Default);
            this.RegisterCancellationTokenSource(task, cancellation);

            return task;
        }

        /// <summary>
        /// Uses the caller's source, so the caller can cancel directly, yet
        /// SignalCancelOnRegisteredCancellationToken disposes it along with the others.
        /// </summary>
        public Task StartLongRunTaskObserved(Action<CancellationToken> methodPointer, CancellationTokenSource cancellationTokenSource)
        {
            if (methodPointer == null || cancellationTokenSource == null)
                return null;

            var task = Task.Factory.StartNew(() => StartThreadInstance(methodPointer, cancellationTokenSource.Token),
                cancellationTokenSource.Token,
                TaskCreationOptions.LongRunning, TaskScheduler.Default);
            this.RegisterCancellationTokenSource(task, cancellationTokenSource);

            return task;
        }

        public Task<TR> StartLongRunTaskObserved<TR, TP>(Func<TP, CancellationToken, TR> methodPointer, TP param)
        {
            if (methodPointer == null)
                return null;

            var cancellation = this.CreateCancellationTokenSource();
            var task = Task<TR>.Factory.StartNew(() => StartThreadInstance(methodPointer, param, cancellation.Token), cancellation.Token,
                TaskCreationOptions.LongRunning, TaskScheduler.Default);
            this.RegisterCancellationTokenSource(task, cancellation);

            return task;
        }

        /// <summary>
        /// Attached long-running task on a caller-supplied source; a null source or delegate
        /// returns null and starts nothing.
        /// </summary>
        public Task StartAttachedLongRunTaskObserved(Action<CancellationToken> methodPointer,
            CancellationTokenSource cancellation)
        {
            if (cancellation == null || methodPointer == null)
                return null;

            var task = Task.Factory.StartNew(() => StartThreadInstance(methodPointer, cancellation.Token), cancellation.Token,
                TaskCreationOptions.LongRunning | TaskCreationOptions.AttachedToParent, TaskScheduler.Default);
            this.RegisterCancellationTokenSource(task, cancellation);

            return task;
        }

        /// <summary>
        /// Same as the overload above but with a source created and registered here.
        /// </summary>
        public Task StartAttachedLongRunTaskObserved(Action<CancellationToken> methodPointer)
        {
            if (methodPointer == null)
                return null;

            var cancellation = this.CreateCancellationTokenSource();
            var task = Task.Factory.StartNew(() => StartThreadInstance(methodPointer, cancellation.Token), cancellation.Token,
                TaskCreationOptions.LongRunning | TaskCreationOptions.AttachedToParent, TaskScheduler.Default);
            this.RegisterCancellationTokenSource(task, cancellation);

            return task;
        }

        /// <summary>
        /// Generic attached long-running variant; the result is default(TR) if the delegate throws.
        /// </summary>
        public Task<TR> StartAttachedLongRunTaskObserved<TR, TP>(Func<TP, CancellationToken, TR> methodPointer, TP param)
        {
            if (methodPointer == null)
                return null;

            var cancellation = this.CreateCancellationTokenSource();
            var task = Task<TR>.Factory.StartNew(() => StartThreadInstance(methodPointer, param, cancellation.Token), cancellation.Token,
                TaskCreationOptions.LongRunning | TaskCreationOptions.AttachedToParent, TaskScheduler.Default);
            this.RegisterCancellationTokenSource(task, cancellation);

            return task;
        }

        /// <summary>
        /// Two-parameter attached long-running variant with the same registration and default(TR)
        /// rules.
        /// </summary>
        public Task<TR> StartAttachedLongRunTaskObserved<TR, TP1, TP2>(Func<TP1, TP2, CancellationToken, TR> methodPointer, TP1 param1, TP2 param2)
        {
            if (methodPointer == null)
                return null;

            var cancellation = this.CreateCancellationTokenSource();
            var task = Task<TR>.Factory.StartNew(() => StartThreadInstance(methodPointer, param1, param2, cancellation.Token), cancellation.Token,
                TaskCreationOptions.LongRunning | TaskCreationOptions.AttachedToParent, TaskScheduler.Default);
            this.RegisterCancellationTokenSource(task, cancellation);

            return task;
        }

        /// <summary>
        /// Marking the exception observed first stops the runtime's unobserved-exception policy,
        /// which can end the process when configured to throw, from being applied. Handle calls the
        /// lambda once per inner exception, so an aggregate with 3 inner exceptions makes 3 Error
        /// calls with the same sender and arguments, and returning true marks each one handled so
        /// Handle does not rethrow.
        /// </summary>
        private void OnTaskSchedulerOnUnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs exceptionEventArgs)
        {
            exceptionEventArgs.SetObserved();
            exceptionEventArgs.Exception.Handle(ex =>
            {
                VPLoggingFunctions.Error(sender, exceptionEventArgs);
                return true;
            });
        }
    }
}
