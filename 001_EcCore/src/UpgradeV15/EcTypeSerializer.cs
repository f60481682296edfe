/*
 * Converts objects to and from a string made of the type's full name, a semicolon and the object's
 * XML, keeping one XmlSerializer per type name in a shared list. The single lazily created
 * instance fills that list at construction with serializers for a few built-in types and the
 * configuration types of this namespace. Serialize finds or builds a serializer from the object's
 * runtime type. Deserialize splits the string at the first semicolon and finds the serializer by
 * name, building and caching one from a freshly created instance when the name is not yet known.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;
using static EcCore.UpgradeV15.EcConfiguration;
using static EcCore.UpgradeV15.EcDevice;
using static EcCore.UpgradeV15.EcDeviceCfgGroups;
using static EcCore.UpgradeV15.EcDeviceCfgSettings;
using static EcCore.UpgradeV15.EcDeviceCfgTraceData;
using EcResources.Logger;
using static EcCore.UpgradeV15.EcSlaveCfgAoe;
using static EcCore.UpgradeV15.EcSlaveCfgCoe;
using static EcCore.UpgradeV15.EcSlaveCfgDc;
using static EcCore.UpgradeV15.EcSlaveCfgEoe;
using static EcCore.UpgradeV15.EcSlaveCfgMdp;
using static EcCore.UpgradeV15.EcSlaveCfgPdo;
using static EcCore.UpgradeV15.EcSlaveCfgSettings;

namespace EcCore.UpgradeV15
{
    // Serializes objects to a "type;xml" string and back, caching one XmlSerializer per type.
    public class EcTypeSerializer
    {
        // The Instance, so it will be singleton.
        private static EcTypeSerializer _instance;
        public static EcTypeSerializer Instance
        {
            // Creates the instance on the first read and hands back that same object on every
            // later read.
            get { return _instance ?? (_instance = new EcTypeSerializer()); }
        }

        // List of XmlSerializer for easier creation.
        private readonly List<Elem> _types = new List<Elem>();

        // Constructor, initializes all serializers.
        private EcTypeSerializer()
        {
            LoadAllTypes();
        }

        // don't forget to check if object IsXmlSerializable!!
        public string Serialize(object toSerialize)
        {
            // The argument must not be null, since GetType on null throws before any lookup
            // happens.
            XmlSerializer serializer = SerializerFromType(toSerialize.GetType());
            if (serializer == null)
            {
                return null;
            }
            using (StringWriter textWriter = new StringWriter())
            {
                serializer.Serialize(textWriter, toSerialize);
                // For a UInt32 value the result is "System.UInt32;" followed by the XML document
                // text that the StringWriter collected.
                return toSerialize.GetType().FullName + ";" + textWriter; // type;xmlserialize
            }
        }

        // don't forget to check if object IsXmlSerializable!!
        public object Deserialize(string toDeserialize)
        {
            // Splits at the first semicolon, so the type name can hold none while the XML may hold
            // many; with no semicolon IndexOf gives -1 and Substring throws
            // ArgumentOutOfRangeException.
            string typeToSerialize = toDeserialize.Substring(0, toDeserialize.IndexOf(';'));
            string serializedJob = toDeserialize.Substring(toDeserialize.IndexOf(';') + 1);
            XmlSerializer serializer = SerializerFromName(typeToSerialize);
            if (serializer == null)
            {
                return null;
            }
            using (StringReader textReader = new StringReader(serializedJob))
            {
                return serializer.Deserialize(textReader);
            }
        }

        // Loads serializers for all types used in the configuration, so that configs from previous versions can be upgraded.
        public void LoadAllTypes()
        {
            // The two nested InitCmd types have different full names, so each gets its own cache
            // entry.
            List<Type> types = new List<Type>
            {
                typeof(String), typeof(Boolean), typeof(UInt32),
                typeof(ECATConfiguration),
                typeof(DeviceSettings), typeof(DeviceTree),
                typeof(Group),
                typeof(Variable),
                typeof(SlaveSettings),
                typeof(EcSlaveCfgCoe.InitCmd), typeof(Pdo), typeof(PdoEntry),
                typeof(EcSlaveCfgAoe.InitCmd),
                typeof(DcSettings),
                typeof(EoeSettings),
                typeof(MdpSettings)
            };

            foreach (Type type in types)
            {
                SerializerFromType(type);
            }
        }

        public XmlSerializer SerializerFromType(Type toSerialize)
        {
            try
            {
                // Linear search keyed on Type.FullName, the same key SerializerFromName uses.
                Elem elem = _types.FirstOrDefault(s => s.Name.Equals(toSerialize.FullName));

                if (elem != null)
                {
                    return elem.XmlSerializer;
                }
                else
                {
                    // FromTypes returns one serializer per given type, so index 0 is the only one;
                    // if building fails, nothing is cached and the exception is logged and turned
                    // into null, so a later call tries again.
                    XmlSerializer serializer = XmlSerializer.FromTypes(new[] { toSerialize })[0];
                    _types.Add(new Elem
                    {
                        Name = toSerialize.FullName,
                        XmlSerializer = serializer
                    });
                    return serializer;
                }
            }
            catch (Exception e)
            {
                LogManager.GlobalLogger.LogException("EcTaskList.SerializerFromType()", e);
                return null;
            }
        }

        private XmlSerializer SerializerFromName(string name)
        {
            Elem elem = _types.FirstOrDefault(s => s.Name.Equals(name));
            if (elem != null)
            {
                return elem.XmlSerializer;
            }
            else
            {
                object toDeserialize;
                // Built-in types are created here directly because Assembly.CreateInstance only
                // searches the executing assembly; the created values matter only for their types.
                if (name.Equals(typeof(UInt32).FullName))
                {
                    toDeserialize = UInt32.MinValue;
                }
                else if (name.Equals(typeof(Int32).FullName))
                {
                    toDeserialize = 0;
                }
                else if (name.Equals(typeof(Boolean).FullName))
                {
                    toDeserialize = false;
                }
                else if (name.Equals(typeof(String).FullName))
                {
                    toDeserialize = "";
                }
                else if (name.Equals(typeof(byte[]).FullName))
                {
                    toDeserialize = new byte[0];
                }
                else
                {
                    toDeserialize = Assembly.GetExecutingAssembly().CreateInstance(name);
                }
                // CreateInstance returns null when the name is not a type in this assembly, and
                // Deserialize then returns null. This path has no try/catch, so errors from
                // building the serializer reach Deserialize's caller.
                if (toDeserialize == null)
                {
                    return null;
                }
                else
                {
                    XmlSerializer serializer = XmlSerializer.FromTypes(new[] { toDeserialize.GetType() })[0];
                    // Cached under the requested name, which matches the type's FullName, so a
                    // later SerializerFromType call for the same type finds this entry.
                    _types.Add(new Elem
                    {
                        Name = name,
                        XmlSerializer = serializer
                    });
                    return serializer;
                }
            }
        }

        // Helping class for list, holding info about type and it' XmlSerializer.
        private class Elem
        {
            public string Name { get; set; }
            public XmlSerializer XmlSerializer { get; set; }
        }
    }
}
