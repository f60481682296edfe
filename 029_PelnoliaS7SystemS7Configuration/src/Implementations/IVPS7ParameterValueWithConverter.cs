/*
 * Parameter value carrying a converter and its parameter string. The string is readable and
 * settable here, unlike the write-only setter on the converter itself.
 */
using System;
using Pelnolia.S7System.S7Configuration.ExternalDefinitions;
using Pelnolia.S7System.S7Configuration.Language;
using Pelnolia.S7System.Interfaces;
using Pelnolia.S7System.S7Datatype.Base;
using Pelnolia.VPSystem.VPFunctions;
using Pelnolia.VPSystem.VPManagement.Language;
using Pelnolia.VPSystem.VPTypes;

namespace Pelnolia.S7System.S7Configuration.Implementations
{
    public interface IVPS7ParameterValueWithConverter : IVPS7ParameterValue
    {
        string ConverterParameter { get; set; }
        IVPS7ParameterValueConverter Converter { get; }
    }

}
