using System;
using System.Xml.Serialization;

namespace Pelnolia.ToolJunction.DataProvider.Tci.SerializationData.TCI
{
    /// <summary>
    /// A named parameter of a submodule, its value as text.
    /// </summary>
    [Serializable]
    [XmlType(AnonymousType = true, Namespace = "http://www.profibus.com/TCI/2006/03/TPF")]
    public class VPTciModuleItemSubmoduleItemParameterItem
    {
        [XmlAttribute()]
        public string Name { get; set; }

        [XmlAttribute()]
        public string Value { get; set; }
    }
}
