/*
 * Keeps the device's list of slave-to-slave copy links. Each link says that BitSize bits are
 * copied from a source slave's bit offset to a destination slave's bit offset. ApplyLink and the
 * clear methods change the list, post a notification carrying the affected link and refresh the
 * device's dependencies. CalcAbsoluteBitOffset turns a link entry's slave-relative offset into an
 * absolute one using the slave's process-image variables.
 */
using System.Collections.Generic;
using System.Linq;
using EcEniEngine;
using EcResources;
using EcResources.Logger;

namespace EcCore
{
    public class EcDeviceCfgSlaveToSlave
    {
        #region Constructor

        private readonly EcDevice _device;

        private EcDeviceCfgSlaveToSlave(EcDevice device)
        {
            _device = device;
            CopyLinks = new List<CopyLink>();
        }

        #endregion

        #region Nested types

        public class CopyLinkEntry
        {
            /// <summary>
            /// This is matched against EcSlave.UniqueId. The link stores the ID rather than the
            /// slave, and CalcAbsoluteBitOffset looks the slave up again.
            /// </summary>
            public uint UniqueId { get; set; }
            public uint BitOffset { get; set; }
            public uint? PdoIndex { get; set; }
        }

        public class CopyLink
        {
            public CopyLinkEntry Src { get; set; }
            public CopyLinkEntry Dst { get; set; }
            public uint BitSize { get; set; }
            public bool IsReadOnly { get; set; }

            #region Methods

            public override string ToString()
            {
                // For example, Src 5 at offset 16 to Dst 7 at offset 0 with BitSize 8 gives "   5
                // (Offset=  16) ->    7 (Offset=   0) [BitSize=   8]", since every field is
                // right-aligned to width 4.
                return string.Format("{0,4} (Offset={1,4}) -> {2,4} (Offset={3,4}) [BitSize={4,4}]",
                                     Src.UniqueId, Src.BitOffset, Dst.UniqueId, Dst.BitOffset, BitSize);
            }

            #endregion
        }

        #endregion

        #region Properties

        public List<CopyLink> CopyLinks { get; set; }

        #endregion

        #region Methods

        public static EcDeviceCfgSlaveToSlave Create(EcDevice device)
        {
            if (InternalError.AssertArgument(device != null, "EcDeviceSlaveToSlave: device is null!")) return null;
            return new EcDeviceCfgSlaveToSlave(device);
        }

        public void ApplyLink(EcSlave srcSlave, EcSlave dstSlave, uint srcBitOffs, uint dstBitOffs,
                              uint? srcPdoIndex, uint? dstPdoIndex, uint bitSize, bool readOnly, bool skipUpdateDependencies = false)
        {
            // There is no check for an identical existing link, so applying the same link twice
            // adds two entries.
            var info = new CopyLink
                           {
                               Src = new CopyLinkEntry {UniqueId = srcSlave.UniqueId, BitOffset = srcBitOffs, PdoIndex = srcPdoIndex},
                               Dst = new CopyLinkEntry {UniqueId = dstSlave.UniqueId, BitOffset = dstBitOffs, PdoIndex = dstPdoIndex},
                               BitSize = bitSize,
                               IsReadOnly = readOnly
                           };
            CopyLinks.Add(info);

            _device.Notifier.Add(NotificationCode.EOnApplySlaveLink, info);
            // The flag lets callers add several links and refresh the dependencies once at the
            // end.
            if (!skipUpdateDependencies)
                _device.UpdateDependencies();
        }

        public void ClearLink(CopyLink copyLink)
        {
            if (InternalError.AssertArgument(copyLink != null, "EcDeviceCfgSlaveToSlave.ClearLink(): copyLink is null!")) return;
            // CopyLink does not override Equals, so only this exact instance is removed. The
            // notification and refresh run even if the link was not in the list.
            CopyLinks.Remove(copyLink);

            _device.Notifier.Add(NotificationCode.EOnClearSlaveLink, copyLink);
            _device.UpdateDependencies();
        }

        public void ClearLinks()
        {
            // The list is copied to an array first, because removing from a list while enumerating
            // it throws.
            var copyLinks = CopyLinks.ToArray();
            foreach (CopyLink copyLink in copyLinks)
            {
                CopyLinks.Remove(copyLink);

                _device.Notifier.Add(NotificationCode.EOnClearSlaveLink, copyLink);
            }
            // Dependencies are refreshed once after all removals, and this happens even when the
            // list was already empty.
            _device.UpdateDependencies();
        }

        public uint CalcAbsoluteBitOffset(CopyLinkEntry copyLinkEntry, bool isInput)
        {
            // An unknown slave ID, or a slave missing from the process image, gives 0 instead of
            // an error.
            EcSlave slave = _device.Slaves.FirstOrDefault(s => s.UniqueId == copyLinkEntry.UniqueId);
            if (slave == null) return 0;

            EcEniSlave slaveInfo = _device.ProcessImage.GetSlave(slave);
            if (slaveInfo == null) return 0;

            // This takes the lowest Offset among the slave's variables of the requested direction,
            // or 0 if there are none. For example, input variables at 96 and 128 with an entry
            // offset of 4 give 100.
            uint offset =
                (from v in slaveInfo.VariablesData.Variables.OrderBy(v => v.Offset) where v.IsInput == isInput select v.Offset).FirstOrDefault();
            return offset + copyLinkEntry.BitOffset;
        }

        #endregion
    }
}
