using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Schema;
using System.Xml.XPath;

namespace EcEniEngine
{
    /// <summary>
    /// Reads the slaves of an ENI (EtherCATConfig) for import: identity, process data, mailbox
    /// init commands, topology, Hot Connect and the slave to slave copies of the master.
    /// </summary>
    internal class EcEniParser
    {
        readonly EcEniFile _eniFile;

        public EcEniParser(EcEniFile eniFile)
        {
            _eniFile = eniFile;
            SlaveList = new List<EcEniParserSlave>();
        }

        /// <summary>
        /// Read without validating against the EtherCATConfig schema.
        /// </summary>
        public bool NoSchemaCheck { get; set; }

        public List<EcEniParserSlave> SlaveList { get; private set; }

        public bool Parse(string fileName)
        {
            // Each parse starts from an empty list; when reading fails part way, the slaves read
            // so far stay in the list.
            SlaveList.Clear();
            try
            {
                using (var stream = File.OpenRead(fileName))
                {
                    var settings = new XmlReaderSettings { IgnoreWhitespace = true, IgnoreComments = true };
                    if (!NoSchemaCheck)
                    {
                        foreach (var schema in EcEsiCache.Instance.GetSchema(EcEsiCache.ESchemaType.EConfig))
                            settings.Schemas.Add(schema);
                        // If the cache yields no schema, the file is read without validation even
                        // though NoSchemaCheck is false.
                        settings.ValidationType = settings.Schemas.Count > 0 ? ValidationType.Schema : ValidationType.None;
                    }
                    XPathDocument document;
                    using (var reader = XmlReader.Create(stream, settings))
                        document = new XPathDocument(reader);
                    return Parse(fileName, document.CreateNavigator());
                }
            }
            catch (Exception e)
            {
                // Any failure gives false after being reported: the file can't be opened, the XML
                // is malformed or breaks the schema, or a slave can't be read.
                _eniFile.EniEngine.Notify(EcEniEngineCode.EErrParsingEniFileFailed, fileName, e.Message);
                return false;
            }
        }

        bool Parse(string fileName, XPathNavigator root)
        {
            var config = root.SelectSingleNode("EtherCATConfig/Config");
            if (config == null)
            {
                _eniFile.EniEngine.Notify(EcEniEngineCode.EErrParsingEniFileFailed, fileName, "EtherCATConfig/Config missing");
                return false;
            }
            var serInfo = new EcSerializationInfo
            {
                FileType = EcSerializationInfo.EFileType.EEni,
                CurrentXmlSource = fileName,
                LanguageTag = _eniFile.LanguageTag,
                DeviceConfiguration = _eniFile.Device.ConfigDevice
            };
            // Slaves are read before the copies, because each copy is resolved against their
            // process data ranges.
            var it = config.Select("Slave");
            while (it.MoveNext())
            {
                var slave = new EcEniParserSlave();
                slave.Parse(serInfo, it.Current);
                SlaveList.Add(slave);
            }

            // Copies of the master: from the inputs of one slave to the outputs of another; the
            // offsets are made relative to the slaves' process data.
            it = config.Select("Cyclic/Frame/Cmd/CopyInfos/CopyInfo");
            while (it.MoveNext())
            {
                var copy = new EcEniParserSlave.CopyInfo();
                copy.Parse(serInfo, it.Current);
                // Ranges are half open: a slave with Recv.BitStart 80 and BitLength 16 holds
                // offsets 80 to 95. The first slave in list order that matches wins.
                var src = SlaveList.FirstOrDefault(s => s.Recv != null && copy.SrcBitOffs >= s.Recv.BitStart && copy.SrcBitOffs < s.Recv.BitStart + s.Recv.BitLength);
                var dst = SlaveList.FirstOrDefault(s => s.Send != null && copy.DstBitOffs >= s.Send.BitStart && copy.DstBitOffs < s.Send.BitStart + s.Send.BitLength);
                // A copy whose source or destination lies in no slave's process data is dropped
                // without notice.
                if (src == null || dst == null)
                    continue;
                // Example: source offset 90 in a range starting at 80 becomes 10.
                var relocated = new EcEniParserSlave.CopyInfo
                {
                    SrcBitOffs = copy.SrcBitOffs - src.Recv.BitStart,
                    DstBitOffs = copy.DstBitOffs - dst.Send.BitStart,
                    BitSize = copy.BitSize
                };
                // The link is kept at the source slave, with both the copy as read and the
                // relocated one.
                src.SlaveToSlaveCopyLinks.Add(new EcEniParserSlave.SlaveLink(src) { Dst = dst, EniCopyInfo = copy, RelocatedCopyInfo = relocated });
            }
            return true;
        }
    }
}
