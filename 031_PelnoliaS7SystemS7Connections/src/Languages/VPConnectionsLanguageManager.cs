/*
 * Provides the one shared language manager for the connections module, built on first use of
 * Instance and naming the global VPLanguageManager as its parent.
 */
using System;
using Pelnolia.VPSystem.VPManagement.Language;

namespace Pelnolia.S7System.S7Connections.Languages
{
    public sealed class VPConnectionsLanguageManager : VPNotificateLanguageManager
    {
        /// <summary>
        /// Lazy's default mode creates the instance once, even under concurrent first access.
        /// </summary>
        private static readonly Lazy<VPConnectionsLanguageManager> LazyInstance = new Lazy<VPConnectionsLanguageManager>(()
            => new VPConnectionsLanguageManager());

        public static VPConnectionsLanguageManager Instance
        {
            get { return LazyInstance.Value; }
        }

        private VPConnectionsLanguageManager()
        {
        }

        protected override IVPLanguageManager Parent
        {
            get { return VPLanguageManager.Instance; }
        }

    }
}
