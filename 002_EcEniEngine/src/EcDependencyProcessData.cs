/*
 * Update rebuilds the PDO list, sync managers and per-sync-manager image records from the ESI and
 * the slave settings, and gives each record a bit offset relative to its sync unit and direction.
 * SetSyncUnitOffset then fixes the absolute place of one sync unit's data, and ApplyEntryOffsets
 * turns those places into PDO entry offsets. SetSyncUnitOffset does not call ApplyEntryOffsets, so
 * entry offsets go stale until it is called again. GenerateXml writes the sync managers, PDOs and
 * the Send/Recv ranges of placed data.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace EcEniEngine
{
    /// <summary>
    /// Process data of a slave: sync managers with their assigned PDOs and the place of each PDO
    /// entry in the process image (ENI ProcessData).
    /// </summary>
    public class EcDependencyProcessData
    {
        /// <summary>
        /// Process data of one sync manager in the process image.
        /// </summary>
        internal class SmImage
        {
            public EcDependencySyncManager Sm;
            /// <summary>
            /// True for EOutputs sync managers, false for EInputs.
            /// </summary>
            public bool IsOutput;
            public int SyncUnit;
            /// <summary>
            /// Whole sync manager bytes times 8 when the image is byte aligned, else the exact PDO
            /// bits.
            /// </summary>
            public uint BitLength;
            /// <summary>Bit offset relative to the start of the slave's data of the sync unit.</summary>
            public uint RelBitOffs;
            /// <summary>Bit offset in the process image, set by the layout.</summary>
            public uint? BitOffs;
            /// <summary>Logical address the FMMU maps the data to, set by the layout.</summary>
            public uint? LogicalAddress;
        }

        readonly EcConfigSlave _slave;

        public EcDependencyProcessData(EcConfigSlave slave)
        {
            _slave = slave;
            PdoList = new List<EcDependencyPdo>();
            SyncManagers = new List<EcDependencySyncManager>();
            SmImages = new List<SmImage>();
        }

        public List<EcDependencyPdo> PdoList { get; private set; }
        public List<EcDependencySyncManager> SyncManagers { get; private set; }
        internal List<SmImage> SmImages { get; private set; }

        /// <summary>
        /// Bits of the slave's data in the sync unit.
        /// </summary>
        internal uint GetSuBitLength(int su, bool output)
        {
            // Summed as long and cast back; 0 when the slave has no data in that sync unit and
            // direction.
            return (uint)SmImages.Where(i => i.SyncUnit == su && i.IsOutput == output).Sum(i => (long)i.BitLength);
        }

        internal IEnumerable<int> SyncUnitsInUse
        {
            get { return SmImages.Where(i => i.BitLength > 0).Select(i => i.SyncUnit).Distinct().OrderBy(s => s); }
        }

        /// <summary>
        /// Builds the sync managers and PDO list from the ESI and the PDO assignment; keeps the
        /// place in the process image of the previous layout.
        /// </summary>
        internal void Update()
        {
            var info = _slave.Information;
            var settings = _slave.Settings;
            // Placed records are kept by sync manager index so a rebuild keeps the previous
            // placement.
            var oldImages = SmImages.Where(i => i.BitOffs.HasValue).ToDictionary(i => i.Sm.Index);
            // Without a configuration device the image is byte aligned.
            var byteAlign = _slave.ConfigurationDevice == null || _slave.ConfigurationDevice.Settings.ByteAlignProcessImage;

            PdoList.Clear();
            SyncManagers.Clear();
            SmImages.Clear();

            // Outputs come before inputs, which fixes the order of PdoList and of the PDOs in the
            // XML.
            var pdos = settings.OutputPdos.Concat(settings.InputPdos).ToList();
            foreach (var pdo in pdos)
            {
                // Bit lengths are recalculated first because the sync manager lengths below sum
                // them.
                pdo.CalcBitLen();
                PdoList.Add(new EcDependencyPdo(pdo));
            }

            for (var i = 0; i < info.SyncManagers.Count; i++)
            {
                var infoSm = info.SyncManagers[i];
                // The index is the position in the ESI sync manager list and later keys the old
                // placements.
                var sm = new EcDependencySyncManager((uint)i, infoSm)
                {
                    StartAddress = infoSm.StartAddress,
                    ControlByte = infoSm.ControlByte,
                    Enable = infoSm.Enable ?? true
                };
                switch (infoSm.Type)
                {
                    case EcSyncManagerType.EMboxOut:
                        // The user's mailbox size wins, then the ESI default size, else 0.
                        sm.Length = settings.MailBoxOutputSize ?? infoSm.DefaultSize ?? 0;
                        break;
                    case EcSyncManagerType.EMboxIn:
                        sm.Length = settings.MailBoxInputSize ?? infoSm.DefaultSize ?? 0;
                        break;
                    case EcSyncManagerType.EOutputs:
                    case EcSyncManagerType.EInputs:
                        // A PDO goes to this sync manager only when assigned to it and not listed
                        // as excluded from it.
                        sm.PdoList.AddRange(pdos.Where(p => p.Sm == (uint)i && p.ExcludedSm.All(x => x != (uint)i)));
                        var bits = (uint)sm.PdoList.Sum(p => (long)p.BitLen);
                        // Rounded up to whole bytes: 12 bits give a length of 2.
                        sm.Length = (bits + 7) / 8;
                        // A sync manager without PDOs keeps its ESI default size.
                        if (sm.PdoList.Count == 0 && infoSm.DefaultSize.HasValue && bits == 0)
                            sm.Length = infoSm.DefaultSize.Value;
                        // Empty process data sync managers are disabled unless the ESI marks them
                        // virtual.
                        if (bits == 0 && !(infoSm.Virtual ?? false))
                            sm.Enable = false;
                        if (bits > 0)
                        {
                            // The first PDO that names a sync unit decides, if the ESI maps none
                            // to this sync manager.
                            var firstSu = sm.PdoList.Select(p => p.Su).FirstOrDefault(s => s.HasValue);
                            SmImages.Add(new SmImage
                            {
                                Sm = sm,
                                IsOutput = infoSm.Type == EcSyncManagerType.EOutputs,
                                SyncUnit = (int)(info.GetSyncUnitForSm((uint)i) ?? firstSu ?? 0),
                                BitLength = byteAlign ? sm.Length * 8 : bits
                            });
                        }
                        break;
                }
                SyncManagers.Add(sm);
            }

            // Relative offsets per sync unit and direction, sync managers in index order.
            foreach (var group in SmImages.GroupBy(i => new { i.SyncUnit, i.IsOutput }))
            {
                // Offsets restart at 0 for each sync unit and direction; grouping keeps the index
                // order, so SM2 with 16 bits and SM3 with 8 get 0 and 16.
                uint offs = 0;
                foreach (var image in group)
                {
                    image.RelBitOffs = offs;
                    offs += image.BitLength;
                    EcDependencyProcessData.SmImage old;
                    // Absolute placement is carried over until SetSyncUnitOffset places the sync
                    // unit again.
                    if (oldImages.TryGetValue(image.Sm.Index, out old))
                    {
                        image.BitOffs = old.BitOffs;
                        image.LogicalAddress = old.LogicalAddress;
                    }
                }
            }
            // Entries get offsets at once, relative ones for data not placed yet.
            ApplyEntryOffsets();
        }

        /// <summary>
        /// Sets the place of the slave's sync unit data in the process image.
        /// </summary>
        internal void SetSyncUnitOffset(int su, bool output, uint bitOffs, uint logicalBitAddress)
        {
            foreach (var image in SmImages.Where(i => i.SyncUnit == su && i.IsOutput == output))
            {
                // E.g. a sync unit at bit 64 with a record at relative 16 puts the record at bit
                // 80.
                image.BitOffs = bitOffs + image.RelBitOffs;
                // Logical bit address 800 plus relative 16 gives byte address 102.
                image.LogicalAddress = (logicalBitAddress + image.RelBitOffs) / 8;
            }
        }

        /// <summary>
        /// Offsets of the PDO entries: sync manager data in the image, PDOs and entries in order.
        /// </summary>
        internal void ApplyEntryOffsets()
        {
            foreach (var image in SmImages)
            {
                // Unplaced data falls back to its relative offset.
                uint offs = image.BitOffs ?? image.RelBitOffs;
                foreach (var infoPdo in image.Sm.PdoList)
                {
                    // PDOs are matched by reference to the objects taken from the settings.
                    var pdo = PdoList.FirstOrDefault(p => ReferenceEquals(p.Information, infoPdo));
                    if (pdo == null)
                        continue;
                    foreach (var entry in pdo.PdoEntries)
                    {
                        entry.BitOffs = offs;
                        // Entries are packed back to back from the start of the sync manager data;
                        // alignment padding only follows the last one.
                        offs += entry.Information.BitLen;
                    }
                }
            }
        }

        internal void GenerateXml(XmlWriter writer)
        {
            writer.WriteStartElement("ProcessData");
            WriteImageRange(writer, "Send", true);
            WriteImageRange(writer, "Recv", false);
            // Only process data sync managers are written; mailbox ones are not.
            foreach (var sm in SyncManagers.Where(s => s.Type == EcSyncManagerType.EOutputs || s.Type == EcSyncManagerType.EInputs))
            {
                writer.WriteStartElement("Sm" + sm.Index);
                writer.WriteElementString("Type", EcInfoSyncManager.GetTypeName(sm.Type));
                EcXmlUtility.WriteElement(writer, "DefaultSize", sm.Length);
                EcXmlUtility.WriteElement(writer, "StartAddress", sm.StartAddress);
                EcXmlUtility.WriteElement(writer, "ControlByte", sm.ControlByte);
                EcXmlUtility.WriteElement(writer, "Enable", sm.Enable);
                foreach (var pdo in sm.PdoList)
                    EcXmlUtility.WriteElement(writer, "Pdo", pdo.Index);
                writer.WriteEndElement();
            }
            foreach (var pdo in PdoList)
                pdo.Information.SerializeToXml(writer);
            writer.WriteEndElement();
        }

        void WriteImageRange(XmlWriter writer, string name, bool output)
        {
            // Only placed data counts; with none the element is left out.
            var images = SmImages.Where(i => i.IsOutput == output && i.BitOffs.HasValue).ToList();
            if (images.Count == 0)
                return;
            var start = images.Min(i => i.BitOffs.Value);
            // E.g. outputs at bits 0 (16 long) and 32 (8 long) give BitStart 0 and BitLength 40,
            // the gap included.
            var end = images.Max(i => i.BitOffs.Value + i.BitLength);
            writer.WriteStartElement(name);
            EcXmlUtility.WriteElement(writer, "BitStart", start);
            EcXmlUtility.WriteElement(writer, "BitLength", end - start);
            writer.WriteEndElement();
        }
    }
}
