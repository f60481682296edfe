/*
 * Lazily creates one shared language manager for this EtherCAT UI and names
 * VPLanguageManager.Instance as its parent.
 */
using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPManagement.Language;

namespace Pelnolia.Fieldbus.VPEtherCAT.UI.Languages
{
    public class VPEtherCATLanguageManager : VPNotificateLanguageManager
    {
        static readonly object Objectlock = new object();

        static volatile VPEtherCATLanguageManager _instance;

        public static new VPEtherCATLanguageManager Instance
        {
            get
            {
                // Double-checked locking: the volatile field and the second null check under the
                // lock keep concurrent first callers from creating two instances.
                if (_instance == null)
                {
                    lock (Objectlock)
                    {
                        if (_instance == null)
                            _instance = new VPEtherCATLanguageManager();
                    }
                }
                return _instance;
            }
        }

        protected override IVPLanguageManager Parent
        {
            get { return VPLanguageManager.Instance; }
        }
    }
}
