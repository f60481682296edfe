/*
 * Declares an HMI enumeration with a name, a title and an observable list of entries, along with
 * delete, rename-mode and conversion to a JavaScript value string. Each entry is a value/text
 * string pair that raises property-change notifications.
 */
using System.Collections.ObjectModel;
using Pelnolia.VPSystem.VPObjects.VPProjectManagement;
using System.ComponentModel;

namespace Pelnolia.VPSystem.VPObjects.VPElements.Hmi
{
    public interface IVPHmiEnum : IVPExchangeable
    {
        #region Properties
        string Name { get; set; }
        string Title { get; set; }
        ObservableCollection<IVPHmiEnumEntry> Entries { get; }
        #endregion

        #region Methods
        void DeleteEnum();
        void EnterRenameMode();
        string ConvertToWebMiJavaScriptValueString();
        #endregion
    }

    /// <summary>
    /// Interface class representing a VPHmiEnum Entry
    /// </summary>
    public interface IVPHmiEnumEntry : INotifyPropertyChanged
    {
        #region Properties
        string Value { get; set; }
        string Text { get; set; }
        #endregion
    }
}
