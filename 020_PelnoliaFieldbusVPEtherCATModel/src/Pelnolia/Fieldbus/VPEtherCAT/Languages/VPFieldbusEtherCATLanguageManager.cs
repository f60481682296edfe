/*
 * Supplies one lazily created, process-wide language manager for the EtherCAT plugin, which names
 * the system language manager as its parent.
 */
using System;
using Pelnolia.VPSystem.VPManagement.Language;

namespace Pelnolia.Fieldbus.VPEtherCAT.Languages
{
    public class VPFieldbusEtherCATLanguageManager : VPNotificateLanguageManager
    {
        private static volatile VPFieldbusEtherCATLanguageManager _instance;
        private static readonly object Objectlock = new Object();

        public static VPFieldbusEtherCATLanguageManager Instance
        {
            get
            {
                // Once the volatile field is set, readers skip the lock; the second null check
                // inside the lock keeps two racing threads from both creating an instance.
                if (_instance != null) return _instance;
                lock (Objectlock)
                {
                    if (_instance == null)
                        _instance = new VPFieldbusEtherCATLanguageManager();
                }
                return _instance;
            }
        }

        protected override IVPLanguageManager Parent => VPLanguageManager.Instance;
    }
}
