/*
 * Element holding a parameter configuration for its owner. The configuration is assigned from
 * outside through its property, and Exchange saves it only when it exists and reports parameters.
 * A nested creator registered with the element factory builds this element for two classification
 * combinations.
 */
using Pelnolia.VPSystem.VPObjects.VPData;
using Pelnolia.VPSystem.VPObjects.VPFactories;
using Pelnolia.VPSystem.VPObjects.VPProjectManagement;


namespace Pelnolia.VPSystem.VPObjects.VPElements
{


    public class VPElementParameter : VPElement, IElemParameter, IVPExchangeable
    {
        private IElemParameterConfiguration _parameterConfiguration;


        /// <summary>
        /// Registers the nested creator so the element factory can build parameter elements from
        /// item data.
        /// </summary>
        public static bool RegisterCreator()
        {
            return VPElementFactory.Instance.RegisterCreator(new VPElementParameterCreator());
        }

        public virtual IElemParameterConfiguration ParameterConfiguration
        {
            get { return _parameterConfiguration; }
            set { _parameterConfiguration = value; }
        }

        protected VPElementParameter(IVPItemOwner owner, IVPItemDataObject data, IVPProject ownerProject)
        : base(owner, data, ownerProject)
        {
            // Reads the type value from the item data and discards the result.
            if (ItemData != null)
            {
                ItemData.Data.GetValue("type");
            }
        }

        #region IVPExchangeable Members
        public bool Exchange()
        {
            // save to element parameter configuration if available
            if (ParameterConfiguration != null && ParameterConfiguration.HasParameters)
            {
                ParameterConfiguration.Save();
            }
            return true;
        }
        #endregion

        #region creator
        private class VPElementParameterCreator : VPElementFactoryCreator
        {
            public override VPElement Create(IVPItemOwner ownerDevice, IVPItemDataObject data, IVPProject ownerProject)
            {
                // create a new element
                if (data == null)
                    return null;

                // Matches item class element either by category configuration with base type
                // parameterElement, or by item type parameterElement in group PARAMETER.
                if (data.ItemClass.Value == "element" && data.ItemCategory.Value == "configuration" &&
                    data.ItemBaseType.Value == "parameterElement")
                {
                    return new VPElementParameter(ownerDevice, data, ownerProject);
                }
                
                if (data.ItemClass.Value == "element" && data.ItemType.Value == "parameterElement" && data.ItemGroup.Value == "PARAMETER")
                {
                    return new VPElementParameter(ownerDevice, data, ownerProject);
                }
                
                return null;
            }
        }
        #endregion
    }
}
