/*
 * Builds the command set for an item from the registered command configuration XML.
 * GenerateCommands reads that document and uses EqualAttributes to select every item element under
 * Pelnolia.Commands whose match attributes fit the item's data. It turns each child item element
 * of a match into a separator or a command. A command gets its caption, identifier, parameter,
 * placement flags, an optional key binding from PathKeygesture and the item as executer, and then
 * a feature toggle decides whether it is added. Null is returned when the item has no data or no
 * configuration document is available.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using System.Xml.Linq;
using System.Xml.XPath;
using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPManagement.CommandManagement;
using Pelnolia.VPSystem.VPManagement.Language;
using Pelnolia.VPSystem.VPObjects;
using Pelnolia.VPSystem.VPObjects.VPData;
using Pelnolia.VPSystem.VPTypes.Constants;
using Pelnolia.VPSystem.VPCommandImpl.Commands;
using Pelnolia.VPSystem.VPCommandImpl.Language;
using Pelnolia.VPSystem.VPManagement.ConfigurationsManagement.Toggle;

namespace Pelnolia.VPSystem.VPCommandImpl
{
    /// <summary>
    ///     Generator class to generate <see cref="VPCommand" /> objects
    ///     by using the command configuration
    /// </summary>
    public class VPCommandFactory : IVPCommandFactory
    {
        #region IVPCommandFactory Members

        public VPCommands GenerateCommands(IVPItem vpItem)
        {
            // An item without data gets null rather than an empty set; EqualAttributes also relies
            // on ItemData.
            if(vpItem.ItemData == null)
                return null;

            // gets the command configuration document
            XDocument configurationSource = null;

            // The configuration must be registered under the command interfaces id, and its Source
            // must be an XDocument; in any other case the method returns null.
            if (VPBindingManager.Instance.ConfigurationManager.IsRegistered(SVPConfigurationConstants.CommandInterfacesId))
                configurationSource =
                    VPBindingManager.Instance.ConfigurationManager[SVPConfigurationConstants.CommandInterfacesId].Source as
                        XDocument;

            if (configurationSource == null)
                return null;

            // get all commands with equal configuration
            IEnumerable<IEnumerable<XElement>> collection =
                from element in configurationSource.Descendants("Pelnolia.Commands").Descendants("item")
                where EqualAttributes(vpItem, element)
                select element.Elements("item");

            // add all commands to command list
            VPCommands vpCommands = new VPCommands();
            // Descendants matches item elements at any depth, so the command items themselves are
            // tested too. One that has none of the five match attributes matches every item and
            // contributes its own item children. Each match yields its direct item children as one
            // group.
            foreach (IEnumerable<XElement> elements in collection)
            {
                foreach (XElement elem in elements)
                {
                    VPCommand cmd;
                    // A separator requires isSeparator to be present and true. It gets only
                    // placement flags: no executer, caption, key binding or toggle check.
                    if (elem.Attribute("isSeparator") != null && (bool) elem.Attribute("isSeparator"))
                    {
                        var cmdSeporator = new VPCommandSeparator();
                        cmdSeporator.AppendCommonAttributes(elem);
                        if (elem.Attribute("isMain") != null)
                            cmdSeporator.UiPlacement.IsMainMenu = (bool) elem.Attribute("isMain");
                        vpCommands.Add(cmdSeporator);
                    }
                    else
                    {
                        if (elem.Attribute("cmdType") != null)
                        {
                            // An unknown cmdType value falls back to a plain VPCommand, the same
                            // as a missing attribute.
                            switch (elem.Attribute("cmdType").Value)
                            {
                                case "withUserControl":
                                    cmd = new VPUserControlCommand();
                                    break;
                                case "checkable":
                                    cmd = new VPCheckableCommand(null, null);
                                    break;
                                default:
                                    cmd = new VPCommand(null, null);
                                    break;
                            }
                        }
                        else
                        {
                            cmd = new VPCommand(null, null);
                        }

                        cmd.CommandExecuter = vpItem as IVPCommandExecuter;

                        // The caption attribute must exist, because its Value is read directly. An
                        // empty caption gives CaptionId int.MaxValue, and a non-empty one must be
                        // an integer or the cast throws FormatException.
                        if (!string.IsNullOrEmpty(elem.Attribute("caption").Value))
                        {
                               cmd.Title.CaptionId = (int) elem.Attribute("caption");
                        }
                        else
                        {
                            cmd.Title.CaptionId = int.MaxValue;
                        }

                       // The param attribute serves as both the identifier name and the command
                       // parameter; when it is absent, both become null.
                       cmd.Identifier.Name = (string) elem.Attribute("param");


                       // elem.Parent is the matched configuration item, so the identifier takes
                       // the group's match attributes and sort, not the command element's.
                       CopyItemDataToCommandIdentifier(cmd.Identifier, elem.Parent);

                        cmd.Title.ImagePath = (string) elem.Attribute("image");
                        cmd.Parameter = (string) elem.Attribute("param");
                        // Runs after the caption and parameter are set; flags missing from the
                        // element leave the new command's defaults unchanged.
                        cmd.AppendCommonAttributes(elem);


                        if (elem.Attribute("nextCommand") != null)
                        {
                            cmd.NextCommand = elem.Attribute("nextCommand").Value;
                        }
                        if (elem.Attribute("nextCommandParameter") != null)
                        {
                            cmd.NextCommandParameter = elem.Attribute("nextCommandParameter").Value;
                        }
                        if (elem.Attribute("nextCommandTarget") != null)
                        {
                            cmd.NextCommandTarget = elem.Attribute("nextCommandTarget").Value;
                        }
                        if (elem.Attribute("activeParameter") != null)
                        {
                            cmd.ActivParameters = elem.Attribute("activeParameter").Value;
                        }

                        // Only a keyGesture child element produces a binding; otherwise
                        // InputBinding keeps its default.
                        IVPCommandKeyBinding cmdKeyGesture = PathKeygesture(elem, cmd);
                        if (cmdKeyGesture != null)
                            cmd.InputBinding = cmdKeyGesture;

                        // Without an ItemType, the toggle context keeps its default value.
                        if (vpItem.ItemData.ItemType !=null)
                            cmd.CommandToggleContext = vpItem.ItemData.ItemType.Value;



                        // The toggle is looked up by context and parameter, with an empty middle
                        // argument. Without a toggle the command is always added. With one, the on
                        // action adds it, and the off action adds it only when it is not placed in
                        // the tree.
                        var featureToggle = VPBindingManager.Instance.ConfigurationManager.ToggleManager.GetFeatureToggle(cmd.CommandToggleContext, string.Empty, cmd.Parameter);
                        if(featureToggle != null)
                        {
                            featureToggle.RunActionIfOn(() => vpCommands.Add(cmd));
                            featureToggle.RunActionIfOff(() =>
                            {
                                if(!cmd.UiPlacement.IsTree)
                                    vpCommands.Add(cmd);
                            });
                        }
                        else
                        {
                            vpCommands.Add(cmd);
                        }
                    }
                }
            }

            // The result is non-null even when nothing matched; in that case it is empty.
            return vpCommands;
        }

        /// <summary>
        /// Absent attributes become empty strings, never null. Sort is copied even though
        /// EqualAttributes does not compare it.
        /// </summary>
        private static void CopyItemDataToCommandIdentifier(IVPCommandIdentifier identifier, XElement itemData)
        {

            identifier.BaseType  = itemData.Attribute("basetype")?.Value ?? string.Empty;
            identifier.Category  = itemData.Attribute("category")?.Value ?? string.Empty;
            identifier.Class     = itemData.Attribute("class")?.Value ?? string.Empty;
            identifier.Group     = itemData.Attribute("group")?.Value ?? string.Empty;
            identifier.Sort      = itemData.Attribute("sort")?.Value ?? string.Empty;
            identifier.Type      = itemData.Attribute("type")?.Value ?? string.Empty;
        }

        #endregion

        #region KeyGestures

        private static IVPCommandKeyBinding PathKeygesture(XElement elem, IVPCommand cmd)
        {
            // An XPath step with a bare name selects a direct child, so keyGesture must sit
            // directly under the command element.
            XElement elemGesture = elem.XPathSelectElement("keyGesture");
            if (elemGesture != null)
            {
                bool isGlobalBinding=false;
                if (elemGesture.Attribute("isGlobalBinding") != null)
                {
                    isGlobalBinding = (bool) elemGesture.Attribute("isGlobalBinding");
                }

                // A key element with a value attribute is required; a missing element or attribute
                // throws NullReferenceException.
                String keyStr = elemGesture.XPathSelectElement("key").Attribute("value").Value;
                String keyDescriptor = "";
                int keyDescriptorId;
                // A caption element with an id attribute is also required. If the id is not an
                // integer, TryParse leaves keyDescriptorId at 0 and the display text stays empty.
                if (int.TryParse(elemGesture.XPathSelectElement("caption").Attribute("id").Value, out keyDescriptorId))
                    keyDescriptor =
                        VPSystemCommandImplLanguageManager.Instance.GetText(
                            keyDescriptorId);


                // Enum.Parse needs a Key member name and is case-sensitive, for example "F5"; an
                // unknown name throws ArgumentException.
                Key key = (Key) Enum.Parse(typeof (Key), keyStr);


                var modifier = ModifierKeys.None;
                XElement modifierList = elemGesture.XPathSelectElement("modifiers");
                if (modifierList != null)
                {
                    foreach (XElement modifierKey in modifierList.XPathSelectElements("key"))
                    {
                        var modifierString = modifierKey.Attribute("value").Value;
                        // Each modifier is ORed in, so Control and Shift give ModifierKeys.Control
                        // | ModifierKeys.Shift; an empty modifiers element leaves None.
                        modifier |= (ModifierKeys) Enum.Parse(typeof (ModifierKeys), modifierString);
                    }
                }


                if (modifierList != null)
                    return new VPCommandKeyBinding(cmd)
                    {
                        InputGesture = new KeyGesture(key, modifier, keyDescriptor),
                        InputGestureTextId = keyDescriptorId,
                        IsGlobalKeyBinding = isGlobalBinding
                    };

                // The WPF KeyGesture constructor throws NotSupportedException for combinations it
                // rejects, such as a letter key with no modifier.
                return new VPCommandKeyBinding(cmd)
                {
                    InputGesture = new KeyGesture(key, ModifierKeys.None, keyDescriptor),
                    InputGestureTextId = keyDescriptorId,
                    IsGlobalKeyBinding = isGlobalBinding
                };
            }
            return null;
        }

        #endregion

        #region private Methods

        /// <summary>
        /// Each of the five match attributes acts as a filter only when it is present and
        /// non-empty. For example, an element with class="A" and nothing else matches every item
        /// whose ItemClass value is "A", whatever its type or group. Other attributes are ignored.
        /// </summary>
        private static bool EqualAttributes(IVPItem item, XElement element)
        {
            if (item.ItemData == null)
                return false;

            string classStr = string.Empty;
            string typeStr = string.Empty;
            string categorieStr = string.Empty;
            string groupStr = string.Empty;
            string baseTypeStr = string.Empty;

            foreach (XAttribute attribute in element.Attributes())
            {
                switch (attribute.Name.LocalName)
                {
                    case "class":
                        classStr = attribute.Value;
                        break;
                    case "type":
                        typeStr = attribute.Value;
                        break;
                    case "category":
                        categorieStr = attribute.Value;
                        break;
                    case "group":
                        groupStr = attribute.Value;
                        break;
                    case "basetype":
                        baseTypeStr = attribute.Value;
                        break;
                }
            }

            if (!string.IsNullOrEmpty(classStr) && classStr != item.ItemData.ItemClass.Value)
                return false;

            if (!string.IsNullOrEmpty(typeStr) && typeStr != item.ItemData.ItemType.Value)
                return false;

            if (!string.IsNullOrEmpty(categorieStr) && categorieStr != item.ItemData.ItemCategory.Value)
                return false;

            if (!string.IsNullOrEmpty(groupStr) && groupStr != item.ItemData.ItemGroup.Value)
                return false;

            if (!string.IsNullOrEmpty(baseTypeStr) && baseTypeStr != item.ItemData.ItemBaseType.Value)
                return false;

            return true;
        }

        #endregion
    }
}
