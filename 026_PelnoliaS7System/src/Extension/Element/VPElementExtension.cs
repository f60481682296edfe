using System;
using System.Linq;
using Pelnolia.S7System.Enumeration;
using Pelnolia.S7System.Interfaces;
using Pelnolia.S7System.Languages;
using Pelnolia.S7System.S7Block;
using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPObjects;
using Pelnolia.VPSystem.VPObjects.VPComponents;
using Pelnolia.VPSystem.VPObjects.VPData;
using Pelnolia.VPSystem.VPObjects.VPElements;
using Pelnolia.VPSystem.VPObjects.VPFolders;
using Pelnolia.VPSystem.VPObjects.VPModuls;
using Pelnolia.VPSystem.VPOnlineManagement;
using Pelnolia.VPSystem.VPTypes.Enumeration;
using Pelnolia.VPSystem.VPManagement.Language;

namespace Pelnolia.S7System.Extension.Element
{
    /// <summary>
    /// It contains methods for extending the <see cref="IVPElement"/>.
    /// </summary>
    public static class VPElementExtension
    {

        #region GetDeviceOwner

        /// <summary>
        /// Returns the next CpuDevice owner element of the element.
        /// </summary>
        /// <param name="owner">Element, from which the method searches for the CpuDevice owner element.</param>
        /// <returns>Returns the found CpuDevice owner element or NULL if nothing was found.</returns>
        public static IVPCpuDevice GetCpuDeviceOwner(this IVPElement owner)
        {
            if (owner == null)
            {
                return null;
            }
            IVPItem datasetOwner = owner.ItemOwner;
            // Stops at the first CPU device, at the top of the chain (no owner), or at an item
            // that is its own owner; without the self-owner test a root that points to itself
            // would loop forever.
            while (datasetOwner != null && !(datasetOwner is IVPCpuDevice) && !datasetOwner.Equals(datasetOwner.ItemOwner))
            {
                datasetOwner = datasetOwner.ItemOwner;
            }
            return datasetOwner as IVPCpuDevice;
        }

        /// <summary>
        /// Returns the next CpuComponent owner element of the element.
        /// </summary>
        /// <param name="owner">Element, from which the method searches for the CpuComponent owner element.</param>
        /// <returns>Returns the found CpuComponent owner element or NULL if nothing was found.</returns>
        public static VPComponentCpu GetCpuComponentOwner(this IVPElement owner)
        {
            if (owner == null)
            {
                return null;
            }
            IVPItem datasetOwner = owner.ItemOwner;
            // Same climb as for the CPU device, but for the CPU component; stops at a self-owned
            // item or a missing owner and then yields null.
            while (datasetOwner != null && !(datasetOwner is VPComponentCpu) && !datasetOwner.Equals(datasetOwner.ItemOwner))
            {
                datasetOwner = datasetOwner.ItemOwner;
            }
            return datasetOwner as VPComponentCpu;
        }

        #endregion

        #region GetRootElement

        /// <summary>
        /// Returns the root element for the CodeUnit <see cref="IVPCodeUnits"/> objects.
        /// </summary>
        /// <param name="owner">Element, which contains the RootElement.</param>
        /// <returns>Returns the found RootElement or NULL if nothing was found.</returns>
        public static IVPCodeUnits GetCodeUnitsRoot(this IVPElement owner)
        {
            return owner.GetRootElementFolder(EVPRootElementType.CodeUnitRootFolder) as IVPCodeUnits;
        }

        /// <summary>
        /// Returns the root element for the SymbolTable.
        /// </summary>
        /// <param name="owner">Element, which contains the RootElement.</param>
        /// <returns>Returns the found RootElement or NULL if nothing was found.</returns>
        public static IVPFolderOwner GetSymbolTableRoot(this IVPElement owner)
        {
            return owner.GetRootElementFolder(EVPRootElementType.SymbolTableRootFolder);
        }

        /// <summary>
        /// Returns the root element for the WatchTable.
        /// </summary>
        /// <param name="owner">Element, which contains the RootElement.</param>
        /// <returns>Returns the found RootElement or NULL if nothing was found.</returns>
        public static IVPFolderOwner GetWatchTableRoot(this IVPElement owner)
        {
            return owner.GetRootElementFolder(EVPRootElementType.WatchTableRootFolder);
        }

        /// <summary>
        /// Tries to find the RootElement of the given type, which is necessary for the Book pattern.
        /// </summary>
        /// <param name="owner">Element, which contains the RootElement.</param>
        /// <param name="rootElementType">Attribute, which specifies which RootElement is searched.</param>
        /// <returns>Returns the found book with the correct type. If nothing was found NULL.</returns>
        private static IVPFolderOwner GetRootElementFolder(this IVPElement owner, EVPRootElementType rootElementType)
        {
            if (owner != null)
            {
                // Falls back to the project's registered S7 project instance when no S7 project
                // lies in the owner chain, as for elements not yet linked under one.
                IVPS7Project s7Project = owner.GetS7Project() ?? owner.OwnerProject.GetS7ProjectInstance<IVPS7Project>();
                if (s7Project != null)
                {
                    switch (rootElementType)
                    {
                        case EVPRootElementType.CodeUnitRootFolder:
                            // Only the first folder of each collection is taken as the root; an
                            // empty collection gives null.
                            return s7Project.CodeUnitFolders.FirstOrDefault();

                        case EVPRootElementType.SymbolTableRootFolder:
                            return s7Project.GlobalSymbolTableFolders.FirstOrDefault();

                        case EVPRootElementType.WatchTableRootFolder:
                            return s7Project.WatchTableFolders.FirstOrDefault();
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the next IVPS7Project owner item of the element.
        /// </summary>
        /// <param name="owner">Element, from which the method searches for the IVPS7Project owner item.</param>
        /// <returns>Returns the found IVPS7Project owner element or NULL if nothing was found.</returns>
        public static IVPS7Project GetS7Project(this IVPElement owner)
        {
            if (owner != null)
            {
                IVPItem datasetOwner = owner.ItemOwner;
                // Climbs until an S7 project, a missing owner or a self-owned item is reached; the
                // element itself is never tested, only its owners.
                while (datasetOwner != null && !(datasetOwner is IVPS7Project) && !datasetOwner.Equals(datasetOwner.ItemOwner))
                {
                    datasetOwner = datasetOwner.ItemOwner;
                }
                return datasetOwner as IVPS7Project;
            }
            return null;
        }

        #endregion

        #region Blocks

        /// <summary>
        /// Returns the next IVPElement owner of the element if of type S7Block.
        /// </summary>
        /// <param name="owner">Element, from which the method searches for the owner element.</param>
        /// <returns>Returns the found owner element or NULL if nothing was found.</returns>
        public static S7Block.S7Block GetS7BlockOwner(this IVPElement owner)
        {
            if (owner != null)
            {
                var datasetOwner = owner.ItemOwner;
                // The element itself is never returned; the search starts at its owner.
                while (datasetOwner != null && !(datasetOwner is S7Block.S7Block) && !datasetOwner.Equals(datasetOwner.ItemOwner))
                {
                    datasetOwner = datasetOwner.ItemOwner;
                    // A proxy type met while climbing ends the search with null, so a block is
                    // never looked up above a proxied owner in the tree.
                    if (datasetOwner?.GetType().Namespace?.StartsWith("Castle.Proxies") == true)
                    {
                        return null;
                    }
                }
                return datasetOwner as S7Block.S7Block;
            }
            return null;
        }

        /// <summary>
        /// Returns the next IVPS7CodeNetwork owner element of the element.
        /// </summary>
        /// <param name="owner">Element, from which the method searches for the IVPS7CodeNetwork owner element.</param>
        /// <returns>Returns the found IVPElement owner element or NULL if nothing was found.</returns>
        public static IVPS7CodeNetwork GetS7CodeNetwork(this IVPElement owner)
        {
            if (owner != null)
            {
                IVPItem datasetOwner = owner.ItemOwner;
                // Returns the nearest network above the element, or null when the chain ends or
                // reaches a self-owned item first.
                while (datasetOwner != null && !(datasetOwner is IVPS7CodeNetwork) && !datasetOwner.Equals(datasetOwner.ItemOwner))
                {
                    datasetOwner = datasetOwner.ItemOwner;
                }
                return datasetOwner as IVPS7CodeNetwork;
            }
            return null;
        }

        /// <summary>
        /// Sets the block change flag to the specified state.
        /// </summary>
        /// <param name="owner">Element, which should change its flag.</param>
        /// <param name="isChanged">Indicates whether a change occurred.</param>
        public static void SetBlockChanged(this IVPElement owner, bool isChanged)
        {
            if (!(owner is S7Block.S7Block))
            {
                return;
            }
            S7Block.S7Block s7Block = (S7Block.S7Block)owner;
            // Online blocks keep their flags untouched, so a call for an online block has no
            // effect.
            if (!s7Block.IsOnline)
            {
                s7Block.IsChanged = isChanged;
                // Uses OR so that clearing the change flag never clears a pending request to
                // rebuild the ASCII stream; only a true value can set it.
                s7Block.NeedToCreateAsciiStream |= isChanged;
            }
        }

        /// <summary>
        /// Returns the current status of the block flag.
        /// </summary>
        /// <param name="owner">Element, to be queried for changes.</param>
        /// <returns>
        /// <c>true</c> if it has changed; otherwise without changes.
        /// </returns>
        public static bool IsBlockChanged(this IVPElement owner)
        {
            // Any element that is not an S7 block counts as unchanged.
            return owner is S7Block.S7Block ? ((S7Block.S7Block)owner).IsChanged : false;
        }

        /// <summary>
        /// Used to inform, if the given block is changed.
        /// </summary>
        /// <param name="owner">The owner.</param>
        /// <param name="block">The block.</param>
        public static bool IsBlockChanged(this IVPElement owner, S7Block.S7Block block)
        {
            return block != null && block.IsChanged;
        }

        #endregion

        /// <summary>
        /// Returns the localized status text of the element. NEW, UNCHANGED, MODIFIED, unknown
        /// statuses and a null owner all keep the default text; only DELETED, INOFFLINE and
        /// UNDETERMINDED get their own text.
        /// </summary>
        public static string GetItemStatusName(this IVPElement owner)
        {
            // Without a binding manager instance the text is empty rather than the default, even
            // for a valid owner.
            if (VPBindingManager.Instance == null)
            {
                return string.Empty;
            }
            string text = VPS7SystemLanguageManager.Instance.GetText(20011000);
            if (owner != null)
            {
                // The cast requires the element to also be an IVPItem; any other element throws
                // here.
                switch (((IVPItem)owner).ItemData.Status)
                {
                    case EVPItemStatus.NEW:
                    case EVPItemStatus.UNCHANGED:
                    case EVPItemStatus.MODIFIED:
                        break;
                    case EVPItemStatus.DELETED:
                        text = VPS7SystemLanguageManager.Instance.GetText(20011001);
                        break;
                    case EVPItemStatus.INOFFLINE:
                        text = VPS7SystemLanguageManager.Instance.GetText(20011002);
                        break;
                    case EVPItemStatus.UNDETERMINDED:
                        text = VPS7SystemLanguageManager.Instance.GetText(20011003);
                        break;
                    default:
                        break;
                }
            }
            return text;
        }

        /// <summary>
        /// Writes the owner and parent links into a data record and passes them down its whole sub
        /// tree. Every record below keeps the same owner id and link, while each child gets its
        /// direct parent's DataGuid and DataLink as parent values.
        /// </summary>
        public static void EvaluateRelations(this IVPItemDataObject dataObj, Guid ownerId, int ownerLink, Guid parentId, int parentLink, IVPItemDataObject parent)
        {
            // A null record or an empty owner id leaves the record and its sub records unchanged.
            if (dataObj != null && ownerId != Guid.Empty)
            {
                //Link item to parent element
                dataObj.Parent = parent as VPItemDataObject;

                //Copy owner information
                dataObj.Data.SetValue("ownerid", ownerId);
                // The keys are lower case; readers of these values have to use the same spelling.
                dataObj.Data.SetValue("ownerlink", ownerLink);
                dataObj.Data.SetValue("parentid", parentId);
                dataObj.Data.SetValue("parentlink", parentLink);

                //Evaluate sub elements
                foreach (IVPItemDataObject subObj in dataObj.SubObjects)
                {
                    // Recursion goes as deep as the nesting of the records; a record that appears
                    // among its own sub objects would recurse without end.
                    subObj.EvaluateRelations(ownerId, ownerLink, dataObj.DataGuid, dataObj.DataLink, dataObj);
                }
            }
        }
    }
}
