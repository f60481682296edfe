/*
 * Builds an XML snapshot of the current project solution taken from VPBindingManager. The solution
 * becomes the root "item" element, and its sub-items nest recursively as child "item" elements.
 * Each element holds an "objectData" child with class, type, category, group and base type
 * attributes, plus "definition" and "configuration" children. The attributes of those children are
 * the item's data keys, each with its "value" entry. An empty document is returned when there is
 * no VPProjectSolution or it has no item data.
 */
using System.Xml.Linq;
using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPObjects;
using Pelnolia.VPSystem.VPObjects.VPModuls;
using Pelnolia.VPSystem.VPObjects.VPProjectManagement;

namespace Pelnolia.VPSystem.VPFunctions
{
  public static class VPModelSerialize
  {
    public static XDocument SerializeModelToXml()
    {
      var document = new XDocument();

      var solution = VPBindingManager.Instance.ModelViewManager.ProjectManager.ProjectSolution as VPProjectSolution;
      if (solution == null)  return document;

      var xProjekt = SerializeItemToXml(solution);
      if (xProjekt == null) return document;

      document.Add(xProjekt);

      foreach (var subItem in solution.SubItems)
      {
        SerializeSubItemsToXml(subItem, xProjekt);
      }
      return document;
    }

    private static XElement SerializeSubItemsToXml(VPItem item, XElement xParent)
    {
      // An item without item data is skipped together with its whole subtree, because its children
      // are visited only after it has been added.
      var xnewItem = SerializeItemToXml(item);
      if(xnewItem == null)
        return null;

      xParent.Add(xnewItem);

      #region sub items  --> Recursiv aufrufen

      foreach (var subItem in item.SubItems)
      {
        SerializeSubItemsToXml(subItem, xnewItem);
      }
      #endregion

      return xnewItem;
    }

    private static XElement SerializeItemToXml(IVPItem item)
    {
      if (item.ItemData != null)
      {
        var xNew = new XElement("item");

        var xId = new XElement("objectData",
          new XAttribute("class", item.ItemData.ItemClass.Value),
          new XAttribute("type", item.ItemData.ItemType.Value),
          new XAttribute("category", item.ItemData.ItemCategory.Value),
          new XAttribute("group", item.ItemData.ItemGroup.Value),
          new XAttribute("base_type", item.ItemData.ItemBaseType.Value));

        // definition
        var xDefinition = new XElement("definition");
        foreach (var @item1 in item.ItemData.Definitions.Data)
        {
          // Each data key becomes an attribute name, so keys must be valid XML names or the
          // XAttribute constructor throws.
          xDefinition.Add(new XAttribute(@item1.Key, item.ItemData.Definitions.GetValue(@item1.Key, "value")));
        }

        // configuration
        var xConfiguration = new XElement("configuration");
        foreach (var @item2 in item.ItemData.Configurations.Data)
        {
          xConfiguration.Add(new XAttribute(@item2.Key, item.ItemData.Configurations.GetValue(@item2.Key, "value")));
        }

        xId.Add(xDefinition);
        xId.Add(xConfiguration);

        xNew.Add(xId);

        return xNew;
      }
      return null;
    }
  }
}
