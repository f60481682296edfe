/*
 * A WPF UserControl base for plugin tab pages that holds a reference to its plugin and a free data
 * context.
 */
using System.Windows.Controls;

namespace EcViewPlugin
{
    public class EcViewPluginUserControl : UserControl
    {
        public EcViewPluginBase Main { get; set; }

        /// <summary>
        /// The setters are protected, so each mode flag stays false unless a derived control sets
        /// it.
        /// </summary>
        public bool ShowInMasterMode { get; protected set; }
        public bool ShowInSlaveMode { get; protected set; }
        public bool ShowInMdpMode { get; protected set; }
        public bool ShowInConfigMode { get; protected set; }
        public bool ShowInDiagMode { get; protected set; }
        public bool ShowInUserMode { get; protected set; }
        public bool ShowInExpertMode { get; protected set; }

        public object PluginDataContext { get; set; }

        public virtual string GetTabPageName()
        {
            // A tab page that does not override this method gets this fixed title.
            return "<Untitled>";
        }

        public virtual void OnLoaded()
        {
        }
    }
}
