/*
 * Models a SLIO coupler as a Profinet slave component and lets the shared component factory build
 * it from item data. A nested creator, added through RegisterCreator, checks the item's class,
 * type, order number and category, and builds the coupler only when they match. Parameter data and
 * the parameter configuration come from the coupler's child elements, not from the coupler itself.
 */
using Pelnolia.VPSystem.VPObjects;
using Pelnolia.VPSystem.VPObjects.Bus;
using Pelnolia.VPSystem.VPObjects.VPComponents;
using Pelnolia.VPSystem.VPObjects.VPComponents.Interfaces;
using Pelnolia.VPSystem.VPObjects.VPData;
using Pelnolia.VPSystem.VPObjects.VPElements;
using Pelnolia.VPSystem.VPObjects.VPFactories;
using Pelnolia.VPSystem.VPObjects.VPProjectManagement;
using Pelnolia.VPSystem.VPTypes;
using Pelnolia.VPSystem.VPTypes.Enumeration.Hardware;
using System.Collections.Generic;
using System.Linq;

namespace Pelnolia.Fieldbus.VPProfinet.Model.Implementations
{
    internal class VPProfinetSlioCoupler : VPComponentSlioCoupler, IVPProfinetSlaveComponent
    {
        #region Properties

        /// <summary>
        /// Both the parameter range and the I/O range are fixed at 512 bytes, whatever the item
        /// data holds.
        /// </summary>
        public override int ParameterByteRange
        {
            get
            {
                return 512;
            }
        }

        public override int IoByteRange
        {
            get { return 512; }
        }

        #endregion Properties

        /// <summary>
        /// The coupler exposes no variable element of its own, which matches
        /// HasExternalVariablesDefinition returning false.
        /// </summary>
        public IElemVariables ElemVariables
        {
            get { return null; }
        }

        public IElemParameter ElemParameter
        {
            // The coupler's parameters are those of its parameter element (the slave element).
            get { return Elements.OfType<IElemParameter>().FirstOrDefault(); }
        }

        public bool HasExternalVariablesDefinition
        {
            get { return false; }
        }

        public IElemParameterConfiguration ParameterConfiguration
        {
            // Taken from the first VPProfinetSlaveElement child, and null when there is none.
            get { return (Elements.OfType<VPProfinetSlaveElement>().FirstOrDefault())?.ParameterConfiguration; }
            // Assignments are ignored, so the value always comes from the slave element.
            set { }
        }

        /// <summary>
        /// The Profinet slave elements of the coupler.
        /// </summary>
        public IEnumerable<IElemFieldbusSlave> SlaveElements => Elements.OfType<IElemFieldbusSlave>();

        #region Methods

        /// <summary>
        /// Adds this type's creator to the factory's single instance and returns the factory's
        /// result.
        /// </summary>
        public static bool RegisterCreator()
        {
            return VPComponentFactory.Instance.RegisterCreator(new VPProfinetSlioCouplerCreator());
        }

        private class VPProfinetSlioCouplerCreator : VPComponentFactoryCreator
        {
            #region Methods

            public override VPComponent Create(IVPItemOwner owner, IVPItemDataObject data, IVPProject ownerProject)
            {
                if (data == null) return null;

                // Because && binds tighter than ||, this matches either componentCoupler with
                // order number 053-1PN00, or base type componentCoupler with type
                // componentCouplerPN. Either way, the category must also be componentSLIO or
                // componentSLIOCoating.
                if (data.ItemClass.Value == "component")
                    if (data.ItemType.Value == "componentCoupler" && data.Definitions.GetValue("orderNo", "value") == "053-1PN00" ||
                        data.ItemBaseType.Value == "componentCoupler" && data.ItemType.Value == "componentCouplerPN")
                        if (data.ItemCategory.Value == "componentSLIO" ||
                            data.ItemCategory.Value == "componentSLIOCoating")
                            return new VPProfinetSlioCoupler(owner, data, ownerProject);

                // Any other item gets null, for example a componentSLIO coupler of type
                // componentCoupler with a different order number.
                return null;
            }

            #endregion Methods
        }

        #endregion Methods


        /// <summary>
        /// Protected, so instances are created through the nested creator.
        /// </summary>
        protected VPProfinetSlioCoupler(IVPItemOwner owner, IVPItemDataObject data, IVPProject ownerProject)
            : base(owner, data, ownerProject)
        {
        }
    }
}
