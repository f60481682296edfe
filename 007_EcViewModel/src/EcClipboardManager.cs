using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows;

namespace EcViewModel
{
    /// <summary>
    /// Clipboard of the tree's copy and paste: global data goes through the system clipboard (and
    /// can be pasted into another instance), local data (live objects) stays in this process.
    /// </summary>
    public class EcClipboardManager
    {
        private static readonly EcClipboardManager _instance = new EcClipboardManager();
        private readonly Dictionary<string, object> _localData = new Dictionary<string, object>();

        public static EcClipboardManager Instance
        {
            get { return _instance; }
        }

        public void SetLocalData(string format, object data)
        {
            _localData[format] = data;
        }

        public object GetLocalData(string format)
        {
            object data;
            return _localData.TryGetValue(format, out data) ? data : null;
        }

        /// <summary>
        /// Returns false when the system clipboard is held by another program.
        /// </summary>
        public bool SetData(string format, object data)
        {
            try
            {
                Clipboard.SetData(format, data);
                return true;
            }
            catch (ExternalException)
            {
                return false;
            }
        }

        /// <summary>
        /// Returns null when the clipboard holds no data of the format or cannot be read.
        /// </summary>
        public object GetData(string format)
        {
            try
            {
                return Clipboard.ContainsData(format) ? Clipboard.GetData(format) : null;
            }
            catch (ExternalException)
            {
                return null;
            }
        }

        public void Clear()
        {
            _localData.Clear();
            try
            {
                Clipboard.Clear();
            }
            catch (ExternalException)
            {
            }
        }
    }
}
