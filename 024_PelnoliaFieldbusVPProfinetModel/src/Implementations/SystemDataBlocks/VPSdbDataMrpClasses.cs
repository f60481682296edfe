/*
 * Defines the MRP property classes whose public properties VPSdbPropertiesHelper turns, by
 * reflection, into the parameter dictionaries that the block layouts read. Property names become
 * dictionary keys, and class names become the keys of nested objects and lists. Renaming either
 * therefore changes what the layout lookup finds. Every class carries the domain UUID and a
 * BlockVersionLow hex string defaulting to "0x00", and the nested classes take the version as a
 * constructor argument.
 */
namespace Pelnolia.Fieldbus.VPProfinet.Model.Implementations.SystemDataBlocks
{
    using System;
    using System.Collections.Generic;

    public class VPMrpPropertiesBase : VPSdbPropertiesBase
    {
        /// <summary>
        /// Stored as a Guid, the type the "Uuid" data type casts to.
        /// </summary>
        public Guid MRP_DomainUUID { get; set; }
        /// <summary>
        /// Read back with base 16 by GetBlock to choose the versioned block layout.
        /// </summary>
        public string BlockVersionLow { get; set; } = "0x00";

        public VPMrpPropertiesBase(Guid mrpDomainUuid)
        {
            this.MRP_DomainUUID = mrpDomainUuid;
        }
    }
    public class PDInterfaceMrpDataAdjust : VPMrpPropertiesBase
    {
        public string MRP_Role { get; set; } = "0x0000"; //2Byte Hex
        public string MRP_DomainName { get; set; } = "MrpDomain"; //255 Bytes

        /// <summary>
        /// When set, these are flattened into nested dictionaries keyed by their type names, not by
        /// these property names.
        /// </summary>
        public MrpManagerParams ManagerParams { get; set; }
        public MrpClientParams ClientParams { get; set; }

        /// <summary>
        /// Flattened under the element type name; an empty list adds no entry.
        /// </summary>
        public List<MrpInstanceDataAdjustBlock> MrpInstanceDataAdjustBlock { get; set; }

        public PDInterfaceMrpDataAdjust(Guid mrpDomainUuid)
            : base(mrpDomainUuid)
        {
            this.MrpInstanceDataAdjustBlock = new List<MrpInstanceDataAdjustBlock>();
        }
    }
    /// <summary>
    /// R/W; Not needed for "Disable"
    /// </summary>
    public class PDInterfaceMrpDataCheck : VPMrpPropertiesBase
    {
        /// <summary>
        /// Flattened into keys such as "MRP_Check.MediaRedundancyManager", with the values left as
        /// hex strings.
        /// </summary>
        public Dictionary<string, string> MRP_Check { get; set; } = new Dictionary<string, string>()
        {
            { "MediaRedundancyManager", "0x00" },
            { "MRP_DomainUUID", "0x00" }
        };

        public List<MrpInstanceDataCheckBlock> MrpInstanceDataCheckBlock { get; set; }

        public PDInterfaceMrpDataCheck(Guid mrpDomainUuid)
            : base(mrpDomainUuid)
        {
            this.MrpInstanceDataCheckBlock = new List<MrpInstanceDataCheckBlock>();
        }
    }

    public class PDPortMrpDataAdjust : VPMrpPropertiesBase
    {
        public byte MRP_Instance { get; set; } //1 Byte

        public PDPortMrpDataAdjust(Guid mrpDomainUuid)
            : base(mrpDomainUuid)
        {
        }
    }

    /// <summary>
    /// Inheriting PDInterfaceMrpDataAdjust means its flattened dictionary also carries the role,
    /// domain name and its own instance list.
    /// </summary>
    public class MrpInstanceDataAdjustBlock : PDInterfaceMrpDataAdjust
    {
        public byte MRP_Instance { get; set; } = 1; //1-2 max

        public MrpInstanceDataAdjustBlock(Guid mrpDomainUuid, string blockVersionLow)
            : base(mrpDomainUuid)
        {
            this.BlockVersionLow = blockVersionLow;
        }
    }

    public class MrpInstanceDataCheckBlock : PDInterfaceMrpDataCheck
    {
        public byte MRP_Instance { get; set; } = 1; //1-2 max

        public MrpInstanceDataCheckBlock(Guid mrpDomainUuid, string blockVersionLow)
            : base(mrpDomainUuid)
        {
            this.BlockVersionLow = blockVersionLow;
        }
    }

    public class MrpManagerParams : VPMrpPropertiesBase
    {
        /// <summary>
        /// The defaults are emitted as they stand unless a caller sets other values.
        /// </summary>
        public string MRP_Prio { get; set; } = "0xA000"; //2Byte Hex; no meaning on one ring port
        public ushort MRP_TOPchgT { get; set; } = 1; //2 Bytes Unsigned16
        public ushort MRP_TOPNRmax { get; set; } = 3; //2 Bytes Unsigned 16
        public ushort MRP_TSTshortT { get; set; } = 10; //2 Bytes Unsigned16
        public ushort MRP_TSTdefaultT { get; set; } = 20; //2 Bytes Unsigned16
        public ushort MRP_TSTNRmax { get; set; } = 3; //2 Bytes Unsigned16

        public MrpManagerParams(Guid mrpDomainUuid, string blockVersionLow)
            : base(mrpDomainUuid)
        {
            this.BlockVersionLow = blockVersionLow;
        }
    }

    public class MrpClientParams : VPMrpPropertiesBase
    {
        public ushort MRP_LNKdownT { get; set; } = 20; //2 Bytes Unsigned16
        public ushort MRP_LNKupT { get; set; } = 20; //2 Bytes Unsigned16
        public ushort MRP_LNKNRmax { get; set; } = 4; //2 Bytes Unsigned16

        public MrpClientParams(Guid mrpDomainUuid, string blockVersionLow)
            : base(mrpDomainUuid)
        {
            this.BlockVersionLow = blockVersionLow;
        }
    }

    public class MrpRingStateData : VPMrpPropertiesBase
    {
        public string MRP_RingState { get; set; } = "0x0001"; //2Byte Hex

        public MrpRingStateData(Guid mrpDomainUuid, string blockVersionLow)
            : base(mrpDomainUuid)
        {
            this.BlockVersionLow = blockVersionLow;
        }
    }
}
