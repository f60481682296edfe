/*
 * Groups a CPU device's fieldbus master elements under one tree folder whose caption is a
 * localized text. The tree items come from the owner device's components. Only fieldbus masters
 * that are not virtual count, and of their master elements only those that are not virtual and
 * have a fieldbus configuration and a tree-enabled UI. Item data and sub-items come straight from
 * the owner device. The node's special id is the first CPU component's data guid when the device
 * has a master component, and otherwise a fixed guid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPManagement.Language;
using Pelnolia.VPSystem.VPObjects.VPActionObjects;
using Pelnolia.VPSystem.VPObjects.VPCollections;
using Pelnolia.VPSystem.VPObjects.VPComponents.Interfaces;
using Pelnolia.VPSystem.VPObjects.VPComponents.Interfaces.Hmi.Base;
using Pelnolia.VPSystem.VPObjects.VPData;
using Pelnolia.VPSystem.VPObjects.VPModuls;
using Pelnolia.VPSystem.VPObjects.VPElements;
using Pelnolia.VPSystem.VPObjects.VPProjectManagement;
using Pelnolia.VPSystem.VPTypes.Interfaces;

namespace Pelnolia.VPSystem.VPObjects.VPComponents
{
    internal class VPCpuDezentralComponents : VPObject, IVPItem, IVPTreeItemExtension, IVPItemUIOwner, IVPGlobalEventCacheOwner
    {
        /// <summary>
        /// Source for ItemOwner, ItemData and SubItems.
        /// </summary>
        private VPCpu300Device _ownerDevice;

        public VPCpu300Device OwnerDevice
        {
            get => _ownerDevice;
            set => _ownerDevice = value;
        }

        public IVPItem ItemOwner => OwnerDevice;

        public IVPProject OwnerProject { get; set; }

        public IVPItemUI ItemUI { get; set; }

        /// <summary>
        /// Localized text fetched by a fixed id on each read.
        /// </summary>
        public string TreeCaption => VPSystemLanguageManager.Instance.GetText(5000018);

        /// <summary>
        /// A lazy iterator: the owner's components are read each time the sequence is enumerated,
        /// and an absent owner yields an empty sequence.
        /// </summary>
        IEnumerable<object> IVPTreeItemExtension.TreeItems
        {
            get
            {
                if (_ownerDevice != null)
                {
                    foreach (var component in _ownerDevice.Components)
                    {
                        // Components that are not fieldbus masters, and masters flagged
                        // IsVirtuellComponent, contribute nothing.
                        if (!(component is ICmpFieldbusMaster)) continue;
                        ICmpFieldbusMaster master = component as ICmpFieldbusMaster;
                        if (master.IsVirtuellComponent) continue;
                        foreach (IVPIElemFieldbusMaster element in master.MasterElements)
                        {
                            // Skips elements that are virtual or have no fieldbus configuration.
                            // It also skips elements with no UI, and those whose UI is not a tree
                            // item.
                            if (element.IsVirtual || element.FieldbusConfiguration == null) continue;
                            if (!(element is IVPItemUIOwner item) || item.ItemUI == null) continue;
                            if (item.ItemUI.IsItemTree)
                            {
                                yield return (object) item.ItemUI.ItemTree;
                            }

                        }
                    }

                    yield break;
                }
            }
        }

        IEnumerable<VPObject> IVPTreeItemExtension.TreeBusinessItems => null;

        /// <summary>
        /// When a master component exists, the node id is the first CPU component's data guid, or
        /// the fixed guid if there is no CPU component. A null owner or a device with no master
        /// also gets the fixed guid.
        /// </summary>
        public VPCpuDezentralComponents(VPCpu300Device ownerDevice)
        {
            _ownerDevice = ownerDevice;
            ItemUI = new VPItemUI(this)
            {
                IsItemTree = true,
                ImageSource = "/Pelnolia.Icons;component/Basic/GeneralFieldbusFolder_16.png",
                ExpandedImageSource = "/Pelnolia.Icons;component/Basic/GeneralFieldbusFolder_16.png"
            };
            if (OwnerDevice?.HasMasterComponent ?? false)
            {
                ItemUI.ItemTree.SetSpecialNodeId((OwnerDevice.CpuComponents.FirstOrDefault()?.ItemData
                                                  .DataGuid)
                                                 ?? Guid.Parse(
                                                     "{8DE4F6E8-C4F4-4C1B-B9C6-FD890355AC2C}"));
                    
            }
            else
            {
                ItemUI.ItemTree.SetSpecialNodeId(Guid.Parse("{8DE4F6E8-C4F4-4C1B-B9C6-FD890355AC2C}"));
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
        public IVPItemDataObject ItemData => _ownerDevice.ItemData;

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
