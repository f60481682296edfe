/*
 * Looks up CPU parameter definitions in four XML templates loaded from this assembly, selecting by
 * the CPU's parameter class or by an SDB number. Technical and OB definitions are wrapped in
 * parameter objects. The standard and specific SDB definitions are returned as raw XML. Each
 * lookup yields null when nothing matches.
 */
using System.Reflection;
using System.Xml.Linq;
using System.Xml.XPath;
using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPObjects.VPComponents;
using Pelnolia.VPSystem.VPObjects.VPComponents.Interfaces;


namespace Pelnolia.S7System.S7Configuration.Data
{
    /// <summary>
    /// Factory die die CPU-PArameter herstellt
    /// </summary>
    public static class VPCpuParameterFactory
    {      
        /// <summary>
        /// Relative template paths, each handed to VPFileManager.LoadXDocument together with this
        /// assembly.
        /// </summary>
        private const string CpuStandardParameters = "Templates/CpuStandardParameters.xml";
        private const string CpuSpecificParameters = "Templates/CpuSpecificParameters.xml";
        private const string TemplateCpuTechnicalParameters = "Templates/CpuTechnicalParameters.xml";
        private const string TemplateCpuObParameters = "Templates/CpuObParameters.xml";


        /// <summary>
        /// Die technischen CPU-Parameter bekommen
        /// </summary>
        /// <param name="cpu">CPU, deren Parameterklasse bestimmt, wie die Parameter bestimmt werden sollen</param>
        public static IVPCpuTechnicalParameters LoadParameterDefinition(ICmpCpu cpu)
        {
            // The template is loaded on every call; nothing here caches it.
            XDocument xDocument = VPFileManager.Instance.LoadXDocument(TemplateCpuTechnicalParameters, Assembly.GetExecutingAssembly());
            // The match is the paramClass element whose value equals the CPU's class. The two
            // parent steps climb past definition to the enclosing cpuParameters element, whose
            // parameters/parameter children VPCpuTechnicalParameters reads.
            XElement xElement = xDocument?.XPathSelectElement(string.Format("cpuTechnicalParameters/cpuParameters/definition/paramClass[@value='{0}']/../..", cpu.CpuTechnicalParameterClass));
            if (xElement != null)
                return new VPCpuTechnicalParameters(){XDefinition = xElement};
            return null;
        }

        /// <summary>
        /// Obparameter
        /// </summary>
        public static IVPCpuObParameters LoadObParameterDefinition(ICmpCpu cpu)
        {
            XDocument xDocument = VPFileManager.Instance.LoadXDocument(TemplateCpuObParameters, Assembly.GetExecutingAssembly());
            XElement xElement = xDocument?.XPathSelectElement(string.Format("cpuObParameters/obParameters[@paramClass='{0}']", cpu.CpuObParamClass));
            if (xElement != null)
                return new VPCpuObParameters(){XDefinition = xElement};
            return null;
        }
        
        /// <summary>
        /// Die standard CPU-Parameter für einen bestimmten Baustein bekommen
        /// </summary>
        /// <param name="blockNumber">Nummer des SDB</param>
        public static XContainer LoadCpuStandardParameterDefinition(VPComponentCpu cpu, ushort blockNumber)
        {
            XDocument xDocument = VPFileManager.Instance.LoadXDocument(CpuStandardParameters, Assembly.GetExecutingAssembly());
            // Returns the sdbdefinition whose definition child has the given number; for example,
            // blockNumber 5 selects the parent of the definition numbered 5. The first match wins.
            return xDocument?.XPathSelectElement(string.Format("sdbdefinitions/sdbdefinition/definition[@number='{0}']/..", blockNumber));
        }

        /// <summary>
        /// Die spzifischen CPU-Parameter einer bestimmten Cpu bekommen
        /// </summary>
        /// <param name="cpu">CPU, deren Parameterklasse bestimmt werden soll</param>
        /// <param name="blockNumber">Nummer des SDB</param>
        public static XContainer LoadCpuSpecificParameterDefinition(VPComponentCpu cpu, ushort blockNumber)
        {
            XDocument xDocument = VPFileManager.Instance.LoadXDocument(CpuSpecificParameters, Assembly.GetExecutingAssembly());
            // Narrows first to the sdbdefinitions block of the CPU's parameter class, then picks
            // the SDB inside it, so a missing class or a missing number both give null.
            XElement xElement = xDocument?.XPathSelectElement(string.Format("cpuParameters/sdbdefinitions[@paramClass='{0}']", cpu.CpuParameterClass));
            return xElement?.XPathSelectElement(string.Format("sdbdefinition/definition[@number='{0}']/..", blockNumber));
        }
    }
}
