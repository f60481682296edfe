/*
 * Holds, as static readonly strings, XML element and attribute names for S7 parameter definitions,
 * so each name is spelled in one place; "definition", "configuration" and "defaultValue" equal the
 * literals the parameter mask reads directly.
 */
using System;
using System.Xml.XPath;
using Pelnolia.VPSystem.VPObjects;
using Pelnolia.VPSystem.VPTypes.Extension;
using Pelnolia.VPSystem.VPManagement.Language;

namespace Pelnolia.S7System.S7Configuration.Implementations
{
    internal static class VPS7ParameterValueConsts
    {
        internal static readonly string Definition = "definition";
        internal static readonly string Configuration = "configuration";

        internal static readonly string ValidValues = "validValues";
        internal static readonly string IsEditable = "isEditable";
        internal static readonly string DefaultValue = "defaultValue";
        internal static readonly string ValidValue = "validValue";

        internal static readonly string DataType = "dataType";
        internal static readonly string MinValue = "minValue";
        internal static readonly string MaxValue = "maxValue";

        internal static readonly string BytePosition = "bytePos";
        internal static readonly string ByteLenght = "byteLenght";

        internal static readonly string BitPosition = "bitPos";
        internal static readonly string EndBit = "endBit";

        internal static readonly string Converter = "converter";
        internal static readonly string ConverterParameter = "converterParameter";
        internal static readonly string Locked = "locked";
    }
}
