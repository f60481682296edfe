using System;
using System.Threading;
using System.Threading.Tasks;

namespace Pelnolia.VPSystem.VPManagement
{
    /// <summary>
    /// Starts and tracks background tasks. The Attached variants are for the default thread pool
    /// with references to the current context. The LongRun variants always start a new thread
    /// outside the task pool. The Observed variants pass a CancellationToken to the work, so it can
    /// stop when cancellation is signalled. Only tokens registered through
    /// RegisterCancellationTokenSource can be cancelled through
    /// SignalCancelOnRegisteredCancellationToken. StartRepetitiveTaskAsync runs an action every
    /// interval until its source is cancelled, with an optional initial delay. Its
    /// continueOnCapturedContext parameter selects whether work resumes on the captured context,
    /// for example the UI thread. It defaults to false.
    /// </summary>
    public interface IVPThreadProvider
    {
        /// <summary>
        /// Creates the cancellation token source.
        /// </summary>
        /// <returns>CancellationTokenSource</returns>
        CancellationTokenSource CreateCancellationTokenSource();

        /// <summary>
        /// Signals the cancel on registered cancellation token.
        /// </summary>
        bool SignalCancelOnRegisteredCancellationToken();

        /// <summary>
        /// Registers the cancellation token source.
        /// </summary>
        /// <param name="task">The task.</param>
        /// <param name="cancellation">The cancellation.</param>
        void RegisterCancellationTokenSource(Task task, CancellationTokenSource cancellation);

        /// <summary>
        /// Starts the task execute.
        /// </summary>
        /// <param name="methodPointer">The method pointer.</param>
        /// <returns>True/False</returns>
        Task StartTask(ThreadStart methodPointer);

        /// <summary>
        /// Starts the task execute.
        /// </summary>
        /// <typeparam name="TR">The type of the tr.</typeparam>
        /// <typeparam name="TP">The type of the tp.</typeparam>
        /// <param name="methodPointer">The method pointer.</param>
        /// <param name="param">The param.</param>
        /// <returns>True/False</returns>
        Task<TR> StartTask<TR, TP>(Func<TP, TR> methodPointer, TP param);

        /// <summary>
        /// Starts the task execute.
        /// </summary>
        /// <typeparam name="TR">The type of result</typeparam>
        /// <typeparam name="TP1">The first type of params</typeparam>
        /// <typeparam name="TP2">The second type of params</typeparam>
        /// <param name="methodPointer">The method pointer.</param>
        /// <param name="param1">The first parma.</param>
        /// <param name="param2">The second param.</param>
        /// <returns>True/False</returns>
        Task<TR> StartTask<TR, TP1, TP2>(Func<TP1, TP2, TR> methodPointer, TP1 param1, TP2 param2);

        /// <summary>
        /// Starts the attached task execute.
        /// This is e.g the method for the default thread pool with references to the current context.
        /// </summary>
        /// <param name="methodPointer">The method pointer.</param>
        /// <returns>True/False</returns>
        Task StartAttachedTask(ThreadStart methodPointer);

        /// <summary>
        /// Starts the task execute.
        /// </summary>
        /// <typeparam name="TR">The type of the tr.</typeparam>
        /// <typeparam name="TP">The type of the tp.</typeparam>
        /// <param name="methodPointer">The method pointer.</param>
        /// <param name="param">The param.</param>
        /// <returns>True/False</returns>
        Task<TR> StartAttachedTask<TR, TP>(Func<TP, TR> methodPointer, TP param);

        /// <summary>
        /// Starts the task execute.
        /// </summary>
        /// <typeparam name="TR">The type of result</typeparam>
        /// <typeparam name="TP1">The first type of params</typeparam>
        /// <typeparam name="TP2">The second type of params</typeparam>
        /// <param name="methodPointer">The method pointer.</param>
        /// <param name="param1">The first parma.</param>
        /// <param name="param2">The second param.</param>
        /// <returns>True/False</returns>
        Task<TR> StartAttachedTask<TR, TP1, TP2>(Func<TP1, TP2, TR> methodPointer, TP1 param1, TP2 param2);

        /// <summary>
        /// Starts the task execute.
        /// This method always start a new thread outside from the task pool.
        /// </summary>
        /// <param name="methodPointer">The method pointer.</param>
        /// <returns>True/False</returns>
        Task StartLongRunTask(ThreadStart methodPointer);


        /// <summary>
        /// Starts the task execute.
        /// This method always start a new thread outside from the task pool.
        /// </summary>
        /// <typeparam name="TR">The type of the tr.</typeparam>
        /// <typeparam name="TP">The type of the tp.</typeparam>
        /// <param name="methodPointer">The method pointer.</param>
        /// <param name="param">The param.</param>
        /// <returns>True/False</returns>
        Task<TR> StartLongRunTask<TR, TP>(Func<TP, TR> methodPointer, TP param);

        /// <summary>
        /// Starts the attached task execute.
        /// This method always start a new thread outside from the task pool.
        /// </summary>
        /// <param name="methodPointer">The method pointer.</param>
        /// <returns>True/False</returns>
        Task StartAttachedLongRunTask(ThreadStart methodPointer);

        /// <summary>
        /// Starts the task execute.
        /// This method always start a new thread outside from the task pool.
        /// </summary>
        /// <typeparam name="TR">The type of the tr.</typeparam>
        /// <typeparam name="TP">The type of the tp.</typeparam>
        /// <param name="methodPointer">The method pointer.</param>
        /// <param name="param">The param.</param>
        /// <returns>True/False</returns>
        Task<TR> StartAttachedLongRunTask<TR, TP>(Func<TP, TR> methodPointer, TP param);

        /// <summary>
        /// Starts the task execute.
        /// This method always start a new thread outside from the task pool.
        /// </summary>
        /// <typeparam name="TR">The type of result</typeparam>
        /// <typeparam name="TP1">The first type of params</typeparam>
        /// <typeparam name="TP2">The second type of params</typeparam>
        /// <param name="methodPointer">The method pointer.</param>
        /// <param name="param1">The first parma.</param>
        /// <param name="param2">The second param.</param>
        /// <returns>True/False</returns>
        Task<TR> StartAttachedLongRunTask<TR, TP1, TP2>(Func<TP1, TP2, TR> methodPointer, TP1 param1, TP2 param2);

        /// <summary>
        /// Starts the task execute.
        /// </summary>
        /// <param name="methodPointer">The method pointer.</param>
        /// <returns>True/False</returns>
        Task StartTaskObserved(Action<CancellationToken> methodPointer);

        /// <summary>
        /// Starts the task execute.
        /// </summary>
        /// <typeparam name="TR">The type of the tr.</typeparam>
        /// <typeparam name="TP">The type of the tp.</typeparam>
        /// <param name="methodPointer">The method pointer.</param>
        /// <param name="param">The param.</param>
        /// <returns>True/False</returns>
        Task<TR> StartTaskObserved<TR, TP>(Func<TP, CancellationToken, TR> methodPointer, TP param);

        /// <summary>
        /// Starts the attached task execute.
        /// </summary>
        /// <param name="methodPointer">The method pointer.</param>
        /// <param name="cancellation">The cancellation.</param>
        /// <returns>True/False</returns>
        Task StartAttachedTaskObserved(Action<CancellationToken> methodPointer, CancellationTokenSource cancellation);

        /// <summary>
        /// Starts the repetitive task async.
        /// </summary>
        /// <param name="action">the method pointer of the task.</param>
        /// <param name="interval">The interval between each tasks.</param>
        /// <param name="initialDelay">If set, this is the init value of the delay before to start the task.</param>
        /// <param name="cancellationTokenSource">The cancellation token source.</param>
        /// <param name="continueOnCapturedContext">if set to <c>true</c> [continue on captured context].</param>
        Task StartRepetitiveTaskAsync(Action<CancellationToken> action, TimeSpan interval, CancellationTokenSource cancellationTokenSource, TimeSpan? initialDelay = null,
            bool continueOnCapturedContext = false);

        /// <summary>
        /// Starts the repetitive task async.
        /// </summary>
        /// <param name="action">the method pointer of the task.</param>
        /// <param name="initialDelay">If set, this is the init value of the delay before to start the task.</param>
        /// <param name="interval">The interval between each tasks.</param>
        /// <param name="cancellationTokenSource">The cancellation token source.</param>
        /// <param name="continueOnCapturedContext">if set to <c>true</c> [continue on captured context].</param>
        Task StartRepetitiveTaskAsync(Action<CancellationTokenSource> action, TimeSpan interval, CancellationTokenSource cancellationTokenSource, TimeSpan? initialDelay = null,
            bool continueOnCapturedContext = false);

        /// <summary>
        /// Starts the attached task execute.
        /// </summary>
        /// <param name="methodPointer">The method pointer.</param>
        /// <returns>True/False</returns>
        Task StartAttachedTaskObserved(Action<CancellationToken> methodPointer);

        /// <summary>
        /// Starts the attached task execute.
        /// </summary>
        /// <typeparam name="TR">The type of the tr.</typeparam>
        /// <typeparam name="TP">The type of the tp.</typeparam>
        /// <param name="methodPointer">The method pointer.</param>
        /// <param name="param">The param.</param>
        /// <returns>True/False</returns>
        Task<TR> StartAttachedTaskObserved<TR, TP>(Func<TP, CancellationToken, TR> methodPointer, TP param);

        /// <summary>
        /// Starts the attached task execute.
        /// </summary>
        /// <typeparam name="TR">The type of result</typeparam>
        /// <typeparam name="TP1">The first type of params</typeparam>
        /// <typeparam name="TP2">The second type of params</typeparam>
        /// <param name="methodPointer">The method pointer.</param>
        /// <param name="param1">The first parma.</param>
        /// <param name="param2">The second param.</param>
        /// <returns>True/False</returns>
        Task<TR> StartAttachedTaskObserved<TR, TP1, TP2>(Func<TP1, TP2, CancellationToken, TR> methodPointer, TP1 param1, TP2 param2);

        /// <summary>
        /// Starts the task execute.
        /// </summary>
        /// <param name="methodPointer">The method pointer.</param>
        /// <returns>True/False</returns>
        Task StartLongRunTaskObserved(Action<CancellationToken> methodPointer);

        /// <summary>
        /// Starts the task execute.
        /// </summary>
        /// <typeparam name="TR">The type of the tr.</typeparam>
        /// <typeparam name="TP">The type of the tp.</typeparam>
        /// <param name="methodPointer">The method pointer.</param>
        /// <param name="param">The param.</param>
        /// <returns>True/False</returns>
        Task<TR> StartLongRunTaskObserved<TR, TP>(Func<TP, CancellationToken, TR> methodPointer, TP param);


        /// <summary>
        /// Starts the task execute.
        /// </summary>
        /// <param name="methodPointer">The method pointer.</param>
        /// <returns>True/False</returns>
        Task StartLongRunTaskObserved(Action<CancellationToken> methodPointer, CancellationTokenSource cancellationTokenSource);

        /// <summary>
        /// Starts the attached task execute.
        /// </summary>
        /// <param name="methodPointer">The method pointer.</param>
        /// <param name="cancellation">The cancellation.</param>
        /// <returns>True/False</returns>
        Task StartAttachedLongRunTaskObserved(Action<CancellationToken> methodPointer, CancellationTokenSource cancellation);

        /// <summary>
        /// Starts the attached task execute.
        /// </summary>
        /// <param name="methodPointer">The method pointer.</param>
        /// <returns>True/False</returns>
        Task StartAttachedLongRunTaskObserved(Action<CancellationToken> methodPointer);

        /// <summary>
        /// Starts the attached task execute.
        /// </summary>
        /// <typeparam name="TR">The type of the tr.</typeparam>
        /// <typeparam name="TP">The type of the tp.</typeparam>
        /// <param name="methodPointer">The method pointer.</param>
        /// <param name="param">The param.</param>
        /// <returns>True/False</returns>
        Task<TR> StartAttachedLongRunTaskObserved<TR, TP>(Func<TP, CancellationToken, TR> methodPointer, TP param);

        /// <summary>
        /// Starts the attached task execute.
        /// </summary>
        /// <typeparam name="TR">The type of result</typeparam>
        /// <typeparam name="TP1">The first type of params</typeparam>
        /// <typeparam name="TP2">The second type of params</typeparam>
        /// <param name="methodPointer">The method pointer.</param>
        /// <param name="param1">The first parma.</param>
        /// <param name="param2">The second param.</param>
        /// <returns>True/False</returns>
        Task<TR> StartAttachedLongRunTaskObserved<TR, TP1, TP2>(Func<TP1, TP2, CancellationToken, TR> methodPointer, TP1 param1, TP2 param2);
    }
}
