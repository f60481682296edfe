/*
 * Converts objects to and from a text form that joins the object's full type name and its XML by a
 * semicolon, and caches one XmlSerializer per type name in a shared singleton. Serialize looks up
 * or builds a serializer from the runtime type. Deserialize splits off the name and resolves a
 * serializer from it, first from the cache and otherwise by making an instance of the named type
 * to learn its Type. The constructor preloads the configuration types, so most later lookups hit
 * the cache. GenerateHash reuses Serialize, so the hash depends on both the type name and the XML
 * content.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;
using EcEniEngine;
using EcMasterDotNet;
using EcResources.Logger;

namespace EcCore
{
    public class EcTypeSerializer
    {
        #region Properties

        private static EcTypeSerializer _instance;
        /// <summary>
        /// Built on first access, and the constructor fills the cache before the instance is
        /// returned.
        /// </summary>
        public static EcTypeSerializer Instance => _instance ?? (_instance = new EcTypeSerializer());
        /// <summary>
        /// Cache entries keyed by type name and searched in order; an entry is added only when a
        /// lookup by the same name fails.
        /// </summary>
        private readonly List<Elem> _types = new List<Elem>();

        #endregion Properties

        private EcTypeSerializer()
        {
            LoadAllTypes();
        }

        public string Serialize(object toSerialize)
        {
            var serializer = SerializerFromType(toSerialize.GetType());
            if (serializer == null)
            {
                // Null here means building the serializer failed; SerializerFromType has already
                // logged the exception.
                return default(string);
            }

            using (var writer = new StringWriter())
            {
                serializer.Serialize(writer, toSerialize);
                // StringWriter's ToString gives the XML written so far, so a uint yields
                // "System.UInt32;" followed by its XML.
                var res = toSerialize.GetType().FullName + ";" + writer;
                return res;
            }
        }

        public object Deserialize(string toDeserialize)
        {
            // Everything before the first semicolon is the type name, so the name itself must not
            // contain one. With no semicolon, IndexOf returns -1 and Substring throws.
            var typeName = toDeserialize.Substring(0, toDeserialize.IndexOf(';'));
            var xmlString = toDeserialize.Substring(toDeserialize.IndexOf(';') + 1);
            var serializer = SerializerFromName(typeName);

            using (var reader = new StringReader(xmlString))
            {
                return serializer.Deserialize(reader);
            }
        }

        public void LoadAllTypes()
        {
            IEnumerable<Type> toLoad = new List<Type>
            {
                typeof(string),
                typeof(bool),
                typeof(uint),
                typeof(EcConfiguration.ECATConfiguration),
                typeof(EcDeviceCfgSettings.DeviceSettings),
                typeof(EcDevice.ConfigDisabledSlave),
                typeof(EcDevice.ConfigEsiCache),
                typeof(EcDevice.ConfigDevice),
                typeof(EcSlave.ConfigSlave),
                typeof(EcTree.ConfigEntry),
                typeof(EcDeviceCfgGroups.Group),
                typeof(EcDeviceCfgTraceData.Variable),
                typeof(EcSlaveCfgSettings.SlaveSettings),
                typeof(EcSlaveCfgCoe.InitCmd),
                typeof(EcSlaveCfgPdo.Pdo),
                typeof(EcSlaveCfgPdo.PdoEntry),
                typeof(EcSlaveCfgAoe.InitCmd),
                typeof(EcSlaveCfgDc.DcSettings2),
                typeof(EcSlaveCfgEoe.EoeSettings),
                typeof(EcSlaveCfgMdp.MdpSettings),
            };

            // let's preload all types and serializers

            foreach (var type in toLoad)
            {
                // The return value is dropped; the call only stores each serializer in _types.
                SerializerFromType(type);
            }
        }

        public XmlSerializer SerializerFromType(Type toSerialize)
        {
            try
            {
                // Matches on FullName, which is also the prefix that Serialize writes, so a round
                // trip finds the same cache entry.
                var serializers = _types.FirstOrDefault(s => s.Name.Equals(toSerialize.FullName));
                if (serializers != null)
                {
                    return serializers.XmlSerializer;
                }
                // NOTE: better use SGEN instead generating XmlSerializer at runtime
                var newSerializer = EcDefaultSettings.UseSgenXmlSerializers ? new XmlSerializer(toSerialize) : XmlSerializer.FromTypes(new[] { toSerialize })[0];
                // Adds an entry only after the serializer is built, so a type whose serializer
                // cannot be built is never cached and is tried again on the next call.
                _types.Add(new Elem { Name = toSerialize.FullName, XmlSerializer = newSerializer });
                return newSerializer;
            }
            catch (Exception exception)
            {
                LogManager.GlobalLogger.LogException("EcTypeSerializer.SerializerFromType()", exception);
                // Any failure while building the serializer, such as a type XmlSerializer cannot
                // handle, ends up here as a null result.
                return null;
            }
        }

        private XmlSerializer SerializerFromName(string name)
        {
            var serializers = _types.FirstOrDefault(s => s.Name.Equals(name));
            if (serializers != null)
            {
                return serializers.XmlSerializer;
            }
            // An instance is created to get its runtime Type. When that yields nothing, the
            // name is resolved directly as a type name.
            var newType = CreateInstanceByName(name);
            var resolvedType = newType?.GetType() ?? Type.GetType(name);
            if (resolvedType == null)
            {
                return null;
            }
            var newSerializer = EcDefaultSettings.UseSgenXmlSerializers ? new XmlSerializer(resolvedType) : XmlSerializer.FromTypes(new[] { resolvedType })[0];
            // Stored under the name as given, which makes later Deserialize calls with the same
            // prefix use the cache.
            _types.Add(new Elem { Name = name, XmlSerializer = newSerializer });
            return newSerializer;
        }

        /// <summary>
        /// Makes a default value for the listed primitive names and for byte arrays. Other names
        /// are created through the EcMasterDotNet assembly when they carry its prefix, and
        /// otherwise through the executing assembly. Assembly.CreateInstance returns null when it
        /// cannot find the type.
        /// </summary>
        internal static object CreateInstanceByName(string name)
        {
            object newType;

            // basic types

            if (name.Equals("System.UInt32"))
            {
                newType = (uint)0;
            }
            else if (name.Equals("System.UInt16"))
            {
                newType = (ushort)0;
            }
            else if (name.Equals("System.Byte"))
            {
                newType = (byte)0;
            }
            else if (name.Equals("System.Int16"))
            {
                newType = (short)0;
            }
            else if (name.Equals("System.Int32"))
            {
                newType = 0;
            }
            else if (name.Equals("System.Boolean"))
            {
                newType = false;
            }
            else if (name.Equals("System.String"))
            {
                newType = "";
            }
            else if (name.Equals("System.Byte[]"))
            {
                newType = new byte[0];
            }
            else if (name.StartsWith("EcMasterDotNet."))
            {
                // Types from the EcMasterDotNet namespace are looked up in the assembly that holds
                // CEcMasterDotNet, not in this one.
                newType = Assembly.GetAssembly(typeof(CEcMasterDotNet)).CreateInstance(name);
            }
            else
            {
                newType = Assembly.GetExecutingAssembly().CreateInstance(name);
            }
            return (newType);
        }

        public static string GenerateHash(object data)
        {
            if (InternalError.AssertArgument(data != null, "EcTypeSerializer.GenerateHash: data is null!"))
            {
                return null;
            }
            // The hash input is the full "type;xml" string, so equal content of different types
            // hashes differently.
            return EcTypeConverter.GenerateHash(Instance.Serialize(data));
        }

        private class Elem
        {
            public string Name { get; set; }
            public XmlSerializer XmlSerializer { get; set; }
            public override string ToString() => Name;
        }
    }
}
