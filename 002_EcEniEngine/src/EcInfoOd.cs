using System.Collections.Generic;
using System.Xml;
using System.Xml.XPath;

namespace EcEniEngine
{
    /// <summary>
    /// Object dictionary of an ESI profile (Dictionary element): its data types and objects.
    /// </summary>
    public class EcInfoOd
    {
        public EcInfoOd()
        {
            DataTypes = new EcInfoOdDataTypeMap();
            Objects = new SortedDictionary<uint, EcInfoOdObject>();
        }

        public EcInfoOdDataTypeMap DataTypes { get; private set; }

        public SortedDictionary<uint, EcInfoOdObject> Objects { get; private set; }

        /// <summary>
        /// Data type of the name, null if the dictionary does not declare it.
        /// </summary>
        internal EcInfoOdDataType FindDataType(string name)
        {
            EcInfoOdDataType type;
            // A null name gives null without a lookup.
            return name != null && DataTypes.TryGetValue(name, out type) ? type : null;
        }

        internal static EcInfoOd DeserializeXml(EcSerializationInfo serInfo, XPathNavigator dictionaryNode)
        {
            var od = new EcInfoOd();
            var it = dictionaryNode.Select("DataTypes/DataType");
            while (it.MoveNext())
            {
                // Types without a name are dropped because the map is keyed by name. A later type
                // with the same name replaces the earlier one.
                var type = EcInfoOdDataType.DeserializeXml(od, it.Current);
                if (type.Name != null)
                    od.DataTypes[type.Name] = type;
            }
            it = dictionaryNode.Select("Objects/Object");
            while (it.MoveNext())
            {
                var obj = EcInfoOdObject.DeserializeXml(serInfo, od, it.Current);
                // A duplicate index is reported only when serialization info reaches the engine.
                // Either way the later object replaces the earlier one.
                if (od.Objects.ContainsKey(obj.Index) && serInfo != null && serInfo.DeviceConfiguration != null)
                    serInfo.DeviceConfiguration.EniEngine.Notify(EcEniEngineCode.EWrnDuplicateOdObj, serInfo.CurrentXmlSource, obj.Index);
                od.Objects[obj.Index] = obj;
            }
            return od;
        }

        public void SerializeToXml(XmlWriter writer)
        {
            writer.WriteStartElement("Dictionary");
            writer.WriteStartElement("DataTypes");
            foreach (var type in DataTypes.Values)
                type.SerializeToXml(writer);
            writer.WriteEndElement();
            writer.WriteStartElement("Objects");
            // Objects are written in ascending index order, whatever their order in the source
            // file.
            foreach (var obj in Objects.Values)
                obj.SerializeToXml(writer);
            writer.WriteEndElement();
            writer.WriteEndElement();
        }
    }
}
