using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPManagement.Language;

namespace Pelnolia.Controls.Language
{
    /// <summary>
    /// Lazily created singleton for the texts of the controls library; text lookups fall back to
    /// the shared language manager given as Parent.
    /// </summary>
    public class VPControlsLanguageManager : VPNotificateLanguageManager
    {
        static readonly object Objectlock = new object();

        static volatile VPControlsLanguageManager _instance;

        public static new VPControlsLanguageManager Instance
        {
            get
            {
                // Double-checked locking; volatile keeps another thread from seeing a half-built
                // instance.
                if (_instance == null)
                {
                    lock (Objectlock)
                    {
                        if (_instance == null)
                            _instance = new VPControlsLanguageManager();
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
