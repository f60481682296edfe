/*
 * Lazily creates a single language manager for system-wide texts on top of the notifying base
 * class. That base subscribes to language changes and loads the dictionary for the active language
 * when the instance is constructed. Ids outside this manager's MinId–MaxId range are handed on to
 * the main VPLanguageManager through Parent.
 */
using System;
using System.Runtime.CompilerServices;
using Pelnolia.VPSystem.VPManagement.Logging;

namespace Pelnolia.VPSystem.VPManagement.Language
{
    /// <summary>
    /// provides language management access for systemwide settings. Uses singleton instance pattern.
    /// </summary>
    public class VPSystemLanguageManager : VPNotificateLanguageManager
    {
        #region Singleton
        
        private static volatile VPSystemLanguageManager _instance;
        private static readonly object Objectlock = new Object();

        public static VPSystemLanguageManager Instance{
            get{
                // Double-checked locking: the volatile field plus the second null check inside the
                // lock keep concurrent first calls from constructing two instances.
                if (_instance == null){
                    lock (Objectlock){
                        if (_instance == null){
                            _instance = new VPSystemLanguageManager();
                        }
                    }
                }
                return _instance;
            }
        }
        #endregion
        
        #region Protected Properties

        protected override IVPLanguageManager Parent
        {
            // The base indexer and GetText forward out-of-range ids to this parent.
            get { return VPLanguageManager.Instance; }
        }

        #endregion
    }
}
