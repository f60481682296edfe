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
    public class VPTciModuleItemSubmoduleItem {
        
        private VPTciModuleItemSubmoduleItemParameterItem[] parameterListField;
        
        private string nameField;
        
        private bool isSelectedField;
        
        private string submoduleReferenceField;
        
        [XmlArrayItem("ParameterItem", IsNullable=false)]
        public VPTciModuleItemSubmoduleItemParameterItem[] ParameterList {
            get {
                return this.parameterListField;
            }
            set {
                this.parameterListField = value;
            }
        }
        
        [XmlAttribute()]
        public string Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
        
        [XmlAttribute()]
        public bool IsSelected {
            get {
                return this.isSelectedField;
            }
            set {
                this.isSelectedField = value;
            }
        }
        
        [XmlAttribute()]
        public string SubmoduleReference {
            get {
                return this.submoduleReferenceField;
            }
            set {
                this.submoduleReferenceField = value;
            }
        }
    }
}
