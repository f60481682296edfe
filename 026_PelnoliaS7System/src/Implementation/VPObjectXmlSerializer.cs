/*
 * Round-trips objects through System.Xml.Serialization using in-memory LINQ to XML trees instead
 * of strings or streams. The type used for serialization is taken from the object at runtime,
 * while deserialization needs the caller to supply a type whose XML shape matches the element.
 */
#region Directives

using System;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
#endregion

namespace Pelnolia.S7System.Implementation
{
  public static class VPObjectXmlSerializer
  {
    #region methods

    public static XElement SerializeToXElement(object objectToSerialize)
    {
      XmlSerializerNamespaces namespaces = new XmlSerializerNamespaces();
      // Mapping the empty prefix to the empty namespace keeps the serializer from writing its
      // default xsi and xsd namespace declarations onto the root element.
      namespaces.Add("", "");
      XDocument xDoc = new XDocument();
      using ( XmlWriter writer = xDoc.CreateWriter() )
      {
        XmlSerializer serializer = new XmlSerializer( objectToSerialize.GetType() );
        serializer.Serialize( writer, objectToSerialize, namespaces );
      }
      // Read only after the using block has disposed the writer, which is when the written content
      // is committed to the document.
      return xDoc.Root;
    }

    public static object DeserializeFromXElement(XElement element, Type type)
    {
      using( XmlReader reader = element.CreateReader() )
      {
        XmlSerializer serializer = new XmlSerializer( type );
        return serializer.Deserialize( reader );
      }
    }
    #endregion
  }
}
