using System.Collections.Generic;
using System.Linq;
using Pelnolia.VPSystem;
using Pelnolia.VPSystem.VPFunctions;

namespace Pelnolia.Fieldbus.VPProfinet.Model.Implementations.SystemDataBlocks.Sdb2003
{
    /// <summary>
    /// SDB 2003 IoDataCrSetting
    /// </summary>
    internal class VPSdb2003IoDataCrSetting : IVPSdb2003IoDataCrSetting
    {
        /// <summary>
        /// Gets or sets the length of the block.
        /// </summary>
        /// <value>
        /// The length of the block.
        /// </value>
        public ushort BlockLength { get; set; }
        /// <summary>
        /// Gets or sets the block version major.
        /// </summary>
        /// <value>
        /// The block version major.
        /// </value>
        public byte BlockVersionMajor { get; set; }
        /// <summary>
        /// Gets or sets the block version minor.
        /// </summary>
        /// <value>
        /// The block version minor.
        /// </value>
        public byte BlockVersionMinor { get; set; }
        /// <summary>
        /// Gets or sets the type of the io data cr.
        /// </summary>
        /// <value>
        /// The type of the io data cr.
        /// </value>
        public ushort IoDataCrType { get; set; }
        /// <summary>
        /// Gets or sets the io data cr reference.
        /// </summary>
        /// <value>
        /// The io data cr reference.
        /// </value>
        public ushort IoDataCrReference { get; set; }
        /// <summary>
        /// Gets or sets the lt.
        /// </summary>
        /// <value>
        /// The lt.
        /// </value>
        public ushort Lt { get; set; }
        /// <summary>
        /// Gets or sets the io data cr properties.
        /// </summary>
        /// <value>
        /// The io data cr properties.
        /// </value>
        public uint IoDataCrProperties { get; set; }
        /// <summary>
        /// Gets or sets the length of the data.
        /// </summary>
        /// <value>
        /// The length of the data.
        /// </value>
        public ushort DataLength { get; set; }
        /// <summary>
        /// Gets or sets the frame id.
        /// </summary>
        /// <value>
        /// The frame id.
        /// </value>
        public ushort FrameId { get; set; }
        /// <summary>
        /// Gets or sets the send clock factor.
        /// </summary>
        /// <value>
        /// The send clock factor.
        /// </value>
        public ushort SendClockFactor { get; set; }
        /// <summary>
        /// Gets or sets the reduction ratio.
        /// </summary>
        /// <value>
        /// The reduction ratio.
        /// </value>
        public ushort ReductionRatio { get; set; }
        /// <summary>
        /// Gets or sets the phase.
        /// </summary>
        /// <value>
        /// The phase.
        /// </value>
        public ushort Phase { get; set; }
        /// <summary>
        /// Gets or sets the sequence.
        /// </summary>
        /// <value>
        /// The sequence.
        /// </value>
        public ushort Sequence { get; set; }
        /// <summary>
        /// Gets or sets the frame send offset.
        /// </summary>
        /// <value>
        /// The frame send offset.
        /// </value>
        public uint FrameSendOffset { get; set; }
        /// <summary>
        /// Gets or sets the watchdog factor.
        /// </summary>
        /// <value>
        /// The watchdog factor.
        /// </value>
        public ushort WatchdogFactor { get; set; }
        /// <summary>
        /// Gets or sets the data hold factor.
        /// </summary>
        /// <value>
        /// The data hold factor.
        /// </value>
        public ushort DataHoldFactor { get; set; }
        /// <summary>
        /// Gets or sets the io data cr multicast mac address.
        /// </summary>
        /// <value>
        /// The io data cr multicast mac address.
        /// </value>
        public byte[] IoDataCrMulticastMacAddress { get; set; }
        /// <summary>
        /// Gets or sets the io data cr tag header.
        /// </summary>
        /// <value>
        /// The io data cr tag header.
        /// </value>
        public ushort IoDataCrTagHeader { get; set; }
        /// <summary>
        /// Gets or sets the count of API.
        /// </summary>
        /// <value>
        /// The count of API.
        /// </value>
        public ushort CountOfApi { get; set; }
        /// <summary>
        /// Gets or sets the apis.
        /// </summary>
        /// <value>
        /// The apis.
        /// </value>
        public List<VPSdb2003IoDataApi> Apis { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="VPSdb2003IoDataCrSetting"/> class.
        /// </summary>
        public VPSdb2003IoDataCrSetting()
        {
            BlockVersionMajor = 1;
            BlockVersionMinor = 0;
            // These defaults are the values used until the caller sets them.
            Lt = 0x8892;
            IoDataCrProperties = 0x00000001;
            SendClockFactor = 0x0020;
            ReductionRatio = 0x0002;
            Phase = 1;
            Sequence = 0;
            // FrameSendOffset is set to all ones by default.
            FrameSendOffset = 0xFFFFFFFF;
            WatchdogFactor = 3;
            DataHoldFactor = 3;
            // The tag header defaults to 0xC000, with VLAN ID 0 as the inline comment notes.
            IoDataCrTagHeader = 0xC000;//VlanID = 0x0000
            IoDataCrMulticastMacAddress = new byte[6];
        }

        /// <summary>
        /// Gets the API.
        /// </summary>
        /// <param name="apiId">The API identifier.</param>
        /// <returns>Output of GetApi</returns>
        internal VPSdb2003IoDataApi GetApi(uint apiId)
        {
            // The list is created lazily, so GetApi works even when Apis was never assigned.
            if (Apis == null)
            {
                Apis = new List<VPSdb2003IoDataApi>();
            }

            // The API id is unique within the list. A repeated call returns the same entry instead
            // of adding a duplicate.
            VPSdb2003IoDataApi apiEntry = Apis.FirstOrDefault(api => api.Api == apiId);
            if (apiEntry != null)
            {
                return apiEntry;
            }

            // A new entry starts with empty lists, so callers can add to them without checking for
            // null. The count properties are left at 0.
            apiEntry = new VPSdb2003IoDataApi
                       {
                           DataObjects = new List<VPSdb2003IoDataObject>(),
                           IoCs = new List<VPSdb2003IoDataObject>(),
                           Api = apiId
                       };
            Apis.Add(apiEntry);

            return apiEntry;
        }
    }
}
