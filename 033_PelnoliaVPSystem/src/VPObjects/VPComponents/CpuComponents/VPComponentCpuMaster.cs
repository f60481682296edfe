/*
 * CPU component acting as a fieldbus master, built by a private creator registered with the
 * component factory, which accepts only CPU data that contains a master sub-element. Adding a
 * master initialises its fieldbus configuration; removing one deletes its slave devices, then its
 * addresses, then the element.
 */
using System.Collections.Generic;
using System.Linq;
using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPObjects.Bus;
using Pelnolia.VPSystem.VPObjects.VPComponents.Interfaces;
using Pelnolia.VPSystem.VPObjects.VPData;
using Pelnolia.VPSystem.VPObjects.VPElements;
using Pelnolia.VPSystem.VPObjects.VPFactories;
using Pelnolia.VPSystem.VPObjects.VPModuls;
using Pelnolia.VPSystem.VPObjects.VPProjectManagement;


namespace Pelnolia.VPSystem.VPObjects.VPComponents.CpuComponents
{
    /// <summary>
    /// Stellt eine CPU-Component mit der Eigenschaft ICmpDynamicFieldbusMaster dar
    /// </summary>
    public class VPComponentCpuMaster : VPComponentCpu, ICmpDynamicFieldbusMaster
    {
        /// <summary>
        /// Hides the base RegisterCreator with 'new' and returns the factory's registration result.
        /// </summary>
        public new static bool RegisterCreator()
        {
            return VPComponentFactory.Instance.RegisterCreator(new VPComponentCpuMasterCreator());
        }


        /// <summary>
        /// Gibt alle im Device direkt zur Verfügung stehenden Masterelemente wieder.
        /// Für Masterelemente innerhalb von Modulen gibt es separate eigenschaften.
        /// </summary>
        public IEnumerable<IVPIElemFieldbusMaster> MasterElements
        {
            // Filters Elements anew on each enumeration, so it reflects later additions and
            // removals.
            get { return Elements.Where(element => element is IVPIElemFieldbusMaster).Cast<IVPIElemFieldbusMaster>(); }
        }

        #region Constructors
        /// <summary>
        /// Protected: instances come from the nested creator.
        /// </summary>
        protected VPComponentCpuMaster(IVPItemOwner owner, IVPItemDataObject data, IVPProject ownerProject)
            : base(owner, data, ownerProject) { }
        #endregion

        #region ICmpMaster Member

        public IVPIElemFieldbusMaster AddMasterElement(VPItemDataObject masterElement)
        {
            // AddElement's result is kept only if it is a fieldbus master; otherwise the method
            // returns null.
            var newElement = AddElement(masterElement) as IVPIElemFieldbusMaster;
            if (newElement != null)
            {
                // The configuration is initialised before the element is handed to the caller.
                newElement.FieldbusConfiguration.Init();
                return newElement;
            }
            return null;
        }

        public bool RemoveMasterElement(IVPIElemFieldbusMaster masterElement)
        {
            // Only a CP element on a device owner can be removed; any other pair returns false and
            // changes nothing.
            if (ItemOwner is VPDevice && masterElement is VPElementCp)
            {
                // Find all slaves of this autodeterminig master and delete it
                if (!masterElement.IsVirtual)
                {
                    // The slaves are copied into a list first, since RemoveSlave may alter the
                    // collection being iterated; each slave is detached from the master and then
                    // removed from the project.
                    var tSlaves = masterElement.FieldbusConfiguration.SlaveDeviceInterfaces.ToList();
                    tSlaves.ForEach(d => masterElement.FieldbusConfiguration.RemoveSlave((VPDevice)d));
                    tSlaves.ForEach(d => ItemOwner.OwnerProject.RemoveItem((VPDevice)d, false));
                }

                // Delete interface and element in device
                masterElement.FieldbusConfiguration.DeregisterSdbManager();
                ((VPDevice)ItemOwner).AddressManager.RemoveAddressesByType((VPElementCp)masterElement, true, masterElement.FieldbusConfiguration);
                // The element's removal result becomes the return value; OnExit runs whether or
                // not removal succeeded.
                bool tRemove = RemoveElement((VPElementCp)masterElement);
                var tClearMasterModellOnExit = masterElement as IVPClearModellOnExit;
                if (tClearMasterModellOnExit != null)
                    tClearMasterModellOnExit.OnExit();
                return tRemove;
            }
            else return false;
        }

        #endregion

        #region Creator

        /// <summary>
        /// Represents the custom component creator class for ICmpMaster components that is derived from <see cref="VPComponentFactoryCreator"/>.
        /// </summary>
        private sealed class VPComponentCpuMasterCreator : VPComponentFactoryCreator
        {
            public override VPComponent Create(IVPItemOwner owner, IVPItemDataObject data, IVPProject ownerProject)
            {
                if (data == null) return null;

                // Check base classification of the new component object and return the new component instance
                if (data.ItemClass.Value == "component" && data.ItemBaseType.Value == "componentCPU")
                {
                    // Example: componentCPU data whose sub-objects include a cpElement of category
                    // masterElement yields a VPComponentCpuMaster; without such a sub-object, or
                    // for other classes or base types, Create returns null.
                    IVPItemDataObject tMasterElement = data.SubObjects.FirstOrDefault(itemDataSubObject => itemDataSubObject.ItemBaseType.Value == "cpElement" && itemDataSubObject.ItemCategory.Value == "masterElement");
                    if(tMasterElement != null) return new VPComponentCpuMaster(owner, data, ownerProject);
                }
                return null;
            }
        }
        #endregion
    }
}
