/*
 * A plugin base class that forwards string lookups, commands and notifications to a callback
 * object supplied by the host, and offers virtual hooks that by default do nothing or return
 * neutral values. Derived plugins override only the hooks they need. SetPluginNotify must be
 * called before the forwarding methods can reach the host; until then LoadString returns a
 * placeholder, ExecuteCmd returns false and notifications are dropped.
 */
using System.Collections.Generic;

namespace EcViewPlugin
{
    public class EcViewPluginBase
    {
        public enum EMenuType
        {
            EMain,
            EConfigDevice,
            EDiagDevice,
            EConfigSlave,
            EDiagSlave,
            EXmlFilter,
        }

        #region Private members
        /// <summary>
        /// Stays null until SetPluginNotify is called, which is why each forwarding method checks
        /// it first.
        /// </summary>
        private IEcViewPluginChanged _notifyObject;
        #endregion

        #region Public functions
        public void SetPluginNotify(IEcViewPluginChanged notifyObject)
        {
            _notifyObject = notifyObject;
        }

        public string LoadString(int langId)
        {
            // Without a callback, a langId of 42 yields the placeholder "Text(42)".
            if (_notifyObject == null)
                return "Text(" + langId + ")";
            return _notifyObject.LoadString(langId);
        }

        public object ExecuteCmd(EcCmd cmd, object[] data)
        {
            // With no callback set, the result is a boxed false rather than null, so callers still
            // receive a bool object.
            if (_notifyObject == null)
                return false;
            return _notifyObject.ExecuteCmd(cmd, data);
        }

        public void SendPluginNotification(object data, string msg)
        {
            if (_notifyObject == null)
                return;
            _notifyObject.SendPluginNotification(data, msg);
        }
        #endregion

        #region Virtual Functions
        public virtual string[] GetTabPlugins()
        {
            // A null result is the default when a plugin supplies no tab plugins.
            return null;
        }

        public virtual void SortWorkspaces(List<object> workspaces, int masterMode, bool configMode, bool expertMode)
        {
        }

        public virtual object FindViewByTabViewModel(object view)
        {
            // By default each view maps to itself.
            return view;
        }

        public virtual void UpdateMenu(IEcViewMenuModifier modifier, EMenuType type, object menu)
        {
        }

        public virtual string GetCmdLineUsageText()
        {
            return null;
        }

        public virtual void CheckCmdLineArgs(string[] args, bool guiIsVisible)
        {
        }

        public virtual void OnStartup()
        {
        }

        public virtual void OnNewConfiguration()
        {
        }

        public virtual void OnLoadConfiguration()
        {
        }

        public virtual void OnSaveConfiguration()
        {
        }

        public virtual void OnGuiLoaded()
        {
        }

        public virtual bool OnUpdateDependencies(List<IEcViewEditCustomProperties> customPropertiesList, bool online)
        {
            // Both this and CheckErrorStates return false by default without looking at the list.
            return false;
        }

        public virtual bool CheckErrorStates(List<IEcViewEditCustomProperties> customPropertiesList)
        {
            return false;
        }

        public virtual void UpdateEmiFiles()
        {
        }
        #endregion
    }
}
