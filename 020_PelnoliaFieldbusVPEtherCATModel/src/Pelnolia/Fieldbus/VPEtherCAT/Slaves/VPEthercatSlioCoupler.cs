/*
 * Models an EtherCAT SLIO coupler component, built by a nested factory creator from item data
 * whose class, type, order number and category match. On construction it copies the vendor ID,
 * product code and revision number from the owning device's definitions into each EtherCAT slave
 * element among its sub-items. The coupler serves as its own parameter element and forwards
 * parameter and variable configuration to the first matching element. It derives its bus component
 * type from the input and output byte sizes and fetches its EcSlave lazily from its single slave
 * element.
 */
using System;
using System.Linq;
using EcCore;
using Pelnolia.Fieldbus.VPEtherCAT.Model.Slaves;
using Pelnolia.VPSystem.VPObjects;
using Pelnolia.VPSystem.VPObjects.Bus;
using Pelnolia.VPSystem.VPObjects.VPComponents;
using Pelnolia.VPSystem.VPObjects.VPComponents.Interfaces;
using Pelnolia.VPSystem.VPObjects.VPData;
using Pelnolia.VPSystem.VPObjects.VPElements;
using Pelnolia.VPSystem.VPObjects.VPFactories;
using Pelnolia.VPSystem.VPObjects.VPModuls;
using Pelnolia.VPSystem.VPObjects.VPProjectManagement;

namespace Pelnolia.Fieldbus.VPEtherCAT.Slaves
{
    public class VPEthercatSlioCoupler :
      VPComponentSlioCoupler, ICmpIo, IElemParameter, IElemVariables, IVPEthercatSlaveComponent
    {
        /// <summary>
        /// Caches the EcSlave returned by Slave; it stays null until it is first read or set.
        /// </summary>
        private EcSlave _slave;
        /// <summary>
        /// this is the constructor for using the module by design-time
        /// </summary>
        /// <param name="owner">parentdevice</param>
        /// <param name="data">spezification data</param>
        /// <param name="ownerProject">owner project</param>
        public VPEthercatSlioCoupler(IVPItemOwner owner, IVPItemDataObject data, IVPProject ownerProject)
            : base(owner, data, ownerProject)
        {
            // The owner must be an IVPDevice; any other owner type throws InvalidCastException
            // here.
            var parentItemData = ((IVPDevice)owner).ItemData;
            foreach (var interFaceSlave in SubItems)
            {
                var slaveInterFace = interFaceSlave as VPEthercatSlaveElement;
                if (slaveInterFace != null)
                {
                    uint temp;
                    // A value that doesn't parse as a decimal uint, for example "0x10", leaves the
                    // element's current value unchanged.
                    if (uint.TryParse(parentItemData.Definitions.GetValue("vendorId", "value"), out temp))
                    {
                        slaveInterFace.VendorId = temp;
                    }
                    if (uint.TryParse(parentItemData.Definitions.GetValue("productCode", "value"), out temp))
                    {
                        slaveInterFace.ProductCode = temp;
                    }
                    if (uint.TryParse(parentItemData.Definitions.GetValue("revisionNumber", "value"), out temp))
                        slaveInterFace.RevisionsNumber = temp;
                }
            }
        }
        
        /// <summary>
        /// Adds the coupler's creator to the shared component factory and returns the factory's
        /// result.
        /// </summary>
        public static bool RegisterCreator()
        {

            return VPComponentFactory.Instance.RegisterCreator(new VPEthercatSlioCouplerCreator());
        }


        public IElemVariables ElemVariables
        {
            get { return Elements.OfType<IElemVariables>().FirstOrDefault(); }
        }

        public IElemParameter ElemParameter
        {
            // The coupler itself is its parameter element; its ParameterConfiguration below
            // delegates to the first IElemParameter in Elements.
            get { return this; }
        }

        public bool HasExternalVariablesDefinition
        {
            get { return true; }
        }

        /// <summary>
        /// Kann zukünftig zum überschreiben einer von 512 abweichenden Prozesseingangsgröße sowie 
        /// Prozessausgangsgröße genutzt werden.
        /// </summary>
        public override int IoByteRange
        {
            get { return 512; }
        }

        /// <summary>
        /// Kann zukünftig zum überschreiben einer von 512 abweichenden Parametergröße genutzt werden.
        /// </summary>
        public override int ParameterByteRange
        {
            get { return 512; }
        }
        
        public EcSlave Slave
        {
            // Single throws unless exactly one VPEthercatSlaveElement is among the sub-items. A
            // null EcSlave is not cached, so the lookup repeats on the next read.
            get { return _slave??(_slave =SubItems.OfType<VPEthercatSlaveElement>().Single().EcSlave); }
            set { _slave = value; }
        }
        /// <summary>
        /// Does nothing, so the coupler's input and output sizes are neither reset nor derived from
        /// PDOs here.
        /// </summary>
        public void InitAddressValues()
        {

        }

        public IElemParameterConfiguration ParameterConfiguration
        {
            get
            {
                var element = Elements.OfType<IElemParameter>().FirstOrDefault();
                return element?.ParameterConfiguration;
            }
            // Assignments are ignored; the value always comes from the element.
            set { }
        }

        public IElemVariablesConfiguration VariablesConfiguration
        {
            get
            {
                var element = Elements.OfType<IElemVariables>().FirstOrDefault();
                return element?.VariablesConfiguration;
            }
            // Assignments are ignored here as well.
            set { }
        }

        /// <summary>
        /// Later checks override earlier ones. Input 4 and output 0 gives InputImageRelevant, 0 and
        /// 2 gives OutputImageRelevant, 4 and 2 gives MixedImageRelevant, and 0 and 0 gives
        /// OnlyParameterRelevant. InputOutputDataRelevant remains only when a size is negative and
        /// neither is positive.
        /// </summary>
        public override EVPBusComponentType BusComponentType
        {
            get
            {
                var retType = EVPBusComponentType.InputOutputDataRelevant;
                if (ByteSizeInput == 0 && ByteSizeOutput == 0)
                    retType = EVPBusComponentType.OnlyParameterRelevant;
                if (ByteSizeInput > 0)
                    retType = EVPBusComponentType.InputImageRelevant;
                if (ByteSizeOutput > 0)
                    retType = EVPBusComponentType.OutputImageRelevant;
                if (ByteSizeInput > 0 && ByteSizeOutput > 0)
                    retType = EVPBusComponentType.MixedImageRelevant;
                return retType;
            }
        }

        private class VPEthercatSlioCouplerCreator : VPComponentFactoryCreator
        {
            public override VPComponent Create(IVPItemOwner owner, IVPItemDataObject data, IVPProject ownerProject)
            {
                // Returns null for null data and for any data it doesn't match.
                if (data == null)
                    return null;

                // Matches a component in the SLIO or SLIO coating category that is either a plain
                // componentCoupler with the listed order number, or has base type componentCoupler
                // and type componentCouplerEC.
                if (data.ItemClass.Value == "component" &&
                    ((data.ItemType.Value == "componentCoupler" && data.Definitions.GetValue("orderNo", "value") == "053-1EC00") ||
                    (data.ItemBaseType.Value == "componentCoupler" && data.ItemType.Value == "componentCouplerEC")) &&
                    (data.ItemCategory.Value == "componentSLIO" || data.ItemCategory.Value == "componentSLIOCoating"))
                {

                    return new VPEthercatSlioCoupler(owner, data, ownerProject);
                }
                return null;
            }
        }
    }
}
