/*
 * Picks an XML parameter template for the owner of a parameter configuration, finds the definition
 * in it that matches the owner's component type code and parameter class, and builds one parameter
 * group per group element of that definition. The owner must be a bus component or on-board IO.
 * The owner's type supplies the parameter class, component type and bus type. The component type
 * then selects the template file and type code. The document is loaded from the executing assembly
 * and preprocessed before it is searched. Every failure returns null, and the out definition is
 * non-null only when a match was found.
 */
using System.Collections.ObjectModel;
using System.Reflection;
using System.Xml.Linq;
using System.Xml.XPath;
using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPObjects;
using Pelnolia.VPSystem.VPObjects.Bus;
using Pelnolia.VPSystem.VPObjects.VPElements;


namespace Pelnolia.S7System.S7Configuration.Implementations
{
    /// <summary>
    /// Factory for OnBoardIO and bus components.
    /// 
    /// Templates ars Xml files defining the parameters structures.
    /// </summary>
    public static class VPS7ParameterTemplateFactory
    {
        private const string TemplateDigitalComponents = "Templates/DigitalComponentsParameters.xml";
        private const string TemplateAnalogComponents = "Templates/AnalogComponentsParameters.xml";

        /// <summary>
        /// Loads the parameter template from XML an tries to initialize the parameter 
        /// configuration with it.
        /// </summary>
        /// <param name="parameterConfiguration">The parameter configuration.</param>
        /// <param name="definition">The element containing the definition on success, otherwise null.</param>
        /// <returns>The parameter groups on success, otherwise null.</returns>
        internal static Collection<IVPS7ParameterGroup> LoadParameterDefinition(VPS7ParameterConfiguration parameterConfiguration, out XContainer definition)
        {
            definition = null;
            var paramClass = string.Empty;
            var componenttype = EVPBusComponentType.Unknown;
            var busType = EVPBusType.MasterSlave;

            // An owner of any other type leaves paramClass empty, so the method returns null at
            // the check below.
            if (parameterConfiguration.OwnerElement.ItemOwner is VPBusComponent component)
            {
                paramClass = component.ItemData.Definitions.GetValue("paramClass", "value");
                componenttype = component.BusComponentType;
                busType = component.BusType;
            }
            else if (parameterConfiguration.OwnerElement.ItemOwner is VPElementOnBoardIO io)
            {
                paramClass = io.ItemData.Definitions.GetValue("paramClass", "value");
                componenttype = io.BusComponentType;
                busType = EVPBusType.MasterSlave;
            }
            if (string.IsNullOrEmpty(paramClass))
            {
                return null;
            }
            // The class is stored before the bus type and template checks, so the configuration
            // keeps it even when no groups are returned. A non-numeric paramClass throws here.
            parameterConfiguration.ParameterClass = int.Parse(paramClass);

            // On-board IO always passes this check because its bus type is fixed to MasterSlave
            // above.
            if (busType != EVPBusType.MasterSlave)
            {
                return null;
            }

            string templateFilename;
            string typeCode;

            // The three digital types share one template file and the three analog types share the
            // other; they differ only in type code. Any other type returns null.
            switch (componenttype)
            {
                case EVPBusComponentType.DigitalInput:
                    templateFilename = TemplateDigitalComponents;
                    typeCode = "SM321";
                    break;
                case EVPBusComponentType.DigitalOutput:
                    templateFilename = TemplateDigitalComponents;
                    typeCode = "SM322";
                    break;
                case EVPBusComponentType.DigitalInputOutput:
                    templateFilename = TemplateDigitalComponents;
                    typeCode = "SM323";
                    break;
                case EVPBusComponentType.AnalogInput:
                    templateFilename = TemplateAnalogComponents;
                    typeCode = "SM331";
                    break;
                case EVPBusComponentType.AnalogOutput:
                    templateFilename = TemplateAnalogComponents;
                    typeCode = "SM332";
                    break;
                case EVPBusComponentType.AnalogInputOutput:
                    templateFilename = TemplateAnalogComponents;
                    typeCode = "SM334_335";
                    break;
                default:
                    return null;
            }

            XDocument doc = VPFileManager.Instance.LoadXDocument(templateFilename, Assembly.GetExecutingAssembly());
            if (doc == null)
            {
                return null;
            }

            // Preprocessing runs before any XPath query, so the queries below see the processed
            // document.
            VPS7XDocPreprocessor.Process(doc);

            // read the xml-file for a fitting definition
            foreach (XElement definitions in doc.XPathSelectElements($"parameterdefinitions/parameterdefinition/definition/typeCode[@value='{typeCode}']/.."))
            {
                // The outer query yields each definition element whose typeCode value matches.
                // Here ../.. climbs from the matching paramClass through definition to its parent
                // parameterdefinition, which becomes the out value. The first match wins.
                definition = definitions.XPathSelectElement($"paramClass[@value='{paramClass}']/../..");
                if (definition != null)
                {
                    break;
                }
            }

            if (definition == null)
            {
                return null;
            }

            // initialize the parameter groups
            var parameterGroups = new Collection<IVPS7ParameterGroup>();
            // A matched definition with no group elements yields an empty collection rather than
            // null.
            foreach (XElement groupXml in definition.XPathSelectElements("parametergroups/parametergroup"))
            {
                var group = new VPS7ParameterGroup(parameterConfiguration, groupXml);
                parameterGroups.Add(group);
            }

            return parameterGroups;
        }
    }
}
