/*
 * Static helpers that run over an item data object tree for project validation and save
 * preparation. ValidateProject walks the tree recursively; at each network element collection it
 * hands over to CheckNetworkCollection, which fills in defaults for unclassified children and
 * grandchildren, and it does not descend any further there. InitPrepareSave and PrepareSave drive
 * the global progress indicator as a pair. InitPrepareSave sizes and activates the progress from
 * the tree's child count. PrepareSave then walks the tree, initializing nodes still marked
 * StructureNew and incrementing progress once per visited node, so InitPrepareSave should run
 * first on the same root.
 */
using System;
using System.Linq;
using Pelnolia.VPSystem.VPManagement.Logging;
using Pelnolia.VPSystem.VPObjects.VPData;
using Pelnolia.VPSystem.VPTypes.Enumeration;

namespace Pelnolia.VPSystem.VPManagement.Datamanagement.Serialize
{
    public class VPDataObjectValidation
    {
        #region Methods

        /// <summary>
        /// True only when every branch validates. A network element collection always counts as
        /// valid once it has been repaired, and a caught exception is logged and yields false.
        /// </summary>
        public static bool ValidateProject(IVPItemDataObject data)
        {
            try
            {
                if (data == null)
                {
                    return false;
                }

                // This check comes before recursion, so nodes below a network collection are
                // repaired only by CheckNetworkCollection and are not visited again by this
                // method.
                if (data.ItemType.Value == "network" && data.ItemCategory.Value == "elementCollection")
                {
                    return CheckNetworkCollection(data);
                }

                // Uses the non-short-circuit & operator, so every sub-object is still visited and
                // repaired after a false. For example, children yielding false then true give
                // false, yet the second child is still processed. An empty SubObjects list gives
                // true.
                return data.SubObjects.Aggregate(true, (current, subObject) => current & ValidateProject(subObject));
            }
            catch (Exception exception)
            {
                VPLoggingFunctions.Write(data, exception.Message, VPLogCategory.Error);
            }

            return false;
        }

        public static void InitPrepareSave(IVPItemDataObject data)
        {
            if (data == null)
            {
                return;
            }

            if (data.Status == EVPItemStatus.StructureNew)
            {
                data.Init();
            }

            // The same total is used both as the notification interval and as the expected
            // progress count.
            var countOfChilds = data.CountOfAllChilds();

            VPBindingManager.Instance.GlobalProgressExtensionInstance.SetIntervalOfNotification(countOfChilds);
            VPBindingManager.Instance.GlobalProgressExtensionInstance.ProgressCount = countOfChilds;
            VPBindingManager.Instance.GlobalProgressExtensionInstance.Active = true;
        }

        public static void PrepareSave(IVPItemDataObject data)
        {
            if (data == null)
            {
                return;
            }

            if (data.Status == EVPItemStatus.StructureNew)
            {
                data.Init();
            }

            // Each call adds one step for the node it visits, including the root, before it
            // recurses depth-first into the children.
            VPBindingManager.Instance.GlobalProgressExtensionInstance.IncrementProgressValue();

            foreach (var child in data.SubObjects)
            {
                PrepareSave(child);
            }
        }

        private static bool CheckNetworkCollection(IVPItemDataObject data)
        {
            if (data == null)
            {
                return false;
            }

            // Repeats ValidateProject's check, so any other non-null input is returned as true
            // without changes.
            if (data.ItemType.Value == "network" && data.ItemCategory.Value == "elementCollection")
            {
                // Direct children whose type is blank get network, code and elementary defaults,
                // written through their Data values.
                foreach (var subObject in data.SubObjects.Where(nw => string.IsNullOrWhiteSpace(nw.ItemType.Value)))
                {
                    subObject.Data.SetValue("type", "network");
                    subObject.Data.SetValue("category", "code");
                    subObject.Data.SetValue("sort", "elementary");
                    subObject.Data.SetValue("ressourcenTag", "id");
                }

                // Covers the components of every network child, not only the ones fixed above, and
                // selects those whose type is blank.
                foreach (var componentData in data.SubObjects.SelectMany(nw => nw.SubObjects).Where(cd => string.IsNullOrWhiteSpace(cd.ItemType.Value)))
                {
                    VPLoggingFunctions.Info(componentData, "---> Projekct-Import: Classification of data object is incomplete!\n");

                    componentData.Data.SetValue("basetype", string.Empty);
                    componentData.Data.SetValue("type", "AWL");
                    componentData.Data.SetValue("category", "code");
                    componentData.Data.SetValue("group", string.Empty);
                    componentData.Data.SetValue("sort", "elementary");
                    componentData.Data.SetValue("ressourcenTag", "id");
                    // Called after the data values are set and before the second log line reads
                    // ItemType and ItemCategory.
                    componentData.InitObjectAttribut();

                    VPLoggingFunctions.Info(componentData, "---> Projekct-Import: Try changed classification of data object!\nType: "
                        + componentData.ItemType.Value + " Classification: " + componentData.ItemCategory.Value);
                }
            }

            // Always true for non-null input; repairs are reported only through the log.
            return true;
        }

        #endregion Methods
    }
}
