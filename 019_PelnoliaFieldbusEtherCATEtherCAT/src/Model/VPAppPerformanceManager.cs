/*
 * Measures how long the application takes to start. OnStart starts a stopwatch and records each
 * assembly loaded into the current AppDomain together with its load time, and OnStartEnd stops the
 * stopwatch. Each method runs only once, guarded by its own flag, and both are reached through the
 * shared static Instance. OnStart must run first, because the load handler and the stop both
 * depend on the list and stopwatch it creates.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using EcResources.Logger;

namespace Pelnolia.Fieldbus.EtherCAT.EtherCATManager.Model
{
    /// <summary>
    /// Pairs a loaded assembly with the local time at which the AssemblyLoad event reported it.
    /// </summary>
    internal class VPAssemblyInfo
    {
        public DateTime Time { get; set; }

        public Assembly Assembly { get; set; }
    }

    /// <summary>
    /// Klasse zur überwachung der Performance beim Start.
    /// </summary>
    internal class VPAppPerformanceManager
    {
        private bool _isFirstTime = true;

        private bool _isLastTime = true;

        private List<VPAssemblyInfo> _loadedAssemblies;

        private Stopwatch _startWatch;
        public static VPAppPerformanceManager Instance = new VPAppPerformanceManager();

        /// <summary>
        /// Bei App Start.
        /// </summary>
        internal void OnStart()
        {
            if (!_isFirstTime)
                return;
            _isFirstTime = false;
            // The list is created before subscribing, because the handler adds to it on every
            // later load.
            _loadedAssemblies = new List<VPAssemblyInfo>();
            _startWatch = new Stopwatch();
            _startWatch.Start();
            AppDomain.CurrentDomain.AssemblyLoad += OnCurrentDomainAssemblyLoad;
        }

        /// <summary>
        /// Am Ende des App Starts.
        /// </summary>
        internal void OnStartEnd()
        {
            // Repeated calls, such as one from every window activation, return here after the
            // first.
            if (!_isLastTime)
                return;
            _isLastTime = false;

            try
            {
                _startWatch.Stop();
                var t = _startWatch.ElapsedMilliseconds;
                var c = _startWatch.ElapsedTicks;
                var s = string.Format("Startup-Time: {0} ms, {1} Ticks", t, c);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Wenn ein Assembly geladen wird.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void OnCurrentDomainAssemblyLoad(object sender, AssemblyLoadEventArgs args)
        {
            _loadedAssemblies.Add(new VPAssemblyInfo {Assembly = args.LoadedAssembly, Time = DateTime.Now});
        }

        internal void OutputLoadedAssemblies()
        {
            if (_loadedAssemblies != null)
            {
                foreach (var item in _loadedAssemblies)
                { 
                }
            }
        }
    }
}
