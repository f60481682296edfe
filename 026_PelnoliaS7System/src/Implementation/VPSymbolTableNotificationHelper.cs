using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Pelnolia.S7System.EventArguments;
using Pelnolia.S7System.Extension.Environment;
using Pelnolia.S7System.Enumeration;
using Pelnolia.S7System.Interfaces;
using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPTypes.Enumeration;
using Pelnolia.VPSystem.VPTypes.Interfaces;

namespace Pelnolia.S7System.Implementation
{
    /// <summary>
    ///     Helper class,is used to set sync flags for symbol tables.
    /// </summary>
    public static class VPSymbolTableNotificationHelper
    {
        #region Methods

        /// <summary>
        ///     Deactivates notification for symbol tables (VD) which are in the current active applications.
        /// </summary>
        public static void DeactivateNotificationForCurrentActiveTablePlugins()
        {
            SetNotificationForTable(false);
        }

        /// <summary>
        ///     Activates notification for symbol tables (VD) which are in the current active application.
        /// </summary>
        public static void ActivateNotificationForCurrentActiveTablePlugins()
        {
            SetNotificationForTable(true);
        }

        /// <summary>
        ///     Sets notification for tables.
        /// </summary>
        /// <param name="notificationActive"> flag for sending notification.</param>
        private static void SetNotificationForTable(bool notificationActive)
        {
            // The table list is rebuilt on every call, so only tables open at this moment are
            // switched; a table opened later keeps its own flag.
            IList<IVPS7AliasVariableTable> tables = GetSymbolTablesWhichAreInTheCurrentActiveApplications();
            // With no matching open table the list is empty and nothing changes.
            foreach (IVPS7AliasVariableTable table in tables)
            {
                (table).NotificationActive = notificationActive;
            }
        }

        /// <summary>
        ///     Changes event cache information so that input/output or memory marker from project,hardware or tables
        ///     (VD) which are in the current active application.
        /// </summary>
        public static void NotifySymbolTablesDependingOnCurrentActiveApplications()
        {
            // Returns an empty list, never null, when no application manager or no symbol table is
            // available, so the Any check is enough.
            IList<IVPS7AliasVariableTable> tables = GetSymbolTablesWhichAreInTheCurrentActiveApplications();
            if (tables.Any())
            {
                // All collected tables are assumed to belong to one project, so the first table's
                // project is used for every notification below.
                IVPS7Project project = tables.FirstOrDefault()?.GetS7Project();
                if (project != null)
                {
                    // The project-level handler runs before the per-table cache updates; the same
                    // handler identifier is later raised on the all-variables table itself.
                    VPDynamicEventManager.Instance.InvokeHandler(project,
                        "{E2AE038F-BDAE-44F5-9296-A09A642854E8}");
                    // Each table gets its own cache update marked UpToDate, with the table passed
                    // as the cache owner.
                    foreach (IVPS7AliasVariableTable eventCacheOwner in tables)
                    {
                        VPDynamicEventManager.Instance
                            .InvokeHandler<VPVariableCacheUpdateArgument>(project,
                                "{A38C45AB-C56B-40A6-8684-630698360D14}",
                                new object[] {new VPVariableCacheUpdateArgument(EVPItemStatus.UpToDate, eventCacheOwner)});
                    }
                }

                // Runs even when no project was found, so the all-variables table is still
                // notified on its own.
                IVPS7AliasVariableTable allSymbolTable =
                    tables.FirstOrDefault(x => x.InterfaceType == EVDViewModelInterfaceType.AllVariablesSymbolicInterface);

                if (allSymbolTable != null)
                {
                    VPDynamicEventManager.Instance.InvokeHandler(allSymbolTable,
                        "{E2AE038F-BDAE-44F5-9296-A09A642854E8}");
                }
            }
        }

        /// <summary>
        ///     Gets symbol tables which are in the current active applications.
        /// </summary>
        /// <returns>Symbol tables in active application</returns>
        private static IList<IVPS7AliasVariableTable> GetSymbolTablesWhichAreInTheCurrentActiveApplications()
        {
            IList<IVPS7AliasVariableTable> tables = new List<IVPS7AliasVariableTable>();
            List<VPSystem.VPPlugins.VPApplication> applications =
                VPBindingManager.Instance?.ModelViewManager?.ApplicationManager?.Applications?.Where(x => x.Item is IVPS7AliasVariableTable).ToList();
            if (applications != null)
            {
                foreach (VPSystem.VPPlugins.VPApplication application in applications)
                {
                    IVPS7AliasVariableTable table = application.Item as IVPS7AliasVariableTable;
                    if (table != null)
                    {
                        // Only the all-variables, project and hardware symbolic interfaces are
                        // collected; other interface types are skipped.
                        if (table.InterfaceType == EVDViewModelInterfaceType.AllVariablesSymbolicInterface ||
                            table.InterfaceType == EVDViewModelInterfaceType.ProjectSymbolicInterface ||
                            table.InterfaceType == EVDViewModelInterfaceType.HardwareSymbolicInterface)
                        {
                            tables.Add(table);
                        }
                    }
                }
            }
            return tables;
        }
        #endregion
    }
}
