/*
 * Models an I/O-style bus component built from item data and classifies it into a bus component
 * type from its type attribute. A private creator, registered with the component factory via
 * RegisterCreator, accepts component data by category or base type and returns null otherwise.
 * Construction loads a label layout from XML held in the definitions and a current-demand figure.
 * Parameter and variable elements are looked up among the component's elements each time they are
 * read, and disposal releases the variables configuration before the base disposal runs.
 */
using System.Linq;
using System.Xml.Linq;
using Pelnolia.VPSystem.VPObjects.Bus;
using Pelnolia.VPSystem.VPObjects.VPComponents.Interfaces;
using Pelnolia.VPSystem.VPObjects.VPData;
using Pelnolia.VPSystem.VPObjects.VPElements;
using Pelnolia.VPSystem.VPObjects.VPFactories;
using Pelnolia.VPSystem.VPObjects.VPLabelPrinting;
using Pelnolia.VPSystem.VPObjects.VPProjectManagement;
using Pelnolia.VPSystem.VPTypes.Enumeration;
using Pelnolia.VPSystem.VPTypes.Enumeration.Hardware;
using Pelnolia.VPSystem.VPTypes.Interfaces;

namespace Pelnolia.VPSystem.VPObjects.VPComponents
{
    public class VPComponentIo : VPBusComponent, ICmpIo
    {
        private class VPVComponentIoCreator : VPComponentFactoryCreator
        {
            public override VPComponent Create(IVPItemOwner owner, IVPItemDataObject data, IVPProject ownerProject)
            {
                if (data == null) return null;
                // ItemClass must be "component". Beyond that, any one of these suffices: category
                // "ioComponent", base type "componentSM", "componentFM" or "componentMotion", or
                // base type "componentCP" only together with category "componentSLIO". A
                // "componentCP" with another category is rejected.
                if (data.ItemClass.Value == "component" && 
                    (data.ItemCategory.Value == "ioComponent" || 
                     data.ItemBaseType.Value == "componentSM" || 
                     (data.ItemBaseType.Value == "componentCP" && 
                      data.ItemCategory.Value == "componentSLIO") || 
                      data.ItemBaseType.Value == "componentFM" || 
                      data.ItemBaseType.Value == "componentMotion"))
                {
                    return new VPComponentIo(owner, data, ownerProject);
                }
                return null;
            }
        }

        public static bool RegisterCreator()
        {
            return VPComponentFactory.Instance.RegisterCreator(new VPVComponentIoCreator());
        }

        public IElemParameterConfiguration ParameterConfiguration { get; set; }

        /// <summary>
        /// Evaluated on every access: casts each element to VPElement and returns the first that
        /// implements IElemParameter, or null if none does. Cast throws if an element is not a
        /// VPElement, and the next property behaves the same way for IElemVariables.
        /// </summary>
        public IElemParameter ElemParameter => Elements.Cast<VPElement>().FirstOrDefault(item => item is IElemParameter) as IElemParameter;
        public IElemVariables ElemVariables => Elements.Cast<VPElement>().FirstOrDefault(item => item is IElemVariables) as IElemVariables;
        public VPLabelLayoutInfo LabelLayoutInfo { get; private set; }
        public int CurrentDemand { get; private set; }

        public virtual bool HasExternalVariablesDefinition => false;

        protected VPComponentIo(IVPItemOwner owner, IVPItemDataObject data, IVPProject ownerProject)
            : base(owner, data, ownerProject)
        {
            Load();
        }

        private void Load()
        {
            var sldLabelLayoutXml = ItemData.Definitions.GetValue("labelLayout", "x_value");
            // An empty or missing layout string gives a default VPLabelLayoutInfo instead.
            // Malformed XML makes XElement.Parse throw out of the constructor.
            LabelLayoutInfo = !string.IsNullOrEmpty(sldLabelLayoutXml)
                ? VPLabelLayoutInfo.Deserialize(XElement.Parse(sldLabelLayoutXml))
                : new VPLabelLayoutInfo();

            // A missing or unparsable demand leaves CurrentDemand at 0.
            int.TryParse(ItemData.Definitions.GetValue("currentDemand", "value"), out var demand);
            CurrentDemand = demand;
        }

        protected override void OnDispose()
        {
            // The null-conditional calls skip disposal when there is no variables element or no
            // configuration. This runs before base.OnDispose.
            ElemVariables?.VariablesConfiguration?.Dispose();
            base.OnDispose();
        }

        public override EVPBusComponentType BusComponentType
        {
            get
            {
                // Any string not listed, including null, maps to Unknown. Note that
                // "componentCP343" maps to VBusInOutComponent, not VBusCpComponent.
                switch (GetTypeAttribute())
                {
                    case "componentDI":
                        return EVPBusComponentType.VBusDigitalInputComponent;
                    case "componentDO":
                        return EVPBusComponentType.VBusDigitalOutputComponent;
                    case "componentDIO":
                        return EVPBusComponentType.VBusDigitalInOutComponent;
                    case "componentAI":
                        return EVPBusComponentType.VBusAnalogInputComponent;
                    case "componentAO":
                        return EVPBusComponentType.VBusAnalogOutputComponent;
                    case "componentAIO":
                        return EVPBusComponentType.VBusAnalogInOutComponent;
                    case "componentFM":
                        return EVPBusComponentType.VBusFmComponent;
                    case "componentMotion":
                        return EVPBusComponentType.VBusMotionComponent;
                    case "componentCP":
                        return EVPBusComponentType.VBusCpComponent;
                    case "componentCP343":
                        return EVPBusComponentType.VBusInOutComponent;
                    default:
                        return EVPBusComponentType.Unknown;
                }
            }
        }
    }
}
