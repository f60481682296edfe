/*
 * Parameter sub-block: the block's parameter groups, their raw stream, module count and address
 * infos, and an extension component header. Groups can be fetched by identifier, and the block can
 * be created as a byte stream or extracted and loaded from one.
 */
using System.Collections.ObjectModel;
using Pelnolia.S7System.S7Configuration.ExternalDefinitions;
using Pelnolia.S7System.S7Configuration.Language;
using Pelnolia.S7System.Interfaces;
using Pelnolia.S7System.S7Datatype;
using Pelnolia.S7System.S7Datatype.Base;

namespace Pelnolia.S7System.S7Configuration.SystemDataBlocks
{
    public interface IVPSDBParameterBlock : IVPSDBSubBlock
    {
        Collection<IVPS7ParameterGroup> ParameterGroups { get; set; }

        /// <summary>
        /// Group lookup by identifier, the same shape as IVPS7SystemDataBlock's indexer.
        /// </summary>
        IVPS7ParameterGroup this[int groupIdentifier] { get; }

        byte[] ParameterStream { get; set; }

        ushort CountOfModules { get; set; }

        VPS7ModuleAdressInfos ModulAdressInfos { get; set; }

        VPS7SdbExtensionComponentHeader ExtensionComponentHeader { get; set; }

        byte[] CreateBinaryStream();

        bool ExtractBinaryStream(byte[] stream);

        bool LoadBinaryStream(byte[] stream);
    }
}
