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
    public class VPTciGeneral {
        
        private string currentLanguageField;
        
        private byte selectedEntryPointField;
        
        private string commServerProgIDField;
        
        private string projectRelatedPathField;
        
        private string plcIDField;
        
        private string plcNameField;
        
        private string schemaPathField;
        
        private string displayNameESField;
        
        [XmlAttribute()]
        public string CurrentLanguage {
            get {
                return this.currentLanguageField;
            }
            set {
                this.currentLanguageField = value;
            }
        }
        
        [XmlAttribute()]
        public byte SelectedEntryPoint {
            get {
                return this.selectedEntryPointField;
            }
            set {
                this.selectedEntryPointField = value;
            }
        }
        
        [XmlAttribute("CommServer-ProgID")]
        public string CommServerProgID {
            get {
                return this.commServerProgIDField;
            }
            set {
                this.commServerProgIDField = value;
            }
        }
        
        [XmlAttribute()]
        public string ProjectRelatedPath {
            get {
                return this.projectRelatedPathField;
            }
            set {
                this.projectRelatedPathField = value;
            }
        }
        
        [XmlAttribute()]
        public string PlcID {
            get {
                return this.plcIDField;
            }
            set {
                this.plcIDField = value;
            }
        }
        
        [XmlAttribute()]
        public string PlcName {
            get {
                return this.plcNameField;
            }
            set {
                this.plcNameField = value;
            }
        }
        
        [XmlAttribute()]
        public string SchemaPath {
            get {
                return this.schemaPathField;
            }
            set {
                this.schemaPathField = value;
            }
        }
        
        [XmlAttribute()]
        public string DisplayNameES {
            get {
                return this.displayNameESField;
            }
            set {
                this.displayNameESField = value;
            }
        }
    }
}
