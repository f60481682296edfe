/*
 * Pumps the current thread's dispatcher queue once, in the manner of DoEvents, for foreground
 * threads only. Pumping is throttled to once per 20 ms per thread and guarded against reentry on
 * the same thread.
 */
using System.Collections.Generic;
using System.Windows.Threading;
using System.Threading;
using System;

namespace Pelnolia.VPSystem.VPManagement
{
    public class VPBackgroundThreadingDispatcher
    {
        private static readonly HashSet<Thread> RecursionProtection = new HashSet<Thread>();

        /// <summary>
        /// Thread-static, so each thread starts at DateTime.MinValue and its first call always
        /// pumps.
        /// </summary>
        [ThreadStatic]
        private static DateTime _nextDispatchTime;

        [Obsolete("If you are using this method, you are probably doing something wrong.")]
        public static void DoEvents()
        {
            if (Thread.CurrentThread.IsBackground || VPBackgroundThreadingDispatcher.RecursionProtection.Contains(Thread.CurrentThread))
            {
                return;
            }

            try 
	        {
                VPBackgroundThreadingDispatcher.RecursionProtection.Add(Thread.CurrentThread);

                // Throttle: only run this method every 20 ms per thread
                DateTime now = DateTime.Now;
                if (now < _nextDispatchTime)
                    return;
                _nextDispatchTime = now.AddMilliseconds(20d);

                DispatcherFrame frame = new DispatcherFrame();

                // This Background item runs after higher-priority queued work and ends the frame,
                // so PushFrame returns once that work is done.
                Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background, (Action)(() => { frame.Continue = false; }));

                Dispatcher.PushFrame(frame);
	        }
	        finally
	        {
                // Also runs after the throttled early return, so the thread is never left marked.
                VPBackgroundThreadingDispatcher.RecursionProtection.Remove(Thread.CurrentThread);
	        }
        }

        public static bool IsCurrentThreadBackground()
        {
            return Thread.CurrentThread.IsBackground;
        }
    }
}
