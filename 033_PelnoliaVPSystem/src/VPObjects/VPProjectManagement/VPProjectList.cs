/*
 * Collects project-list entries for display, each built from a data connector and a project data
 * object. Being an ObservableCollection, it raises collection-changed notifications as entries are
 * added. ListContext is stamped onto each entry when that entry is created, so changing it later
 * does not alter existing entries.
 */
using System.Collections.ObjectModel;
using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPObjects.VPData;
using Pelnolia.VPSystem.VPObjects.VPProjectManagement;


namespace Pelnolia.VPSystem.VPObjects.VPProjectManagement
{
    /// <summary>
    /// Read-Only-Monitor zur Anzeige einer Projektliste.
    /// </summary>
    public class VPProjectList : ObservableCollection<VPProjectListEntry>
    {

        #region public constants
        /// <summary>
        /// Context strings a list can be tagged with. The parameterless constructor picks
        /// CONTEXT_OPEN.
        /// </summary>
        public const string CONTEXT_OPEN = "openList";
        public const string CONTEXT_DELETE = "deleteList";
        public const string CONTEXT_USED = "usedList";
        public const string CONTEXT_OTHER = "anyList";
        #endregion

        #region public properties
        public string ListContext { get; set; }
        #endregion

        #region constructors
        public VPProjectList()
        {
            ListContext = CONTEXT_OPEN;
        }

        /// <summary>
        /// The context is stored as given; any string, including null, is accepted unchanged.
        /// </summary>
        public VPProjectList(string context)
        {
            ListContext = context;
        }
        #endregion

        #region public methods
        /// <summary>
        /// Fügt dieser Projektliste einen Eintrag hinzu
        /// </summary>
        /// <param name="connector"></param>
        /// <param name="entryData"></param>
        public void Add(IVPDataConnector connector, IVPItemDataObject entryData)
        {
            // A null data object is skipped silently, so no entry and no change notification is
            // produced.
            if (entryData == null)
            {
                return;
            }

            // Copies values out of the data object at call time. The timestamp is read as a long
            // and converted to local time. The host name comes from the connector's
            // project-management binding, and comment and author come from the configuration
            // values.
            var entry = new VPProjectListEntry
            {
                Id = entryData.DataGuid,
                Name = entryData.Data.GetValue("description"),
                AccessTime = VPDataConvertFunction.GetLocalTime(entryData.Data.GetValue<long>("timestamp")),
                Host = connector[VPAccessorDataContext.EVPBindingType.Projectmanagement].HostName,
                ConnectorId = connector.Id,
                XConnectInfo = connector.ConnectInfo.XData,
                DataObject = entryData,
                Comment = entryData.Configurations.GetValue("comment", "value"),
                AuthorName = entryData.Configurations.GetValue("author", "value"),
                Context = ListContext
            };
            // Resolves to the inherited single-argument Add of the collection, not to this
            // two-argument overload.
            Add(entry);
        }
        #endregion

    }
}
