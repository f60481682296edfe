using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.XPath;

namespace EcEniEngine
{
    /// <summary>
    /// Defines the synchronization units of a slave.
    /// </summary>
    public class EcInfoSyncUnit
    {
        /// <summary>
        /// Null until explicitly set, so the dependency task follows CyclicTaskIdx by default.
        /// </summary>
        private uint? _dependencyCyclicTaskIdx;

        /// <summary>
        /// Gets the slave.
        /// </summary>
        internal EcInfoSlave InformationSlave { get; private set; }

        /// <summary>
        /// Gets or sets a value indicating whether to separate data streams.
        /// </summary>
        public bool? SeparateSu { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether to separate frames.
        /// </summary>
        public bool? SeparateFrame { get; set; }
        /// <summary>
        /// Gets the content.
        /// </summary>
        public string Content { get; set; }
        /// <summary>
        /// Gets or sets the idx of the individual cyclic task.
        /// </summary>
        /// <value>
        /// The cyclic task idx.
        /// </value>
        public uint CyclicTaskIdx { get; set; }
        /// <summary>
        /// Gets or sets the idx of the cyclic task that triggers the processing of this sync unit.
        /// </summary>
        /// <value>
        /// The cyclic task idx.
        /// </value>
        public uint DependencyCyclicTaskIdx
        {
            // Falls back to CyclicTaskIdx while no dependency was set; e.g. CyclicTaskIdx 2 and
            // nothing assigned gives 2, and setting 0 afterwards gives 0, not 2.
            get { return _dependencyCyclicTaskIdx ?? CyclicTaskIdx; }
            set { _dependencyCyclicTaskIdx = value; }
        }

        /// <summary>
        /// Set only by CreateDefaultSu or by the IsDefaultSyncUnit attribute during
        /// deserialization.
        /// </summary>
        public bool IsDefaultSyncUnit { get; protected set; }

        internal EcInfoSyncUnit(EcInfoSlave slave)
        {
            InformationSlave = slave;
        }

        public override string ToString()
        {
            return Content + " (CyclicTask " + CyclicTaskIdx + ")";
        }

        /// <summary>
        /// Placeholder unit with empty content and CyclicTaskIdx 0, so a slave always has at least
        /// one sync unit.
        /// </summary>
        internal static EcInfoSyncUnit CreateDefaultSu(EcInfoSlave slave)
        {
            return new EcInfoSyncUnit(slave)
            {
                IsDefaultSyncUnit = true,
                Content = ""
            };
        }

        /// <summary>
        /// Reads one sync unit per iterated node; a null iterator or no nodes yields a single
        /// default unit, so the returned list is never empty.
        /// </summary>
        internal static List<EcInfoSyncUnit> DeserializeXml(EcSerializationInfo serInfo,
            XPathNodeIterator suNodeIt, EcInfoSlave slave)
        {
            var suList = new List<EcInfoSyncUnit>();

            if (suNodeIt != null)
            {
                while (suNodeIt.MoveNext())
                {
                    var su = new EcInfoSyncUnit(slave);

                    var attrString = suNodeIt.Current.GetAttribute("SeparateSu", "");
                    // An absent attribute comes back as an empty string, which leaves the nullable
                    // property null instead of forcing false.
                    if (attrString != String.Empty)
                    {
                        su.SeparateSu = EcXmlUtility.ParseBoolean(serInfo, attrString);
                    }

                    attrString = suNodeIt.Current.GetAttribute("SeparateFrame", "");
                    if (attrString != String.Empty)
                    {
                        su.SeparateFrame = EcXmlUtility.ParseBoolean(serInfo, attrString);
                    }

                    // CyclicTaskIdx is read only for custom files; other file types keep the index
                    // at 0 even if the attribute is present.
                    switch (serInfo.FileType)
                    {
                        case EcSerializationInfo.EFileType.ECustom:
                        {
                            attrString = suNodeIt.Current.GetAttribute("CyclicTaskIdx", "");
                            if (attrString != String.Empty)
                            {
                                su.CyclicTaskIdx = EcXmlUtility.ParseUint(attrString, serInfo, null);
                            }
                            break;
                        }
                        default:
                        {
                            break;
                        }
                    }

                    attrString = suNodeIt.Current.GetAttribute("IsDefaultSyncUnit", "");
                    if (attrString != String.Empty)
                    {
                        su.IsDefaultSyncUnit = EcXmlUtility.ParseBoolean(serInfo, attrString);
                    }

                    // Node value is the concatenated text of the node, stored as the unit content.
                    su.Content = suNodeIt.Current.Value;

                    suList.Add(su);
                }
            }

            // Add default su
            if (suList.Count == 0)
            {
                suList.Add(CreateDefaultSu(slave));
            }

            return suList;
        }

        internal static void SerializeToXml(XmlWriter writer, List<EcInfoSyncUnit> suList)
        {
            foreach (var su in suList)
            {
                su.SerializeToXml(writer);
            }
        }

        /// <summary>
        /// Writes the document to the specified stream.
        /// </summary>
        /// <param name="writer">The XmlWriter instance.</param>
        internal void SerializeToXml(XmlWriter writer)
        {
            // Attributes must be written before the text content, since an XmlWriter cannot add
            // attributes after content.
            writer.WriteStartElement("Su");

            EcXmlUtility.WriteOptionalBoolAttr(writer, "SeparateSu", SeparateSu);
            EcXmlUtility.WriteOptionalBoolAttr(writer, "SeparateFrame", SeparateFrame);
            // CyclicTaskIdx is always passed, while the dependency index is never written and so
            // is not round-tripped.
            EcXmlUtility.WriteOptionalIntAttr(writer, "CyclicTaskIdx", CyclicTaskIdx);
            EcXmlUtility.WriteOptionalBoolAttr(writer, "IsDefaultSyncUnit", IsDefaultSyncUnit);

            if (Content != null)
            {
                writer.WriteValue(Content);
            }

            writer.WriteEndElement();
        }
    }
}
