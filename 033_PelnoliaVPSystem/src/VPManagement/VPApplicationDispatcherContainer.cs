/*
 * Runs delegates on the WPF application's dispatcher thread from any caller, and calls them
 * directly when that is not possible. The BackgroundActionAsync overloads queue the delegate with
 * BeginInvoke and return at once. BackgroundAction and BackgroundFunc run the delegate inline when
 * the caller already owns the dispatcher, and otherwise block on Invoke; BackgroundFunc also hands
 * back the result. Every overload calls the delegate directly when Application.Current is null.
 * Its catch block also calls the delegate directly on a foreground thread, but rethrows on a
 * background one. WaitToUntilSignalSet polls a VPWaitFor while keeping the dispatcher's queue
 * moving, and SetApplicationCursor writes the main window's cursor.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace Pelnolia.VPSystem.VPManagement
{
    /// <summary>
    /// The class has no fields and reads Application.Current afresh on each call, so behaviour
    /// changes as soon as an application exists or goes away.
    /// </summary>
    public static class VPApplicationDispatcherContainer
    {
        /// <summary>
        /// Queues the action at Background priority and returns before it runs, so queued work at
        /// higher priority, such as input and rendering, is processed first. The caller gets no
        /// exception from the queued action.
        /// </summary>
        public static void BackgroundActionAsync(Action action)
        {
            // Without a WPF Application there is no dispatcher to queue on, so the action runs
            // synchronously on the caller's thread, for example in a console host.
            if (Application.Current == null)
            {
                action();
                return;
            }
            try
            {
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, action);
            }
            catch (Exception)
            {
                // If BeginInvoke throws, a foreground thread runs the action itself, while on a
                // background thread the exception is rethrown to the caller.
                if (!System.Threading.Thread.CurrentThread.IsBackground)
                {
                    action();
                }
                else
                    throw;
            }
        }

        /// <summary>
        /// Same as the overload above, but the caller picks the queue priority; even
        /// DispatcherPriority.Send only queues here, because BeginInvoke always posts the item.
        /// </summary>
        public static void BackgroundActionAsync(Action action, DispatcherPriority priority)
        {
            if (Application.Current == null)
            {
                action();
                return;
            }
            try
            {
                Application.Current.Dispatcher.BeginInvoke(priority, action);
            }
            catch (Exception)
            {
                if (!System.Threading.Thread.CurrentThread.IsBackground)
                {
                    action();
                }
                else
                    throw;
            }
        }

        /// <summary>
        /// The value of param at this call is what the action receives, though the contents of a
        /// reference-type param may still change before the queued call runs.
        /// </summary>
        public static void BackgroundActionAsync<T>(Action<T> action, T param)
        {
            if (Application.Current == null)
            {
                action(param);
                return;
            }
            try
            {
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, action, param);
            }
            catch (Exception)
            {
                if (!System.Threading.Thread.CurrentThread.IsBackground)
                {
                    action(param);
                }
                else
                    throw;
            }
        }

        public static void BackgroundActionAsync<TP1, TP2>(Action<TP1, TP2> action, TP1 p1, TP2 p2)
        {
            if (Application.Current == null)
            {
                action(p1, p2);
                return;
            }
            try
            {
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, action, p1, p2);
            }
            catch (Exception)
            {
                if (!System.Threading.Thread.CurrentThread.IsBackground)
                {
                    action(p1, p2);
                }
                else
                    throw;
            }
        }

        /// <summary>
        /// p1 is passed as BeginInvoke's single argument and p2 to p4 through its params array;
        /// they reach the action in the same order.
        /// </summary>
        public static void BackgroundActionAsync<TP1, TP2, TP3, TP4>(Action<TP1, TP2, TP3, TP4> action, TP1 p1, TP2 p2, TP3 p3, TP4 p4)
        {
            if (Application.Current == null)
            {
                action(p1, p2, p3, p4);
                return;
            }
            try
            {
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, action, p1, p2, p3, p4);
            }
            catch (Exception)
            {
                if (!System.Threading.Thread.CurrentThread.IsBackground)
                {
                    action(p1, p2, p3, p4);
                }
                else
                    throw;
            }
        }

        /// <summary>
        /// Defaults to Background priority, which the generic BackgroundAction overloads also use,
        /// since they take no priority parameter.
        /// </summary>
        public static void BackgroundAction(Action action)
        {
            BackgroundAction(action, DispatcherPriority.Background);
        }

        /// <summary>
        /// Returns only after the action has finished, so its side effects are visible to the
        /// caller on return.
        /// </summary>
        public static void BackgroundAction(Action action, DispatcherPriority priority)
        {
            if (Application.Current == null)
            {
                action();
                return;
            }
            try
            {
                // On the dispatcher's own thread the action runs inline at once, rather than
                // waiting behind queued work.
                if (Application.Current.Dispatcher.CheckAccess())
                {
                    action();
                }
                else
                {
                    // From another thread the caller blocks until the dispatcher reaches the item
                    // at the given priority. With Background, queued input and render work comes
                    // first, so a busy UI makes this wait longer. Exceptions thrown by the action
                    // propagate back through Invoke.
                    Application.Current.Dispatcher.Invoke(priority, action);
                }
            }
            catch (Exception)
            {
                // Catches any exception from the try block, including one the action throws
                // itself, whether inline or relayed by Invoke. A foreground thread then calls the
                // action directly, and a background thread rethrows.
                if (!System.Threading.Thread.CurrentThread.IsBackground)
                {
                    action();
                }
                else
                    throw;
            }
        }

        /// <summary>
        /// Same flow as BackgroundAction(Action, DispatcherPriority) with Background priority
        /// fixed; param reaches the action unchanged on every path.
        /// </summary>
        public static void BackgroundAction<T>(Action<T> action, T param)
        {
            if (Application.Current == null)
            {
                action(param);
                return;
            }
            try
            {
                if (Application.Current.Dispatcher.CheckAccess())
                {
                    action(param);
                }
                else
                {
                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, action, param);
                }
            }
            catch (Exception)
            {
                if (!System.Threading.Thread.CurrentThread.IsBackground)
                {
                    action(param);
                }
                else
                    throw;
            }
        }

        public static void BackgroundAction<TP1, TP2>(Action<TP1, TP2> action, TP1 p1, TP2 p2)
        {
            if (Application.Current == null)
            {
                action(p1, p2);
                return;
            }
            try
            {
                if (Application.Current.Dispatcher.CheckAccess())
                {
                    action(p1, p2);
                }
                else
                {
                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, action, p1, p2);
                }
            }
            catch (Exception)
            {
                if (!System.Threading.Thread.CurrentThread.IsBackground)
                {
                    action(p1, p2);
                }
                else
                    throw;
            }
        }

        public static void BackgroundAction<TP1, TP2, TP3>(Action<TP1, TP2, TP3> action, TP1 p1, TP2 p2, TP3 p3)
        {
            if (Application.Current == null)
            {
                action(p1, p2, p3);
                return;
            }
            try
            {
                if (Application.Current.Dispatcher.CheckAccess())
                {
                    action(p1, p2, p3);
                }
                else
                {
                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, action, p1, p2, p3);
                }
            }
            catch (Exception)
            {
                if (!System.Threading.Thread.CurrentThread.IsBackground)
                {
                    action(p1, p2, p3);
                }
                else
                    throw;
            }
        }

        public static void BackgroundAction<TP1, TP2, TP3, TP4>(Action<TP1, TP2, TP3, TP4> action, TP1 p1, TP2 p2, TP3 p3, TP4 p4)
        {
            if (Application.Current == null)
            {
                action(p1, p2, p3, p4);
                return;
            }
            try
            {
                if (Application.Current.Dispatcher.CheckAccess())
                {
                    action(p1, p2, p3, p4);
                }
                else
                {
                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, action, p1, p2, p3, p4);
                }
            }
            catch (Exception)
            {
                if (!System.Threading.Thread.CurrentThread.IsBackground)
                {
                    action(p1, p2, p3, p4);
                }
                else
                    throw;
            }
        }

        public static void BackgroundAction<TP1, TP2, TP3, TP4, TP5>(Action<TP1, TP2, TP3, TP4, TP5> action, TP1 p1, TP2 p2, TP3 p3, TP4 p4, TP5 p5)
        {
            if (Application.Current == null)
            {
                action(p1, p2, p3, p4, p5);
                return;
            }
            try
            {
                if (Application.Current.Dispatcher.CheckAccess())
                {
                    action(p1, p2, p3, p4, p5);
                }
                else
                {
                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, action, p1, p2, p3, p4, p5);
                }
            }
            catch (Exception)
            {
                if (!System.Threading.Thread.CurrentThread.IsBackground)
                {
                    action(p1, p2, p3, p4, p5);
                }
                else
                    throw;
            }
        }

        public static void BackgroundAction<TP1, TP2, TP3, TP4, TP5, TP6>(Action<TP1, TP2, TP3, TP4, TP5, TP6> action, TP1 p1, TP2 p2, TP3 p3, TP4 p4, TP5 p5, TP6 p6)
        {
            if (Application.Current == null)
            {
                action(p1, p2, p3, p4, p5, p6);
                return;
            }
            try
            {
                if (Application.Current.Dispatcher.CheckAccess())
                {
                    action(p1, p2, p3, p4, p5, p6);
                }
                else
                {
                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, action, p1, p2, p3, p4, p5, p6);
                }
            }
            catch (Exception)
            {
                if (!System.Threading.Thread.CurrentThread.IsBackground)
                {
                    action(p1, p2, p3, p4, p5, p6);
                }
                else
                    throw;
            }
        }

        /// <summary>
        /// Seven arguments is the widest action form here; p1 goes as Invoke's single argument and
        /// p2 to p7 through its params array, in order.
        /// </summary>
        public static void BackgroundAction<TP1, TP2, TP3, TP4, TP5, TP6, TP7>(Action<TP1, TP2, TP3, TP4, TP5, TP6, TP7> action, TP1 p1, TP2 p2, TP3 p3, TP4 p4, TP5 p5, TP6 p6, TP7 p7)
        {
            if (Application.Current == null)
            {
                action(p1, p2, p3, p4, p5, p6, p7);
                return;
            }
            try
            {
                if (Application.Current.Dispatcher.CheckAccess())
                {
                    action(p1, p2, p3, p4, p5, p6, p7);
                }
                else
                {
                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, action, p1, p2, p3, p4, p5, p6, p7);
                }
            }
            catch (Exception)
            {
                if (!System.Threading.Thread.CurrentThread.IsBackground)
                {
                    action(p1, p2, p3, p4, p5, p6, p7);
                }
                else
                    throw;
            }
        }

        /// <summary>
        /// Returns the function's value from whichever path runs it. Off the dispatcher thread,
        /// Invoke hands the result back as object.
        /// </summary>
        public static TR BackgroundFunc<TR>(Func<TR> func)
        {
            if (Application.Current == null)
            {
                return func();
            }
            try
            {
                if (Application.Current.Dispatcher.CheckAccess())
                {
                    return func();
                }
                else
                {
                    // Invoke blocks until func has run on the dispatcher thread. Its object result
                    // is cast or unboxed to TR, and an exception from func comes back through
                    // Invoke to the catch below.
                    return (TR)Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, func);
                }
            }
            catch (Exception)
            {
                // On a foreground thread the catch returns the result of a direct call; on a
                // background thread the exception is rethrown and nothing is returned.
                if (!System.Threading.Thread.CurrentThread.IsBackground)
                {
                    return func();
                }
                else
                    throw;
            }
        }

        public static TR BackgroundFunc<TP1, TR>(Func<TP1, TR> func, TP1 p1)
        {
            if (Application.Current == null)
            {
                return func(p1);
            }
            try
            {
                if (Application.Current.Dispatcher.CheckAccess())
                {
                    return func(p1);
                }
                else
                {
                    return (TR)Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, func, p1);
                }
            }
            catch (Exception)
            {
                if (!System.Threading.Thread.CurrentThread.IsBackground)
                {
                    return func(p1);
                }
                else
                    throw;
            }
        }

        /// <summary>
        /// p1 and p2 go to Invoke as its argument and params array, and reach func in that order.
        /// </summary>
        public static TR BackgroundFunc<TP1, TP2, TR>(Func<TP1, TP2, TR> func, TP1 p1, TP2 p2)
        {
            if (Application.Current == null)
            {
                return func(p1, p2);
            }
            try
            {
                if (Application.Current.Dispatcher.CheckAccess())
                {
                    return func(p1, p2);
                }
                else
                {
                    return (TR)Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, func, p1, p2);
                }
            }
            catch (Exception)
            {
                if (!System.Threading.Thread.CurrentThread.IsBackground)
                {
                    return func(p1, p2);
                }
                else
                    throw;
            }
        }

        /// <summary>
        /// Does nothing when there is no application or main window. Setting Cursor is a dependency
        /// property write, so it must run on the window's UI thread. Without a cursor the window's
        /// default cursor comes back.
        /// </summary>
        public static void SetApplicationCursor(Cursor cursor = null)
        {
            if (Application.Current == null || Application.Current.MainWindow == null)
            {
                return;
            }

            Application.Current.MainWindow.Cursor = cursor;
        }

        /// <summary>
        /// Blocks the caller until waiting reports IsDone, checking every 20 ms. A null waiting
        /// returns at once, and dispatcher shutdown ends the wait even though IsDone is still
        /// false.
        /// </summary>
        public static void WaitToUntilSignalSet(VPWaitFor waiting)
        {
            while (waiting != null && !waiting.IsDone)
            {
                // Without an application only the sleep runs, so the loop still ends once IsDone
                // turns true.
                if (Application.Current != null)
                {
                    if (Application.Current.Dispatcher.HasShutdownStarted || Application.Current.Dispatcher.HasShutdownFinished)
                    {
                        break;
                    }

                    // Invoking an empty delegate at Background priority makes the caller wait
                    // until the dispatcher has worked through higher-priority items queued before
                    // it, so the UI keeps processing while this loop waits.
                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, new System.Threading.ThreadStart(delegate { }));
                }

                // Each pass sleeps 20 ms and passes 20 to AddDuration. A wait that needs three
                // passes calls AddDuration three times, 60 in total, although real elapsed time
                // also includes the Invoke wait.
                System.Threading.Thread.Sleep(20);
                waiting.AddDuration(20);
            }
        }
    }
}
