/*
 * Contract for a system data block. It combines the S7 block, binary serialization and comparison,
 * consistency membership and parameter-group ownership interfaces. It adds identifiers, file and
 * block names, the owning hardware configuration, a header, parameter, component and trail
 * sub-blocks, and a PG format record. Save and Load report success as bool, and SetStreams accepts
 * a raw byte stream.
 */
using System;
using Pelnolia.S7System.S7Configuration.Language;
using Pelnolia.S7System.Interfaces;
using Pelnolia.S7System.S7Datatype;
using Pelnolia.VPSystem.VPFunctions;
using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPObjects;
using Pelnolia.VPSystem.VPManagement.CompilerManagement;
using Pelnolia.VPSystem.VPManagement.Consistency;
using Pelnolia.VPSystem.VPManagement.Language;
using Pelnolia.VPSystem.VPTypes;
using Pelnolia.VPSystem.VPTypes.Interfaces;

namespace Pelnolia.S7System.S7Configuration
{
    public interface IVPS7SystemDataBlock : IVPS7Block, IS7BinarySerialize, IS7BinaryComparer, IVPDisassembleTarget, IVPGlobalEventCacheOwner, IVPConsistencyMemberBlock, IVPBinaryContentOwner, IVPS7ProjectOwner, IVPS7BlockParameterGroupOwner
    {
        bool IsInfoEnabled { get; set; }

        bool IsDownloadable { get; set; }

        int Identifier { get; }

        int TypeIdentifier { get; set; }

        int TypeCode { get; set; }

        /// <summary>
        /// Looks up a parameter group by its group identifier, the same shape as
        /// IVPSDBParameterBlock's indexer.
        /// </summary>
        IVPS7ParameterGroup this[int groupIdentifier] { get; }

        string FileName { get; }

        string BlockName { get; }

        Implementations.VPS7HardwareConfiguration Configuration { get; }

        SystemDataBlocks.VPS7SystemBlockHeader SystemBlockHeader { get; set; }

        SystemDataBlocks.IVPSDBParameterBlock ParameterBlock { get; set; }

        SystemDataBlocks.IVPSDBComponentBlock ComponentBlock { get; set; }

        SystemDataBlocks.IVPSDBTrailBlock TrailBlock { get; set; }

        IVPSdbPgFormat PgFormat { get; set; }

        byte Version { get; set; }

        bool Remove { get; set; }

        bool Save();

        bool Load();

        void SetStreams(byte[] stream);
    }
}
