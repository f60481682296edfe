/*
 * Contract for a group of parameters that also acts as a parameter owner. It holds all parameters
 * and the configurable subset, masks and their definitions, a group identifier and byte length. It
 * converts the group to and from binary streams and XML and can produce extended text. Owner
 * points to the block that holds the group.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using System;
using Pelnolia.S7System.S7Configuration.ExternalDefinitions;

namespace Pelnolia.S7System.S7Configuration
{
    public interface IVPS7ParameterGroup : IVPS7ParameterOwner
    {
        event EventHandler ChangeParameterValueEvent;
        bool IsDefault { get; }
        bool IsOverrideParameter { get; set; }
        bool IgnoreGroup { get; set; }

        IEnumerable<IVPS7Parameter> Parameters { get; set; }
        IEnumerable<IVPS7Parameter> ConfigurableParameters { get; }

        string Caption { get; }
        IVPS7BlockParameterGroupOwner Owner { get; set; }
        byte GroupIdentifier { get; set; }
        int ByteLenght { get; set; }
        string HexParameter { get; }
        List<IVPS7ParameterMask> ParameterMasks { get; }
        IEnumerable<IVPS7ParameterMaskDefinition> ParameterMaskDefinitions { get; }

        bool AlwaysCreate { get; set; }

        string ToExtendedString();

        /// <summary>
        /// Reads the group from blockStream beginning at startIndex; the bool reports success.
        /// </summary>
        bool ExtractStream(byte[] blockStream, int startIndex);

        byte[] CreateStream();

        /// <summary>
        /// Overload that chooses whether a header is included in the produced bytes.
        /// </summary>
        byte[] CreateStream(bool bWithHeader);

        /// <summary>
        /// Passed by ref, so the implementation may swap the caller's container.
        /// </summary>
        void SaveTo(ref System.Xml.Linq.XContainer xContainer);

        void LoadFrom(XElement xElement);

        XDocument SerializeToXml();

        /// <summary>
        /// The two overloads pair an int with either a device definition or a module definition.
        /// </summary>
        void ChangeGsdLanguage(Tuple<int, IVPExternalDevice> gsdStation);
        void ChangeGsdLanguage(Tuple<int, IVPExternalDeviceModule> gsdStation);
    }
}
