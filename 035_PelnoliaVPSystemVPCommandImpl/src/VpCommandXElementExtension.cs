/*
 * Copies optional boolean flags from a command's configuration element onto the command's
 * placement, identifier and UI state.
 */
using Pelnolia.VPSystem.VPManagement.CommandManagement;
using System.Xml.Linq;

namespace Pelnolia.VPSystem.VPCommandImpl
{
    public static class VpCommandXElementExtension
    {
        /// <summary>
        /// Each flag is written only when its attribute is present, so missing attributes keep the
        /// command's current values. For commands, GenerateCommands calls this after the caption
        /// and parameter are set. Values that are present must parse as XML booleans such as true
        /// or false, or the cast throws FormatException.
        /// </summary>
        public static void AppendCommonAttributes(this VPCommand command, XElement element)
        {
            if (element.Attribute("isTree") != null)
            {
                command.UiPlacement.IsTree = (bool)element.Attribute("isTree");
            }
            if (element.Attribute("isQuick") != null)
            {
                command.UiPlacement.IsQuickCommand = (bool)element.Attribute("isQuick");
            }
            if (element.Attribute("isContext") != null)
            {
                command.UiPlacement.IsContextMenu = (bool)element.Attribute("isContext");
            }
            if (element.Attribute("isMain") != null)
            {
                command.UiPlacement.IsMainMenu = (bool)element.Attribute("isMain");
            }
            if (element.Attribute("isMainQuick") != null)
            {
                command.UiPlacement.IsMainQuickCommand = (bool) element.Attribute("isMainQuick");
            }
            if (element.Attribute("isMainCommand") != null)
            {
                // isMainCommand is stored on the identifier, not on UiPlacement.
                command.Identifier.IsMainCommand = (bool)element.Attribute("isMainCommand");
            }
            if (element.Attribute("isProjectToolbar") != null)
            {
                command.UiPlacement.IsProjectToolbarCommand = (bool)element.Attribute("isProjectToolbar");
            }
            if (element.Attribute("isCatalogToolbar") != null)
            {
                command.UiPlacement.IsCatalogToolbarCommand = (bool)element.Attribute("isCatalogToolbar");
            }
            if (element.Attribute("isPropertyToolbar") != null)
            {
                command.UiPlacement.IsPropertyTreeToolbarCommand = (bool)element.Attribute("isPropertyToolbar");
            }
            if (element.Attribute("isMultiSelect") != null)
            {
                // isMultiSelect is the one flag written to UiStates.
                command.UiStates.IsMultiSelect = (bool)element.Attribute("isMultiSelect");
            }
        }
    }
}
