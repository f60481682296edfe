/*
 * Creates one shared language manager for the subnet code, built on first use, and names the
 * global VPLanguageManager instance as its parent.
 */
using System;
using Pelnolia.VPSystem.VPManagement.Language;

namespace Pelnolia.Fieldbus.Base.Subnet.Language
{
    internal class VPFieldbusSubnetLanguageManager : VPNotificateLanguageManager
    {
        /// <summary>
        /// Volatile stops the unlocked first check from reading a stale cached value on another
        /// thread.
        /// </summary>
        private static volatile VPFieldbusSubnetLanguageManager _instance;
        private static readonly object Objectlock = new Object();

        public static VPFieldbusSubnetLanguageManager Instance
        {
            get
            {
                // Double-Checked Locking implementation of singleton pattern (See http://en.wikipedia.org/wiki/Double-checked_locking_pattern)
                if (_instance == null)
                {
                    lock (Objectlock)
                    {
                        // Rechecked under the lock because another thread may have created the
                        // instance while this one waited; without it, two instances could exist.
                        if (_instance == null)
                        {
                            _instance = new VPFieldbusSubnetLanguageManager();
                        }
                    }
                }

                return _instance;
            }
        }

        /// <summary>
        /// Evaluated on each access, so it always returns the current global instance.
        /// </summary>
        protected override IVPLanguageManager Parent => VPLanguageManager.Instance;

    }
}
