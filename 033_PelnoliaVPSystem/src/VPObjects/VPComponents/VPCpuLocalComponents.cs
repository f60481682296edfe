/*
 * Builds the tree folder that lists a device's local components under a localized caption, ordered
 * by rack and then slot. Two views come from the same ordering. TreeItems yields the tree nodes
 * shown in the folder and leaves out several component kinds, while TreeBusinessItems yields the
 * components themselves and leaves out only virtual bus components and components without a tree
 * UI. Item data and sub-items are the owner device's. The node's special id comes from the first
 * CPU component's hardware configuration project when one is available, and otherwise is a fixed
 * guid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPManagement.Language;
using Pelnolia.VPSystem.VPObjects.Bus;
using Pelnolia.VPSystem.VPObjects.VPActionObjects;
using Pelnolia.VPSystem.VPObjects.VPCollections;
using Pelnolia.VPSystem.VPObjects.VPComponents.Interfaces;
using Pelnolia.VPSystem.VPObjects.VPComponents.Interfaces.Hmi.Base;
using Pelnolia.VPSystem.VPObjects.VPData;
using Pelnolia.VPSystem.VPObjects.VPModuls;
using Pelnolia.VPSystem.VPObjects.VPProjectManagement;
using Pelnolia.VPSystem.VPTypes.Interfaces;

namespace Pelnolia.VPSystem.VPObjects.VPComponents
{
    public class VPCpuLocalComponents : VPObject, IVPItem, IVPTreeItemExtension, IVPGlobalEventCacheOwner, IVPItemUIOwner
    {
        public VPDevice OwnerDevice { get; set; }

        public IVPItem ItemOwner => OwnerDevice;

        public IVPProject OwnerProject { get; set; }

        public IVPItemUI ItemUI { get; set; }

        /// <summary>
        /// Localized text fetched by a fixed id on each read.
        /// </summary>
        public string TreeCaption => VPSystemLanguageManager.Instance.GetText(5000019);

        /// <summary>
        /// Lazy: ToList copies the components when enumeration starts, and the copy is then sorted.
        /// Example: components at rack 0 slot 2, rack 1 slot 0 and rack 0 slot 1 come out as (0,1),
        /// (0,2), (1,0).
        /// </summary>
        IEnumerable<object> IVPTreeItemExtension.TreeItems
        {
            get
            {
                if (OwnerDevice != null)
                {
                    foreach (var component in OwnerDevice.Components.ToList().OrderBy(c => c.RackNumber).ThenBy(c => c.SlotNumber))
                    {
                        // Besides virtual bus components, VPComponentSlioCoupler,
                        // VPComponent200VCoupler, VPComponentDriveOptionModule and IVPHmiComponent
                        // instances get no node here. They still appear in TreeBusinessItems.
                        if ((component is VPBusComponent busComponent) && busComponent.IsVirtuellComponent) continue;
                        if (component is VPComponentSlioCoupler) continue;
                        if (component is VPComponent200VCoupler) continue;
                        if (component is VPComponentDriveOptionModule) continue;
                        if (component is IVPHmiComponent) continue;
                        // Only components whose UI exists and is marked as a tree item yield their
                        // tree node.
                        if (!(component is IVPItemUIOwner item) || item.ItemUI == null) continue;
                        if (item.ItemUI.IsItemTree)
                        {
                            yield return (object)item.ItemUI.ItemTree;
                        } 
                    }
                }
            }
        }

        /// <summary>
        /// Uses the same ordering and UI checks as TreeItems but without the kind exclusions, so
        /// the two sequences can differ in length.
        /// </summary>
        IEnumerable<VPObject> IVPTreeItemExtension.TreeBusinessItems
        {
            get
            {
                if (OwnerDevice != null)
                {
                    foreach (var component in OwnerDevice.Components.ToList().OrderBy(c => c.RackNumber).ThenBy(c => c.SlotNumber))
                    {
                        if ((component is VPBusComponent busComponent) && busComponent.IsVirtuellComponent) continue;
                        if (!(component is IVPItemUIOwner item) || item.ItemUI == null) continue;
                        if (item.ItemUI.IsItemTree)
                        {
                            // The as-cast yields null for a component that does not derive from
                            // VPObject.
                            yield return component as VPObject;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// When the device has a CPU component, the id is the data guid of the first CPU's
        /// S7HardwareConfigurationProject, if that project is an IVPItem. A null at any step of
        /// that chain falls back to the fixed guid, as does a null owner or a device without a CPU
        /// component.
        /// </summary>
        public VPCpuLocalComponents(VPDevice ownerDevice)
        {
            OwnerDevice = ownerDevice;
            ItemUI = new VPItemUI(this)
            {
                IsItemTree = true,
                ImageSource = "/Pelnolia.Icons;component/Basic/IoFolder_16.png",
                ExpandedImageSource = "/Pelnolia.Icons;component/Basic/IoFolder_16.png"
            };
            
            if (OwnerDevice?.HasCpuComponent ?? false)
            {
                ItemUI.ItemTree.SetSpecialNodeId(((OwnerDevice.CpuComponents.FirstOrDefault() as ICmpCpu)?
                                                  .S7HardwareConfigurationProject as IVPItem)
                                                 ?.ItemData.DataGuid
                                                 ?? Guid.Parse(
                                                     "{45FB8BE0-05FA-425B-9E0F-7FDD528E31FD}")
                    );
            }
            else
            {
                ItemUI.ItemTree.SetSpecialNodeId(Guid.Parse("{45FB8BE0-05FA-425B-9E0F-7FDD528E31FD}"));
            }
        }

        /// <summary>
        /// Disposes the UI wrapper before the base disposal.
        /// </summary>
        protected override void OnDispose()
        {
            ItemUI?.OnDispose();
            base.OnDispose();
        }

        #region IVPItem
        public string Name
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }
        /// <summary>
        /// Delegates to the owner device, so this folder shares that data rather than holding its
        /// own.
        /// </summary>
        public IVPItemDataObject ItemData => OwnerDevice.ItemData;

        public VPItemCollection SubItems => OwnerDevice?.SubItems;

        public bool TestAddItem(IVPItemDataObject data)
        {
            throw new NotImplementedException();
        }

        public IVPItem AddItem(IVPItemDataObject data)
        {
            throw new NotImplementedException();
        }

        public IVPItem AddItem(IVPItemDataObject data, string name)
        {
            throw new NotImplementedException();
        }

        public void Close()
        {
            throw new NotImplementedException();
        }
        #endregion
    }
}
