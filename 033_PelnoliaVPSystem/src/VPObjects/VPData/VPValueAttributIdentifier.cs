/*
 * Holds the string keys for value attributes as const fields of one static class. They cover
 * template and resource references, identity and owner and parent links, creation and modification
 * fields, the value in several forms, and classification such as class, type, group and sort
 * order. Being const, each value is compiled into referencing assemblies, so a changed key reaches
 * callers only after they are rebuilt.
 */
namespace Pelnolia.VPSystem.VPObjects.VPData
{
    /// <summary>
    ///     Verfügbare Attribut Identifier für Values
    /// </summary>
    public static class VPValueAttributIdentifier
    {
        /// <summary>
        /// The template keys use a "template_" prefix in snake case, but they do not all mirror the
        /// plain keys below. For example, TEMPLATEINFOID is "template_info_id" while INFOID is
        /// "ressourcenId", and TEMPLATEDATALINK is "template_link" while DATALINK is "link".
        /// </summary>
        public const string TEMPLATEID = "template_id";
        public const string TEMPLATEDATALINK = "template_link";
        public const string TEMPLATEGROUPID = "template_group_id";
        public const string TEMPLATENAME = "template_name";
        public const string TEMPLATEOWNER = "template_owner";
        public const string TEMPLATEINFOID = "template_info_id";
        public const string TEMPLATEINFOLINK = "template_info_link";
        public const string TEMPLATEINFOTAG = "template_info_tag";
        public const string TEMPLATEINFOTAGID = "template_info_tagid";
        public const string TEMPLATEINFOTEXT = "template_info_text";

        public const string ID = "id";
        public const string DATALINK = "link";
        public const string NAME = "name";
        public const string OWNERLINK = "ownerlink";
        public const string OWNERID = "ownerid";
        public const string CATALOGID = "catalogId";
        public const string ORDER = "order";
        public const string VERSION = "version";
        public const string INFOID = "ressourcenId";
        public const string INFOLINK = "ressourcenLink";
        public const string INFOTAG = "ressourcenTag";
        public const string INFOTAGID = "ressourcenTagId";
        public const string INFODEFAULTTEXT = "ressourcenDefaultText";
        public const string INFOTEXT = "description";
        public const string INFOTIMESTAMP = "ressourcenTimestamp";
        public const string TIMESTAMP = "timestamp";
        public const string PARENTID = "parentid";
        public const string PARENTLINK = "parentlink";

        public const string COMMENT = "comment";

        public const string CREATIONTIME = "creationtime";        
        public const string MODIFICATIONTIME = "modificationtime";
        public const string CREATIONUSER = "creationUser";
        public const string CREATIONUSERID = "creationUserid";
        public const string MODIFICATIONUSER = "modificationUser";
        public const string MODIFICATIONUSERID = "modificationUserid";

        public const string VALUETYPE = "valuetype";
        /// <summary>
        /// RAWVALUE, XVALUE and VALUE are three distinct strings, "v_value", "x_value" and "value",
        /// so each form of a value is held under its own attribute.
        /// </summary>
        public const string RAWVALUE = "v_value";
        public const string XVALUE = "x_value"; // Markierte Werte für z.B. UI
        public const string VALUE = "value"; // Markierte Werte für z.B. UI

        public const string CLASS = "class";
        public const string BASETYPE = "basetype";
        public const string TYPE = "type";
        public const string GROUP = "group";
        public const string CATEGORY = "category";
        public const string SORT = "sort";
        public const string ICON = "icon";
        public const string PICTURE = "picture";
        public const string AUTHOR = "author";
        public const string BASELINK = "base_link";

        /// <summary>
        /// Unlike the other members, this one is named in Pascal case and its value is all upper
        /// case, "ISCOPY". An ordinal lookup with "isCopy" would not find it.
        /// </summary>
        public const string IsCopy = "ISCOPY";
    }
}
