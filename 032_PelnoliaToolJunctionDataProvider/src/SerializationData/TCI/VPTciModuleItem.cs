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
    public class VPTciModuleItem {
        
        private VPTciModuleItemParameterItem[] parameterListField;
        
        private VPTciModuleItemSubmoduleItem[] submoduleListField;
        
        private string nameField;
        
        private bool isSelectedField;
        
        private string moduleReferenceField;
        
        [XmlArrayItem("ParameterItem", IsNullable=false)]
        public VPTciModuleItemParameterItem[] ParameterList {
            get {
                return this.parameterListField;
            }
            set {
                this.parameterListField = value;
            }
        }
        
        [XmlArrayItem("SubmoduleItem", IsNullable=false)]
        public VPTciModuleItemSubmoduleItem[] SubmoduleList {
            get {
                return this.submoduleListField;
            }
            set {
                this.submoduleListField = value;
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
        public string ModuleReference {
            get {
                return this.moduleReferenceField;
            }
            set {
                this.moduleReferenceField = value;
            }
        }
    }
}
