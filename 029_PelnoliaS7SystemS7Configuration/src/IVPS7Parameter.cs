/*
 * Contract for one configurable parameter: display caption and info text, identifier, a value
 * object, nested sub-parameters, visibility and changeability flags, its owner and XML definition,
 * and an attached external parameter definition.
 */
using System.Xml.Linq;
using Pelnolia.S7System.S7Configuration.ExternalDefinitions;
using Pelnolia.S7System.S7Configuration.Language;
using Pelnolia.S7System.S7Datatype.Base;
using Pelnolia.VPSystem.VPFunctions;

namespace Pelnolia.S7System.S7Configuration
{
    public interface IVPS7Parameter
    {
        bool IsInfoEnabled { get; set; }
        string InfoText { get; }
        bool IsDefault { get; }

        /// <summary>
        /// Name in der Anzeige
        /// </summary>
        string Caption { get; }

        int Identifier { get; set; }
        /// <summary>
        /// Looks up a parameter by identifier, the same key that the owner's indexer uses.
        /// </summary>
        IVPS7Parameter this[int parameterIdentifier] { get; }

        System.Collections.ObjectModel.Collection<IVPS7Parameter> SubParameters { get; set; }
        IVPS7ParameterValue Value { get; set; }
        string ValueAsString { get; set; }
        bool IsVisible { get; set; }
        bool IsChangable { get; set; }
        IVPExternalParameterDefinition GsdParameter { get; set; }
        IVPS7ParameterOwner Owner { get; set; }
        System.Xml.Linq.XContainer Definition { get; set; }
        bool HasParentNode { get; }
        string ParentNodeText { get; }


        void WriteValue(byte[] binary);

        void ReadValue();

        /// <summary>
        /// The container is passed by ref, so an implementation may replace the caller's container
        /// object and not only add to it.
        /// </summary>
        void SaveTo(ref System.Xml.Linq.XContainer xContainer);

        void LoadFrom(XElement xElement);

        /// <summary>
        /// Takes a replacement external definition of the same type as GsdParameter.
        /// </summary>
        void ChangeGsdLanguage(IVPExternalParameterDefinition gsdParameter);
    }
}
