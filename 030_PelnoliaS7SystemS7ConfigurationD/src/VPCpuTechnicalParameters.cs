/*
 * Exposes a CPU's technical limits by reading named parameter values from its XML definition, the
 * element chosen by VPCpuParameterFactory. Most properties look up their value in XDefinition on
 * every access through GetValue. GetValue turns any missing definition, parameter or attribute
 * into 0. The parameter-block count and the syntax-language settings are fixed in code instead.
 */
using System;
using System.Xml.Linq;
using System.Xml.XPath;
using Pelnolia.VPSystem.VPObjects.VPComponents;

namespace Pelnolia.S7System.S7Configuration.Data
{


    /// <summary>
    /// Property names mostly map to parameter names with a lowercase first letter, apart from the
    /// casing exceptions noted below.
    /// </summary>
    public class VPCpuTechnicalParameters : IVPCpuTechnicalParameters
    {
        /// <summary>
        /// Expected to hold parameters/parameter elements with name and value attributes. It can be
        /// reassigned at any time, and later reads use the new element since nothing is cached.
        /// </summary>
        public XElement XDefinition { get; set; }

        /// <summary>
        /// Integrierte Ladespeichergrösse
        /// </summary>
        public uint IntegratedLoadingMemory
        {
            get { return GetValue("integratedLoadingMemory"); }
        }

        public uint MaxLoadingMemory
        {
            get { return GetValue("maxLoadingMemory"); }
        }

        public uint IntegratedRam
        {
            // Names are matched case-sensitively, so this one must appear in the template exactly
            // as integratedRAM, as must maxRAM below.
            get { return GetValue("integratedRAM"); }
        }

        public uint MaxRam
        {
            get { return GetValue("maxRAM"); }
        }

        public uint MemoryExpansionMmc
        {
            get { return GetValue("memoryExpansionMMC"); }
        }

        public uint NumberS7Counter
        {
            get { return GetValue("numberS7Counter"); }
        }

        public uint NumberS7Timer
        {
            get { return GetValue("numberS7Timer"); }
        }

        public uint NumberMerker
        {
            get { return GetValue("numberMerker"); }
        }

        public uint MaxNumberDatablock
        {
            get { return GetValue("maxNumberDatablock"); }
        }

        public uint MaxCountDatablocks
        {
            get { return GetValue("maxCountDatablocks"); }
        }

        public uint NumberParameterblocks
        {
			// A fixed value, not read from the definition, so the template cannot change it.
			get {return 65535;}
		}

        public uint MaxSizeOfDatablocks
        {
            get { return GetValue("maxSizeOfDatablocks"); }
        }

        public uint MaxLocalDataOfStack
        {
            get { return GetValue("maxLocalDataOfStack"); }
        }

        public uint MaxCountOBs
        {
            get { return GetValue("maxCountOBs"); }
        }

        public uint MaxCountFBs
        {
            get { return GetValue("maxCountFBs"); }
        }

        public uint MaxCountFCs
        {
            get { return GetValue("maxCountFCs"); }
        }

        public uint MaxNumberFb
        {
            // The XML name here is maxNumberFB, with capitals, while the count property uses
            // maxCountFBs.
            get { return GetValue("maxNumberFB"); }
        }

        public uint MaxNumberFc
        {
            get { return GetValue("maxNumberFC"); }
        }

        public uint InputAddressArea
        {
            get { return GetValue("inputAddressArea"); }
        }

        public uint OutputAddressArea
        {
            get { return GetValue("outputAddressArea"); }
        }

        public uint MaxInputProcessImage
        {
            get { return GetValue("maxInputProcessImage"); }
        }

        public uint MaxOutputProcessImage
        {
            get { return GetValue("maxOutputProcessImage"); }
        }

        public uint MaxDigitalInputs
        {
            get { return GetValue("maxDigitalInputs"); }
        }

        public uint MaxDigitalOutputs
        {
            get { return GetValue("maxDigitalOutputs"); }
        }

        public uint MaxDigitalInputsCentral
        {
            get { return GetValue("maxDigitalInputsCentral"); }
        }

        public uint MaxDigitalOutputsCentral
        {
            get { return GetValue("maxDigitalOutputsCentral"); }
        }

        public uint MaxAnalogInputs
        {
            get { return GetValue("maxAnalogInputs"); }
        }

        public uint MaxAnalogOutputs
        {
            get { return GetValue("maxAnalogOutputs"); }
        }

        public uint MaxAnalogInputsCentral
        {
            get { return GetValue("maxAnalogInputsCentral"); }
        }

        public uint MaxAnalogOutputsCentral
        {
            get { return GetValue("maxAnalogOutputsCentral"); }
        }

        public uint MaxPnIoDevices
        {
            get { return GetValue("maxPnIoDevices"); }
        }

        public uint MaxPowerOutputBackplaneBus
        {
            get { return GetValue("maxPowerOutputBackplaneBus"); }
        }

        /// <summary>
        /// The default language and the four syntax flags below are constants for every CPU,
        /// independent of XDefinition.
        /// </summary>
        public byte DefaultSyntaxLanguage
        {
            get { return 0; }
        }

        public bool IsAWLSyntaxAvailable
        {
            get { return true; }
        }

        public bool IsFUPSyntaxAvailable
        {
            get { return true; }
        }

        public bool IsKOPSyntaxAvailable
        {
            get { return true; }
        }

        public bool IsSCLSyntaxAvailable
        {
            get { return false; }
        }

        /// <summary>
        /// Builds an XPath from the name, takes the first matching parameter and converts its value
        /// attribute. For example, a parameter named maxRAM with value 131072 makes MaxRam return
        /// 131072, and an absent parameter returns 0.
        /// </summary>
        private uint GetValue(string parameterName)
        {
            XAttribute attribute = XDefinition?.XPathSelectElement("parameters/parameter[@name='" + parameterName + "']")?.Attribute("value");
            if (attribute != null)
                return Convert.ToUInt32(attribute.Value);
            return 0;
        }
    }
}
