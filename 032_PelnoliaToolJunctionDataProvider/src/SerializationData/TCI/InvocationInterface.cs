using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml.Serialization;

namespace Pelnolia.ToolJunction.DataProvider.Tci.SerializationData.TCI
{
    [GeneratedCode("xsd", "4.6.1055.0")]
    [Serializable]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [XmlType(AnonymousType = true, Namespace = "http://www.profibus.com/TCI/2006/03/TPF")]
    [XmlRoot(Namespace = "http://www.profibus.com/TCI/2006/03/TPF", IsNullable = false)]
    public class InvocationInterface
    {
        private VPTciConformanceClass conformanceClassField;

        private VPTciGeneral generalField;

        private VPTciSubSystemItem[] subsystemListField;

        public VPTciConformanceClass ConformanceClass
        {
            get
            {
                return this.conformanceClassField;
            }
            set
            {
                this.conformanceClassField = value;
            }
        }

        public VPTciGeneral General
        {
            get
            {
                return this.generalField;
            }
            set
            {
                this.generalField = value;
            }
        }

        [XmlArrayItem("SubsystemItem", IsNullable = false)]
        public VPTciSubSystemItem[] SubsystemList
        {
            get
            {
                return this.subsystemListField;
            }
            set
            {
                this.subsystemListField = value;
            }
        }
    }

}
