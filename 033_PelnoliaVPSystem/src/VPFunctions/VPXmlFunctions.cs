/*
 * XML attribute helpers for XPath navigators, XmlNode and LINQ to XML elements. The getters return
 * an empty string for a null element or a missing attribute, and convert text through
 * VPStringHelper: AnyStringToInt for integers, StringToBool for booleans, and split lists. The
 * setters create the attribute when it is absent and otherwise replace its value; the navigator
 * and XmlNode setters write null as "0".
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;

namespace Pelnolia.VPSystem.VPFunctions
{
  public static class VPXmlFunctions
  {
    public static string GetAttribute(this IXPathNavigable path, string attributeName)
    {
      if (null == path)
        return string.Empty;

      var nav = path.CreateNavigator();
      // Reads from the navigator's current node with an empty namespace;
      // XPathNavigator.GetAttribute also returns an empty string when the attribute is missing.
      if (!nav.HasAttributes)
        return string.Empty;

      return nav.GetAttribute(attributeName, string.Empty);
    }

    public static string GetAttribute(XElement elem, string attributeName)
    {
      if (elem == null)
        return string.Empty;

      var attribute = elem.Attribute(attributeName);
      if (attribute != null)
      {
        return attribute.Value;
      }
      return string.Empty;
    }

    public static int GetAttributeAsInt(XElement elem, string attributeName)
    {
      return VPStringHelper.AnyStringToInt(GetAttribute(elem, attributeName));
    }

    public static List<int> GetAttributeAsIntList(XElement elem, string attributeName, char splitCharacter = ';')
    {
      var ret = new List<int>();

      var item = GetAttribute(elem, attributeName);
      if (string.IsNullOrEmpty(item))
      {
        return ret;
      }

      var split = item.Split(splitCharacter);
      // Each part is parsed by AnyStringToInt, so "1;0x10;;017" gives 1, 16, 0, 15, with empty
      // parts becoming 0.
      ret.AddRange(split.Select(VPStringHelper.AnyStringToInt));

      return ret;
    }

    public static List<string> GetAttributeAsStringList(XElement elem, string attributeName, char splitCharacter = ';')
    {
      var ret = new List<string>();

      var item = GetAttribute(elem, attributeName);
      if (string.IsNullOrEmpty(item))
      {
        return ret;
      }

      // Empty parts are kept, so "a;;b" yields three entries.
      ret.AddRange(item.Split(splitCharacter));

      return ret;
    }

    public static bool GetAttributeAsBool(XElement elem, string attributeName)
    {
      return VPStringHelper.StringToBool(GetAttribute(elem, attributeName));
    }

    // Set Value 
    public static void SetAttribute(IXPathNavigable pathNavigator, string attributeName, object newValue)
    {
      // Needs an editable navigator, such as one created from an XmlDocument and positioned on an
      // element; an XPathDocument navigator throws NotSupportedException on edits.
      if (newValue == null)  newValue = 0;

      string strValue = newValue.ToString();

        // Get the XML navigator.
        var node = pathNavigator.CreateNavigator();
      // Move to the attribute.
      if (node.MoveToAttribute(attributeName, string.Empty))
        // Set the value of the Attribute
        node.SetValue(strValue);
      else
        node.CreateAttribute(string.Empty, attributeName, string.Empty, strValue);
    }

    public static void SetAttribute(this XmlNode nd, string name, object value)
    {
      if (value == null) value = 0;
      string strValue = value.ToString();
      if (nd == null) return;
      // Attributes is null for nodes that are not elements, and then this line throws.
      XmlNode attr = nd.Attributes.GetNamedItem(name);
      if (attr == null)
      {
        XmlAttribute attrNew = nd.OwnerDocument.CreateAttribute(name);
        attrNew.Value = string.Empty;
        nd.Attributes.Append(attrNew);
        attr = attrNew;
      }
      if (attr.Value == null) return;
      attr.Value = strValue;
    }

    public static void SetAttribute(XElement xElement, string name, object value)
    {
      if (xElement == null)
        return;

      // When the attribute exists, a null value leaves it unchanged; when it is missing, a null
      // value makes the XAttribute constructor throw.
      var attribute = xElement.Attribute(name);
      if (attribute == null)
        xElement.Add(new XAttribute(name, value));
      else if (value != null)
      {
        attribute.SetValue(value);
      }
    }
  }
}
