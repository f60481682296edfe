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
    public class VPTciDeviceItem {
        
        private VPTciParameterItem[] parameterListField;
        
        private VPTciModuleItem[] moduleListField;
        
        private string nameField;
        
        private bool isSelectedField;
        
        private string deviceReferenceField;
        
        private string deviceCommReferenceField;
        
        [XmlArrayItem("ParameterItem", IsNullable=false)]
        public VPTciParameterItem[] ParameterList {
            get {
                return this.parameterListField;
            }
            set {
                this.parameterListField = value;
            }
        }
        
        [XmlArrayItem("ModuleItem", IsNullable=false)]
        public VPTciModuleItem[] ModuleList {
            get {
                return this.moduleListField;
            }
            set {
                this.moduleListField = value;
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
        public string DeviceReference {
            get {
                return this.deviceReferenceField;
            }
            set {
                this.deviceReferenceField = value;
            }
        }
        
        [XmlAttribute()]
        public string DeviceCommReference {
            get {
                return this.deviceCommReferenceField;
            }
            set {
                this.deviceCommReferenceField = value;
            }
        }
    }
}
