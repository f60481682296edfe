/*
 * Describes one parameter from an external device definition: parent and own names, identifier,
 * data type, bit and byte placement, default value, numeric limits, text reference number, value
 * item, allowed value pairs, and visibility and changeability flags. Only ParentTextId is
 * settable.
 */
using System.Collections.Generic;

namespace Pelnolia.S7System.S7Configuration.ExternalDefinitions
{
    public interface IVPExternalParameterDefinition
    {
        string ParentTextId { get; set; }

        string ParentName { get; }

        // GSD DP_ParametersDefinitions
        string Name { get; }

        int Identifier { get; }

        string DataType { get; }

        byte BitPosition { get; }

        byte EndBit { get; }

        string DefaultValue { get; }

        double MinValue { get; }

        double MaxValue { get; }

        int TextReferenceNumber { get; }

        IVPExternalParameterValueItem ValueItem { get; }

        IEnumerable<System.Tuple<double, double>> AllowedValuesList { get; }

        bool Visible { get; }

        bool IsChangeable { get; }

        uint ByteOffset { get; }
    }
}
