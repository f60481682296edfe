/*
 * Loads S7 hardware variable definitions for a bus component type from XML template files. The
 * component type selects one of five template paths, and the file is loaded through the file
 * manager with this assembly. Every "variable" element under the "variables" groups whose varClass
 * attribute matches becomes a new VPS7HardwareVariable, whose operand type comes from the varType
 * attribute and whose remaining data comes from its own XML initialisation. The method is a lazy
 * iterator, so the file is read only when the result is enumerated and again on each enumeration.
 * Unsupported component types and a missing document give an empty sequence.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using Pelnolia.S7System.Enumeration;
using Pelnolia.S7System.Interfaces;
using Pelnolia.S7System.S7Variable;
using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPObjects.Bus;
using System.Xml.XPath;
using System.Reflection;

namespace Pelnolia.S7System.S7VariableTable
{
    internal class VPHardwareVariablesTemplateFactory
    {
        private static readonly string TemplateDigitalComponents = "Templates/DigitalComponentsVariables.xml";
        private static readonly string TemplateAnalogComponents = "Templates/AnalogComponentsVariables.xml";
        private static readonly string TemplateCpComponents = "Templates/CpComponentsVariables.xml";
        private static readonly string TemplateFmComponents = "Templates/FmComponentsVariables.xml";
        private static readonly string TemplateMotionComponents = "Templates/MotionComponentsVariables.xml";

        public static IEnumerable<VPS7HardwareVariable> LoadVariablesDefinition(EVPBusComponentType componentType, int varClass)
        {
            string templateFile;

            // Default shares the digital template; any type not listed ends the sequence without
            // loading a file.
            switch (componentType)
            {
                case EVPBusComponentType.Default: 
                case EVPBusComponentType.DigitalInput: 
                case EVPBusComponentType.DigitalOutput: 
                    templateFile = TemplateDigitalComponents; 
                    break;

                case EVPBusComponentType.AnalogInput:
                case EVPBusComponentType.AnalogOutput:
                case EVPBusComponentType.AnalogInputOutput:
                    templateFile = TemplateAnalogComponents;
                    break;

                case EVPBusComponentType.CpCommunicationProcessor: 
                    templateFile = TemplateCpComponents; 
                    break;
                    
                case EVPBusComponentType.FmTechProcessor: 
                    templateFile = TemplateFmComponents; 
                    break;

                case EVPBusComponentType.FmMotionControl: 
                    templateFile = TemplateMotionComponents; 
                    break;

                default: 
                    yield break;
            }

            var xTemplateDocument = VPFileManager.Instance.LoadXDocument(templateFile, Assembly.GetExecutingAssembly());
            if (xTemplateDocument == null)
            {
                yield break;
            }

            // The path is relative to the document, so the root element must be
            // "variableDefinitions"; varClass is compared as text, for example varClass='3'.
            IEnumerable<XElement> xVariables = xTemplateDocument.XPathSelectElements(string.Format("variableDefinitions/variables[@varClass='{0}']", varClass));
            foreach (var xVariableGroup in xVariables)
            {
                var xGroupVariables = xVariableGroup.XPathSelectElements("variable");

                foreach (var xVariable in xGroupVariables)
                {
                    var operandType = GetOperandType(xVariable);
                    // The operand type is set before initialisation from the XML element.
                    var def = new VPS7HardwareVariable{OperandType = operandType};
                    ((IVPS7Variable)def).Inititalize(xVariable);
                    yield return def;
                }
            }
        }

        /// <summary>
        /// Requires a varType attribute on every variable element, because a missing attribute
        /// leaves Attribute null and reading Value throws. IN maps to Input, OUT to Output, and any
        /// other text to UnKnown.
        /// </summary>
        private static EVPS7VariableOperandType GetOperandType(XElement xVariable)
        {
            var varTypeStr = xVariable.Attribute("varType").Value;
            if (varTypeStr == "IN")
            {
                return EVPS7VariableOperandType.Input;
            }
            return varTypeStr == "OUT" ? EVPS7VariableOperandType.Output : EVPS7VariableOperandType.UnKnown;
        }
    }
}
