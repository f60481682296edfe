/*
 * Periodic timer whose handler runs in a loop started through VPThreadProvider rather than on a UI
 * thread: Start launches the loop, which sleeps Interval (1 second unless changed) and then calls
 * the handler, and Stop cancels it, taking effect after the current sleep. Exceptions from the
 * handler are stored in LastError and the loop keeps running.
 */
using System;
using System.Threading;
using Pelnolia.VPSystem.VPManagement;

namespace Pelnolia.Diagnostic.Server.Adapter
{
    public class VPNoneUiTimer: IVPMultiThreaded
    {
        private CancellationTokenSource _cancellationTokenSource;
        private readonly Action _tickHandler;
        public TimeSpan Interval { private get; set; }
        public Exception LastError { get; private set; }

        /// <summary>
        /// Konstruktor
        /// </summary>
        /// <param name="tickHandler">Methode der Anwendung, welche periodisch aufgerufen werden soll.</param>
        public VPNoneUiTimer(Action tickHandler)
        {
            _tickHandler = tickHandler;
            Interval = TimeSpan.FromSeconds(1);
        }

        private void OnWork(CancellationToken cancellation)
        {
            // Linked token: the loop ends when either Stop or the token passed in by the thread
            // provider cancels.
            CancellationTokenSource source = CancellationTokenSource.CreateLinkedTokenSource(_cancellationTokenSource.Token, cancellation);
            while (!source.Token.IsCancellationRequested)
            {
                try
                {
                    Thread.Sleep(Interval);
                    // Checked again after sleeping, so a Stop during the sleep suppresses that
                    // tick.
                    if (!source.Token.IsCancellationRequested)
                    {
                        _tickHandler?.Invoke();
                    }
                }
                catch (OperationCanceledException ex)
                {
                    LastError = ex;
                }
                catch (Exception exception)
                {
                    LastError = exception;
                }
            }            
        }

        public void Start()
        {
            // A new loop starts only when none was started or the last one was cancelled, so
            // repeated Start calls while running add no second loop.
            if (_cancellationTokenSource?.IsCancellationRequested ?? true)
            {
                _cancellationTokenSource = new CancellationTokenSource();
                VPThreadProvider.Instance.StartLongRunTaskObserved(OnWork);
            }
        }

        public void Stop()
        {
            _cancellationTokenSource?.Cancel();
        }
    }
}
