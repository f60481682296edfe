/*
 * XML names: absolute XPath strings for the solution, project and component levels, then element
 * names, attribute names, attribute values and keys for copy actions. The paths nest, each adding
 * a level under the one before, so they match only a document whose root element is named "item".
 */
namespace Pelnolia.VPSystem.VPTypes.Constants
{
    public struct SVPXmlConstants
    {
        public const string CryptoIdentifier = "CRYPTO_IDENTIFIER_PLACEHOLDER";

        public const string XmlPathSolution = "/item";
        /// <summary>
        /// Selects every item element directly under the root item, not deeper ones.
        /// </summary>
        public const string XmlPathProject = "/item/item";
        /// <summary>
        /// Matches components only at this exact depth; a component one level deeper, or under an
        /// element other than device, is not found.
        /// </summary>
        public const string XmlPathComponents = "/item/item/device/component";

        /// <summary>
        /// XML element and attribute names are case-sensitive, so these strings must match the
        /// document's spelling and case exactly.
        /// </summary>
        public const string ElementComponent = "component";
        public const string ElementObjectData = "objectData";
        public const string ElementElement = "element";
        public const string ElementDefinitions = "definitions";
        public const string ElementDefinition = "definition";
        public const string ElementConfigurations = "configurations";
        public const string ElementConfiguration = "configuration";
        public const string ElementAttributes = "attributes";
        public const string ElementAttribut = "attribute";

        public const string AttribId = "id";
        public const string AttribName = "name";
        public const string AttribType = "type";
        public const string AttribCodeUnit = "codeUnit";
        public const string AttribClass = "class";
        public const string AttribCategory = "category";
        public const string AttribLink = "link";
        public const string AttribSort = "sort";
        public const string AttribGroup = "group";
        public const string AttribBaseType = "base_type";
        public const string AttribDescId = "description_id";
        public const string AttribDescTag = "description_tag";
        public const string AttribDescTagId = "description_tag_id";
        public const string AttribDescText = "description_text";
        public const string AttribOwnerLink = "ownerLink";
        public const string AttribValueType = "value_type";
        public const string AttribValue = "value";
        public const string AttribBinaryValue = "v_value";
        public const string AttribXValue = "x_value";

        public const string AttribValElementCollection = "elementCollection";
        public const string AttribValComponentCpu = "componentCPU";
        public const string AttribValS7Project = "s7Project";
        public const string AttribValSolution = "projectSolution";
        public const string AttribValProject = "project";
        /// <summary>
        /// These last strings are in PascalCase, unlike the camel and snake case names above.
        /// </summary>
        public const string SerializedElementsAttributeActionType = "ProjectTreeActionType";
        public const string CopiedElementsAttributeContentType = "ElementContentType";
        public const string ProjectTreeCopyAction = "ProjectTreeCopyAction";
        public const string VariablesCopyAction = "VariablesCopyAction";
        public const string VariablesActionType = "VariablesActionType";
        public const string VariablesOriginalOwnerId = "VariablesOriginalOwnerId";
    }
}
