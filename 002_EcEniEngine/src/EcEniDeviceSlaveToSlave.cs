/*
 * Builds a flat list of copy links between slaves from the links configured on each slave, and
 * edits those configured links. Read walks every slave's configured links, finds the sync-unit
 * offset of the source and destination slave, and searches their variables for a matching PDO to
 * fill in an optional PDO index. Links whose destination address matches no slave are left out of
 * the list. The apply and clear methods change the configured link lists and call
 * Device.UpdateDependencies, and Read must be called again before CopyLinks shows those changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace EcEniEngine
{
    public class EcEniDeviceSlaveToSlave
    {
        public EcEniDevice Device { get; protected set; }

        public List<CopyLink> CopyLinks { get; protected set; }

        private EcEniDeviceSlaveToSlave(EcEniDevice device)
        {
            Device = device;
            CopyLinks = new List<CopyLink>();
        }

        /// <summary>
        /// Construction goes through Create, which returns null instead of an instance when
        /// AssertArgument returns true for the null-device check.
        /// </summary>
        public static EcEniDeviceSlaveToSlave Create(EcEniDevice device)
        {
            if (EcResources.Logger.InternalError.AssertArgument(device != null, "EcEniDeviceSlaveToSlave: device is null!")) return null;

            return new EcEniDeviceSlaveToSlave(device);
        }

        /// <summary>
        /// Rebuilds CopyLinks from scratch on each call, so entries from an earlier Read never
        /// remain.
        /// </summary>
        public bool Read()
        {
            CopyLinks.Clear();

            foreach (EcEniSlave slave in Device.Slaves)
            {
                foreach (EcConfigSlaveToSlaveCopyLink eniSlaveLink in slave.SlaveConfig.Settings.SlaveToSlaveCopyLinks)
                {
                    // Offset of the sync-unit pair whose first unit has this slave's physical
                    // address, or 0 when none matches. For example, a link with SrcBitOffs 16 and
                    // an offset of 64 is matched against an input variable at offset 80.
                    uint su = slave.SlaveConfig.Dependency.GroupInfo.SyncUnitPairs.Where(su2 => su2.Su1.SlaveConfig.Settings.PhysAddr == slave.SlaveConfig.Settings.PhysAddr).Select(su2 => su2.Offset).FirstOrDefault();

                    uint? srcPdoIndex = null;

                    foreach (EcEniSlaveVariables.Variable variable in slave.VariablesData.Variables)
                    {
                        // The variable must be an input, sit at the link's offset plus the
                        // sync-unit offset, and have a PDO exactly as long as the link; the loop
                        // stops at the first such variable.
                        if ((variable.IsInput) && (variable.Offset == eniSlaveLink.SrcBitOffs + su) && (variable.Pdo.BitLen == eniSlaveLink.BitSize))
                        {
                            // The PDO index is left null when the PDO holds exactly one entry of
                            // the link's size; otherwise the PDO's index is recorded.
                            if ((variable.Pdo.PdoEntries.Count != 1) || (variable.Pdo.PdoEntries[0].BitLen != eniSlaveLink.BitSize))
                                srcPdoIndex = variable.Pdo.Index;
                            break;
                        }
                    }

                    // The destination is found by comparing slave addresses with DstSlavePhysAddr;
                    // if no slave matches, no CopyLink is added for this configured link.
                    EcEniSlave dstSlave = Device.Slaves.FirstOrDefault(s => s.Address == eniSlaveLink.DstSlavePhysAddr);

                    if (dstSlave != null)
                    {
                        uint du = dstSlave.SlaveConfig.Dependency.GroupInfo.SyncUnitPairs.Where(su2 => su2.Su1.SlaveConfig.Settings.PhysAddr == dstSlave.SlaveConfig.Settings.PhysAddr).Select(su2 => su2.Offset).FirstOrDefault();

                        uint? dstPdoIndex = null;

                        foreach (EcEniSlaveVariables.Variable variable in dstSlave.VariablesData.Variables)
                        {
                            // Same search as for the source, but over output variables of the
                            // destination slave, using its own sync-unit offset.
                            if ((!variable.IsInput) && (variable.Offset == eniSlaveLink.DstBitOffs + du) && (variable.Pdo.BitLen == eniSlaveLink.BitSize))
                            {
                                if ((variable.Pdo.PdoEntries.Count != 1) || (variable.Pdo.PdoEntries[0].BitLen != eniSlaveLink.BitSize))
                                    dstPdoIndex = variable.Pdo.Index;
                                break;
                            }
                        }

                        // The stored bit offsets are the configured ones without the sync-unit
                        // offsets, and the configured link object is kept so that ClearLink can
                        // later remove it.
                        CopyLinks.Add(new CopyLink()
                        {
                            Src = new CopyLinkEntry() { PhysAddress = eniSlaveLink.Src.Settings.PhysAddr, BitOffset = eniSlaveLink.SrcBitOffs, PdoIndex = srcPdoIndex },
                            Dst = new CopyLinkEntry() { PhysAddress = eniSlaveLink.DstSlavePhysAddr, BitOffset = eniSlaveLink.DstBitOffs, PdoIndex = dstPdoIndex },
                            EcCopyLink = eniSlaveLink, BitSize = eniSlaveLink.BitSize, IsReadOnly = eniSlaveLink.ReadOnly
                        });
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// One end of a copy link: the slave's physical address, its configured bit offset and the
        /// PDO index, if one was found.
        /// </summary>
        public class CopyLinkEntry
        {
            public uint PhysAddress { get; set; }

            public uint BitOffset { get; set; }

            public uint? PdoIndex { get; set; }
        }

        public class CopyLink
        {
            /// <summary>
            /// Reference to the configured link this entry was built from; ClearLink removes
            /// exactly this object from the source slave's list.
            /// </summary>
            internal EcConfigSlaveToSlaveCopyLink EcCopyLink { get; set; }

            public CopyLinkEntry Src { get; set; }

            public CopyLinkEntry Dst { get; set; }

            public uint BitSize { get; set; }

            public bool IsReadOnly { get; set; }

            public override string ToString()
            {
                return String.Format("{0} (Offset={1}) -> {2} (Offset={3}) [BitSize={4}]", Src.PhysAddress, Src.BitOffset, Dst.PhysAddress, Dst.BitOffset, BitSize);
            }
        }

        /// <summary>
        /// The basis offsets are the lowest input offset of the source and the lowest output offset
        /// of the destination, or 0 when the slave has none. With inputs starting at 128, an
        /// absolute source offset of 160 becomes relative 32.
        /// </summary>
        public void ApplyLinkWithAbsoluteOffsets(EcEniSlave srcSlave, EcEniSlave dstSlave, uint srcBitOffs, uint dstBitOffs, uint bitSize, bool readOnly = false, bool skipUpdateDependencies = false)
        {
            uint basisSrcBitOffs = srcSlave.VariablesData.Variables.OrderBy(v => v.Offset).Where(v => v.IsInput).Select(v => v.Offset).FirstOrDefault();
            uint basisDstBitOffs = dstSlave.VariablesData.Variables.OrderBy(v => v.Offset).Where(v => !v.IsInput).Select(v => v.Offset).FirstOrDefault();

            ApplyLinkWithRelativeOffsets(srcSlave, dstSlave, srcBitOffs - basisSrcBitOffs, dstBitOffs - basisDstBitOffs, bitSize, readOnly, skipUpdateDependencies);
        }

        /// <summary>
        /// Adds the link to the source slave's configuration. Passing skipUpdateDependencies lets a
        /// caller add several links and then update the device once.
        /// </summary>
        public void ApplyLinkWithRelativeOffsets(EcEniSlave srcSlave, EcEniSlave dstSlave, uint srcBitOffs, uint dstBitOffs, uint bitSize, bool readOnly = false, bool skipUpdateDependencies = false)
        {
            srcSlave.SlaveConfig.Settings.SlaveToSlaveCopyLinks.Add(new EcConfigSlaveToSlaveCopyLink(srcSlave.SlaveConfig) { DstSlavePhysAddr = dstSlave.Address, SrcBitOffs = srcBitOffs, DstBitOffs = dstBitOffs, BitSize = bitSize, ReadOnly = readOnly });

            if (!skipUpdateDependencies)
                Device.UpdateDependencies();
        }

        /// <summary>
        /// The source slave is looked up by the link's source address; when none is found, nothing
        /// is removed and no dependency update is run.
        /// </summary>
        public void ClearLink(CopyLink copyLink)
        {
            EcEniSlave srcSlave = Device.Slaves.FirstOrDefault(s => s.Address == copyLink.Src.PhysAddress);

            if (srcSlave == null) return;

            srcSlave.SlaveConfig.Settings.SlaveToSlaveCopyLinks.Remove(copyLink.EcCopyLink);

            Device.UpdateDependencies();
        }

        /// <summary>
        /// Empties the link list of every slave, then updates the device dependencies once.
        /// </summary>
        public void ClearLinks()
        {
            foreach (EcEniSlave slave in Device.Slaves)
                slave.SlaveConfig.Settings.SlaveToSlaveCopyLinks.Clear();

            Device.UpdateDependencies();
        }
    }
}
