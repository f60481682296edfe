namespace Pelnolia.VPSystem.VPTypes.Constants.Keys
{
    /// <summary>
    /// Element, attribute and data key names of the XML form of a data object. The data keys
    /// (value, x_value, valuetype, link, ressourcenTag, ressourcenDefaultText) are the same names
    /// under which the data objects hold their values.
    /// </summary>
    public static class VPDataObjectKeys
    {
        public const string ObjectData = "objectData";
        public const string Attributes = "attributes";
        public const string Attribute = "attribute";
        public const string Configurations = "configurations";
        public const string Configuration = "configuration";
        public const string Definitions = "definitions";
        public const string Definition = "definition";
        public const string Value = "value";

        public const string Attribute_ID = "id";
        public const string Attribute_Link = "link";
        public const string Attribute_Name = "name";
        public const string Attribute_Sort = "sort";
        public const string Attribute_Class = "class";
        public const string Attribute_Type = "type";
        public const string Attribute_Category = "category";
        public const string Attribute_Group = "group";
        public const string Attribute_BaseType = "basetype";
        public const string Attribute_ValueType = "valuetype";
        public const string Attribute_Value = "value";
        public const string Attribute_V_Value = "v_value";
        public const string Attribute_X_Value = "x_value";
        public const string Attribute_Description_ID = "descriptionId";
        public const string Attribute_Description_Tag = "descriptionTag";
        public const string Attribute_Description_Tag_ID = "descriptionTagId";
        public const string Attribute_Description_Text = "descriptionText";

        public const string ResourcenTag = "ressourcenTag";
        public const string ResourcenDefaultText = "ressourcenDefaultText";
    }
}
