namespace Pelnolia.Communication.Types {
    using System.Xml.Serialization;
    using Pelnolia.VPSystem.VPObjects;


    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(TypeName = "root")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public class VPRoot {
        
        private VPEnums _enumsField;
        
        private VPEvents _eventsField;

        [System.Xml.Serialization.XmlElementAttribute("Enums", typeof(VPEnums), Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public VPEnums Enums {
            get {
                return this._enumsField;
            }
            set {
                this._enumsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("Events", typeof(VPEvents), Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public VPEvents Events {
            get {
                return this._eventsField;
            }
            set {
                this._eventsField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true,TypeName = "Enums")]
    public class VPEnums {
        
        private System.Collections.ObjectModel.ObservableCollection<VPEnum> _enumField;

        [System.Xml.Serialization.XmlElementAttribute("Enum", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public System.Collections.ObjectModel.ObservableCollection<VPEnum> Enum {
            get {
                return this._enumField;
            }
            set {
                this._enumField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true,TypeName = "Enum")]
    public class VPEnum : VPObject {
        
        private System.Collections.ObjectModel.ObservableCollection<VPEnumItem> _enumItemField;
        
        private string _descriptionField;

        [System.Xml.Serialization.XmlElementAttribute("EnumItem", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public System.Collections.ObjectModel.ObservableCollection<VPEnumItem> EnumItem {
            get {
                return this._enumItemField;
            }
            set {
                this._enumItemField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Description {
            get {
                return this._descriptionField;
            }
            set {
                this._descriptionField = value;
                OnPropertyChanged("Description");
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true,TypeName = "EnumItem")]
    public class VPEnumItem : VPObject {
        
        private string _descriptionField;
        
        private string _valueField;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Description {
            get {
                return this._descriptionField;
            }
            set {
                this._descriptionField = value;
                OnPropertyChanged("Description");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Value {
            get {
                return this._valueField;
            }
            set {
                this._valueField = value;
                OnPropertyChanged("Value");
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class VPEvents {
        
        private System.Collections.ObjectModel.ObservableCollection<VPEvent> _eventField;

        [System.Xml.Serialization.XmlElementAttribute("Event", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public System.Collections.ObjectModel.ObservableCollection<VPEvent> Event {
            get {
                return this._eventField;
            }
            set {
                this._eventField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class VPEvent : VPObject {
        
        private System.Collections.ObjectModel.ObservableCollection<VPInfo> _informationsField;
        
        private string _idField;
        
        private string _descriptionField;

        [System.Xml.Serialization.XmlArrayAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [System.Xml.Serialization.XmlArrayItemAttribute("Info", typeof(VPInfo), Form=System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable=false)]
        public System.Collections.ObjectModel.ObservableCollection<VPInfo> Informations {
            get {
                return this._informationsField;
            }
            set {
                this._informationsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Id {
            get {
                return this._idField;
            }
            set {
                this._idField = value;
                OnPropertyChanged("Id");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Description {
            get {
                return this._descriptionField;
            }
            set {
                this._descriptionField = value;
                OnPropertyChanged("Description");
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class VPInfo : VPObject {
        
        private System.Collections.ObjectModel.ObservableCollection<VPData> _dataField;
        
        private string _nameField;

        [System.Xml.Serialization.XmlElementAttribute("Data", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public System.Collections.ObjectModel.ObservableCollection<VPData> Data {
            get {
                return this._dataField;
            }
            set {
                this._dataField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Name {
            get {
                return this._nameField;
            }
            set {
                this._nameField = value;
                OnPropertyChanged("Name");
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class VPData : VPObject
    {     
        private System.Collections.ObjectModel.ObservableCollection<VPVisibilityTrigger> _visibilityTriggerField;

        private string _bitPosField;

        private string _bitLengthField;

        private string _outputFormatStringField;

        private string _descriptionField;

        private string _dataTypeField;

        private string _typeField;

        [System.Xml.Serialization.XmlElementAttribute("VisibilityTrigger", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public System.Collections.ObjectModel.ObservableCollection<VPVisibilityTrigger> VisibilityTrigger
        {
            get {
                return this._visibilityTriggerField;
            }
            set {
                this._visibilityTriggerField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string BitPos {
            get {
                return this._bitPosField;
            }
            set {
                this._bitPosField = value;
                OnPropertyChanged("BitPos");
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string BitLength {
            get {
                return this._bitLengthField;
            }
            set {
                this._bitLengthField = value;
                OnPropertyChanged("BitLength");
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string OutputFormatString {
            get {
                return this._outputFormatStringField;
            }
            set {
                this._outputFormatStringField = value;
                OnPropertyChanged("OutputFormatString");
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Description {
            get {
                return this._descriptionField;
            }
            set {
                this._descriptionField = value;
                OnPropertyChanged("Description");
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string DataType {
            get {
                return this._dataTypeField;
            }
            set {
                this._dataTypeField = value;
                OnPropertyChanged("DataType");
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Type {
            get {
                return this._typeField;
            }
            set {
                this._typeField = value;
                OnPropertyChanged("Type");
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class VPVisibilityTrigger : VPObject
    {
        private string _bitPosField;

        private string _bitLengthField;

        private string _valueField;

        private string _valueTypeField;
        
        private bool _valueIndicator;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string BitPos {
            get {
                return this._bitPosField;
            }
            set {
                this._bitPosField = value;
                OnPropertyChanged("BitPos");
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string BitLength {
            get {
                return this._bitLengthField;
            }
            set {
                this._bitLengthField = value;
                OnPropertyChanged("BitLength");
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Value {
            get {
                return this._valueField;
            }
            set {
                this._valueField = value;
                OnPropertyChanged("Value");
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ValueType {
            get {
                return this._valueTypeField;
            }
            set {
                this._valueTypeField = value;
                OnPropertyChanged("ValueType");
            }
        }

        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool ValueIndicator {
            get {
                return this._valueIndicator;
            }
            set {
                this._valueIndicator = value;
                OnPropertyChanged("ValueIndicator");
            }
        }
    }            
}
