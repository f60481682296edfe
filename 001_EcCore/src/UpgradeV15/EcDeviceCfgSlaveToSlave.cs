/*
 * Keeps the slave-to-slave copy links of an EcDevice as a local list and sends every change
 * through the device task list. Read copies the links from the device's ENI data, and the two
 * ConvertCopyLink overloads map between the ENI types and the local types field by field. Applying
 * or clearing a link queues a task and then, by default, calls UpdateDependencies; CopyLinks
 * changes only when Read runs again. ApplyLinkWithAbsoluteOffsets and CalcAbsoluteBitOffset
 * convert between slave-relative and absolute bit offsets, and Dump traces the local list against
 * an ENI device's links.
 */
#region Using
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using EcEniEngine;
using EcMasterDotNet;
using EcResources;
using Logger = EcResources.Logger;
#endregion

namespace EcCore.UpgradeV15
{
    #region class EcDeviceCfgSlaveToSlave
    public class EcDeviceCfgSlaveToSlave
    {
        #region Inner Types
        /// <summary>
        /// One end of a copy link. PhysAddress is matched against EcSlave.Address. BitOffset is
        /// relative to the lowest-offset variable of that slave in the relevant direction, as
        /// CalcAbsoluteBitOffset shows.
        /// </summary>
        public class CopyLinkEntry
        {
            public UInt32 PhysAddress { get; set; }
            public UInt32 BitOffset { get; set; }
            public UInt32? PdoIndex { get; set; }
        }

        public class CopyLink
        {
            public CopyLinkEntry Src { get; set; }
            public CopyLinkEntry Dst { get; set; }
            public UInt32 BitSize { get; set; }
            public bool IsReadOnly { get; set; }

            /// <summary>
            /// Pads each number to width 4 so that Dump's side-by-side lines align. PdoIndex and
            /// IsReadOnly are not part of the text, so two links that differ only there show as
            /// EQUAL in Dump.
            /// </summary>
            public override string ToString()
            {
                return
                    string.Format("{0,4} (Offset={1,4}) -> {2,4} (Offset={3,4}) [BitSize={4,4}]",
                        Src.PhysAddress,
                        Src.BitOffset,
                        Dst.PhysAddress,
                        Dst.BitOffset,
                        BitSize
                    );
            }
        }
        #endregion

        #region Fields
        private readonly EcDevice _device;
        #endregion

        #region Properties
        /// <summary>
        /// Filled by Read. Apply and clear calls queue tasks instead of editing this list, so it
        /// shows their effect only after the next Read.
        /// </summary>
        public List<CopyLink> CopyLinks { get; set; }
        #endregion

        #region Constructor
        private EcDeviceCfgSlaveToSlave(EcDevice device)
        {
            _device = device;
            CopyLinks = new List<CopyLink>();
        }
        #endregion

        #region Create
        /// <summary>
        /// Logs an internal error and returns null when device is null, so callers must check the
        /// result.
        /// </summary>
        public static EcDeviceCfgSlaveToSlave Create(EcDevice device)
        {
            if (Logger.InternalError.AssertArgument(device != null, "EcDeviceSlaveToSlave: device is null!"))
                return null;
            return new EcDeviceCfgSlaveToSlave(device);
        }
        #endregion

        #region Load/Save
        /// <summary>
        /// Discards the current list and rebuilds it from the device's ENI copy links in their
        /// stored order. Always returns true.
        /// </summary>
        public bool Read()
        {
            CopyLinks.Clear();
            foreach (EcEniDeviceSlaveToSlave.CopyLink copyLink in _device.EniDevice.SlaveToSlaveData.CopyLinks)
            {
                CopyLinks.Add(ConvertCopyLink(copyLink));
            }
            return true;
        }
        #endregion

        /// <summary>
        /// Turns absolute bit offsets into slave-relative ones, the inverse of
        /// CalcAbsoluteBitOffset. The source base is the lowest offset among the source slave's
        /// input variables, and the destination base is the lowest among the destination's
        /// non-input variables; each base is 0 when no such variable exists. Example: lowest source
        /// input at 400 and srcBitOffs 416 give a relative 16. Offsets are expected at or above
        /// their base because the subtraction is unsigned.
        /// </summary>
        public void ApplyLinkWithAbsoluteOffsets(EcSlave srcSlave, EcSlave dstSlave,
            UInt32 srcBitOffs, UInt32 dstBitOffs, UInt32 bitSize, bool readOnly, bool skipUpdateDependencies = false)
        {
            UInt32 srcOffset = srcSlave.VariablesData.Variables.OrderBy(v => v.Offset).Where(v => v.IsInput).Select(v => v.Offset).FirstOrDefault();
            UInt32 dstOffset = dstSlave.VariablesData.Variables.OrderBy(v => v.Offset).Where(v => !v.IsInput).Select(v => v.Offset).FirstOrDefault();

            ApplyLinkWithRelativeOffsets(srcSlave, dstSlave,
                srcBitOffs - srcOffset, dstBitOffs - dstOffset, bitSize, readOnly, skipUpdateDependencies);
        }

        /// <summary>
        /// Queues an EApplySlaveLink3 task that names both slaves by their unique ids. Setting
        /// skipUpdateDependencies lets a caller queue several links and run UpdateDependencies once
        /// at the end.
        /// </summary>
        public void ApplyLinkWithRelativeOffsets(EcSlave srcSlave, EcSlave dstSlave, 
            UInt32 srcBitOffs, UInt32 dstBitOffs, UInt32 bitSize, bool readOnly, bool skipUpdateDependencies = false)
        {
            _device.TaskList.Add(EcTaskList.EType.EApplySlaveLink3,
                new object[] { srcSlave.UniqueSlaveId, dstSlave.UniqueSlaveId, srcBitOffs,  dstBitOffs, bitSize, readOnly});

            if (!skipUpdateDependencies)
            {
                _device.UpdateDependencies(false);
            }
        }

        /// <summary>
        /// The queued task names the link only by source slave id and source bit offset;
        /// destination and size play no part. If no slave has the source address, nothing is queued
        /// and no update runs.
        /// </summary>
        public void ClearLink(CopyLink copyLink)
        {
            if (Logger.InternalError.AssertArgument(copyLink != null, "EcDeviceCfgSlaveToSlave.ClearLink(): copyLink is null!"))
                return;

            EcSlave srcSlave = _device.Slaves.FirstOrDefault(s => s.Address == copyLink.Src.PhysAddress);
            if (srcSlave == null)
                return;

            _device.TaskList.Add(EcTaskList.EType.EClearSlaveLink3, new object[] { srcSlave.UniqueSlaveId, copyLink.Src.BitOffset });
            _device.UpdateDependencies(false);
        }

        /// <summary>
        /// Returns 0 when no slave has the entry's address. Otherwise it adds the entry's BitOffset
        /// to the lowest offset among that slave's variables whose IsInput equals isInput, e.g.
        /// base 400 plus BitOffset 16 gives 416. With no such variable the base is 0.
        /// </summary>
        public UInt32 CalcAbsoluteBitOffset(CopyLinkEntry copyLinkEntry, bool isInput)
        {
            EcSlave ecSlave = _device.Slaves.FirstOrDefault(s => s.Address == copyLinkEntry.PhysAddress);
            if (ecSlave == null)
                return 0u;

            UInt32 offset = ecSlave.VariablesData.Variables.OrderBy(v => v.Offset).Where(v => v.IsInput == isInput).Select(v => v.Offset).FirstOrDefault();
            UInt32 absoluteOffset = offset + copyLinkEntry.BitOffset;

            return absoluteOffset;
        }

        /// <summary>
        /// Builds the local model from an ENI link. Logs and returns null when the link or either
        /// of its ends is null.
        /// </summary>
        public static CopyLink ConvertCopyLink(EcEniDeviceSlaveToSlave.CopyLink ecCopyLink)
        {
            if (Logger.InternalError.AssertArgument(ecCopyLink != null,
                "EcDeviceCfgSlaveToSlave.ConvertCopyLink(): ecCopyLink is null!"))
                return null;
            if (Logger.InternalError.AssertArgument(ecCopyLink.Src != null,
                "EcDeviceCfgSlaveToSlave.ConvertCopyLink(): ecCopyLink.Src is null!"))
                return null;
            if (Logger.InternalError.AssertArgument(ecCopyLink.Dst != null,
                "EcDeviceCfgSlaveToSlave.ConvertCopyLink(): ecCopyLink.Dst is null!"))
                return null;

            return new CopyLink()
            {
                Src = new CopyLinkEntry()
                {
                    PhysAddress = ecCopyLink.Src.PhysAddress,
                    BitOffset = ecCopyLink.Src.BitOffset,
                    PdoIndex = ecCopyLink.Src.PdoIndex
                },
                Dst = new CopyLinkEntry()
                {
                    PhysAddress = ecCopyLink.Dst.PhysAddress,
                    BitOffset = ecCopyLink.Dst.BitOffset,
                    PdoIndex = ecCopyLink.Dst.PdoIndex
                },
                BitSize = ecCopyLink.BitSize,
                IsReadOnly = ecCopyLink.IsReadOnly
            };
        }

        /// <summary>
        /// Mirror of the overload above, producing the ENI type with the same null checks.
        /// </summary>
        public static EcEniDeviceSlaveToSlave.CopyLink ConvertCopyLink(CopyLink ecCopyLink)
        {
            if (Logger.InternalError.AssertArgument(ecCopyLink != null,
                "EcDeviceCfgSlaveToSlave.ConvertCopyLink(): ecCopyLink is null!"))
                return null;
            if (Logger.InternalError.AssertArgument(ecCopyLink.Src != null,
                "EcDeviceCfgSlaveToSlave.ConvertCopyLink(): ecCopyLink.Src is null!"))
                return null;
            if (Logger.InternalError.AssertArgument(ecCopyLink.Dst != null,
                "EcDeviceCfgSlaveToSlave.ConvertCopyLink(): ecCopyLink.Dst is null!"))
                return null;

            return new EcEniDeviceSlaveToSlave.CopyLink()
            {
                Src = new EcEniDeviceSlaveToSlave.CopyLinkEntry()
                {
                    PhysAddress = ecCopyLink.Src.PhysAddress,
                    BitOffset = ecCopyLink.Src.BitOffset,
                    PdoIndex = ecCopyLink.Src.PdoIndex
                },
                Dst = new EcEniDeviceSlaveToSlave.CopyLinkEntry()
                {
                    PhysAddress = ecCopyLink.Dst.PhysAddress,
                    BitOffset = ecCopyLink.Dst.BitOffset,
                    PdoIndex = ecCopyLink.Dst.PdoIndex
                },
                BitSize = ecCopyLink.BitSize,
                IsReadOnly = ecCopyLink.IsReadOnly
            };
        }

        /// <summary>
        /// Orders links by source bit offset alone, ascending; links at the same offset compare
        /// equal.
        /// </summary>
        private int LinkComparison(CopyLink link1, CopyLink link2)
        {
            if (link1.Src.BitOffset > link2.Src.BitOffset)
                return 1;
            if (link1.Src.BitOffset < link2.Src.BitOffset)
                return -1;
            return 0;
        }

        /// <summary>
        /// Groups links by source physical address, ascending through the SortedDictionary, sorts
        /// each group with LinkComparison, then flattens the groups into text. Example: sources
        /// 1002/16, 1001/8 and 1002/0 come out as 1001/8, 1002/0, 1002/16, so the stored order of
        /// the links does not affect the result.
        /// </summary>
        private List<String> CreateStringList(List<CopyLink> copyLinks)
        {
            var collecton = new SortedDictionary<UInt32, List<CopyLink>>();
            foreach (var copyLink in copyLinks)
            {
                if (collecton.ContainsKey(copyLink.Src.PhysAddress))
                    collecton[copyLink.Src.PhysAddress].Add(copyLink);
                else
                    collecton.Add(copyLink.Src.PhysAddress, new List<CopyLink> { copyLink });
            }
            // Iterates over a copy of the keys because the loop assigns a new list to each key.
            foreach (var key in collecton.Keys.ToArray())
            {
                var sorted = collecton[key].ToArray();
                Array.Sort(sorted, LinkComparison);
                collecton[key] = sorted.ToList();
            }

            var stringList = new List<String>();
            foreach (var key in collecton.Keys)
            {
                var copyLinkTemp = collecton[key].ToArray();
                foreach (var copyLinkEntry in copyLinkTemp)
                {
                    stringList.Add(copyLinkEntry.ToString());
                }
            }

            return stringList;
        }

        /// <summary>
        /// Writes to the trace output a line-by-line comparison of the local CopyLinks against the
        /// given ENI device's links, with both sides normalised by CreateStringList. Lines are
        /// paired by position. When one list is shorter, the missing side shows as (empty) and the
        /// line reads NOT EQUAL.
        /// </summary>
        public void Dump(EcEniDevice device)
        {
            const String tag = "Dump";
            Trace.WriteLine(tag + "()");

            var collectionCfg0 = CreateStringList(CopyLinks);
            // The method group resolves to the ENI-to-local ConvertCopyLink overload, so both
            // sides are formatted by the same ToString.
            var collectionCfg1 = CreateStringList(device.SlaveToSlaveData.CopyLinks.Select(ConvertCopyLink).ToList());

            var collection2 = new List<String>();
            var max = Math.Max(collectionCfg0.Count, collectionCfg1.Count);
            for (int index = 0; index < max; index++)
            {
                var str0 = (index < (collectionCfg0.Count)) ? collectionCfg0[index] : "(empty)";
                var str1 = (index < (collectionCfg1.Count)) ? collectionCfg1[index] : "(empty)";
                var str2 = (str0.Equals(str1)) ? "EQUAL" : "NOT EQUAL";

                collection2.Add("  " + str0 + " <==> " + str1 + " ==> " + str2);
            }

            foreach (var str in collection2)
            {
                Trace.WriteLine(str);
            }

            Trace.WriteLine(tag + "() ... done");
        }
    }
    #endregion
}
