/*
 * Turns a raw type 2002 SDB into a VPS7SystemDataBlock2002. The base parser fills the header and
 * parameter blocks first, then the parameter stream is walked from offset 14 as a chain of
 * sub-blocks. Each sub-block starts with a two-byte little-endian identifier. Each sub-block's
 * ExtractBinaryStream returns the offset after it, which moves the loop forward. Every parsed
 * block is appended to AllBlocks in stream order.
 */
using System.Collections.Generic;
using Pelnolia.Fieldbus.VPProfinet.Model.Implementations.SystemDataBlocks.Sdb2002;
using Pelnolia.S7System.S7Configuration;
using Pelnolia.S7System.S7Configuration.SystemDataBlocks;
using Pelnolia.S7System.S7Configuration.SystemDataBlocks.BlockParsers;

namespace Pelnolia.Fieldbus.VPProfinet.Model.Implementations.SystemDataBlocks.BlockParsers {
  /// <summary>
  /// Parser für den SystemDataType 2002
  /// </summary>
  public class VPParserSdb2002 : IVPSdbParser {
    /// <summary>
    /// Der Singleton des Parsers für den Typ 2002.
    /// </summary>
    public static VPParserSdb2002 Instance = new VPParserSdb2002();
    /// <summary>
    /// Prüft, ob der Parse auf den übergebene SDB angewendet werden kann.
    /// </summary>
    /// <param name="sdb">der Sdb, der geprüft werden soll</param>
    /// <returns>der Check hat geklappt: "true", ansonsten "false"</returns>
    public bool CanParse(IVPS7SystemDataBlock sdb) {
      // Only the type identifier decides; the stream content is not checked here.
      if(sdb.TypeIdentifier == 2002) {
        return true;
      }
      return false;
    }
    /// <summary>
    /// Übergebenen SDB aus einer Hühlle in einen richtigen SDB parsen
    /// </summary>
    /// <param name="defaultSdb">der Sdb mit der base-SDB als Hülle</param>
    /// <returns>der geparste Sdb</returns>
    public IVPS7SystemDataBlock CreateInstance(IVPS7SystemDataBlock defaultSdb) {
      if(CanParse(defaultSdb)) {
        // A new typed SDB is built from the shell's Identifier and the shell is not changed. With
        // a null stream the caller gets an unfilled typed SDB.
        VPS7SystemDataBlock2002 mySdb = new VPS7SystemDataBlock2002((ushort)defaultSdb.Identifier);
        if(defaultSdb.Stream != null) {
          ExtractBinaryStream(defaultSdb.Stream, mySdb);
        }
        return mySdb;
      }
      // Any other type gives null.
      return null;
    }
    
    /// <summary>
    /// Erzeugt aus dem Bytestream die SDB-Struktur
    /// </summary>
    /// <param name="stream">der Bytestream</param>
    /// <param name="sdb">der SDB, der gefüllt werden soll.</param>
    /// <returns>Immer "true"</returns>
    public bool ExtractBinaryStream(byte[] stream, IVPS7SystemDataBlock sdb) {
      // This must run first, because it fills ParameterBlock.ParameterStream, which the loop below
      // reads.
      VPBaseParserSdb.ExtractBinaryStream(stream, sdb);
      VPS7SystemDataBlock2002 mySdb = sdb as VPS7SystemDataBlock2002;
      if(mySdb != null) {
        byte[] stream1 = mySdb.ParameterBlock.ParameterStream;
        int start = 14;
        // The list is replaced on each call, so parsing twice does not duplicate entries.
        mySdb.AllBlocks = new List<VPSdb2002BaseBlock>();
        while (start < stream1.Length) {
          // The identifier is read little-endian: bytes 0x01 0x02 give 0x0201. At least two bytes
          // must remain from start, or indexing start + 1 throws.
          EVPSdb2003MainBlockIdentifier main = (EVPSdb2003MainBlockIdentifier)(stream1[start] + (stream1[start + 1] << 8));
          switch (main) {
            case EVPSdb2003MainBlockIdentifier.H1ParameterBlockId:
              // The fixed blocks are properties of the SDB. If an identifier occurs twice, the
              // same object is parsed again and added to AllBlocks a second time.
              start = mySdb.Header1Block.ExtractBinaryStream(stream1, start);
              mySdb.AllBlocks.Add(mySdb.Header1Block);
              break;
            case EVPSdb2003MainBlockIdentifier.TimeSynchronisationBlockId:
              start = mySdb.TimeSynchronisationBlock.ExtractBinaryStream(stream1, start);
              mySdb.AllBlocks.Add(mySdb.TimeSynchronisationBlock);
              break;
            case EVPSdb2003MainBlockIdentifier.NameOfStationBlockId:
              start = mySdb.NameOfStationBlock.ExtractBinaryStream(stream1, start);
              mySdb.AllBlocks.Add(mySdb.NameOfStationBlock);
              break;
            // Both port identifiers share one block type. Each occurrence gets its own instance
            // with Owner set before extraction, so several ports are kept apart.
            case EVPSdb2003MainBlockIdentifier.PortParameter1BlockId:
            case EVPSdb2003MainBlockIdentifier.PortParameter2BlockId:
              VPSdb2002PortParameterBlock block = new VPSdb2002PortParameterBlock();
              block.Owner = mySdb;
              start = block.ExtractBinaryStream(stream1, start);
              mySdb.AllBlocks.Add(block);
              break;
            case EVPSdb2003MainBlockIdentifier.FeaturesBlockId:
              start = mySdb.FeatureBlock.ExtractBinaryStream(stream1, start);
              mySdb.AllBlocks.Add(mySdb.FeatureBlock);
              break;
            case EVPSdb2003MainBlockIdentifier.PdevManagementDataBlockId:
              start = mySdb.DevManagementDataBlock.ExtractBinaryStream(stream1, start);
              mySdb.AllBlocks.Add(mySdb.DevManagementDataBlock);
              break;
            case EVPSdb2003MainBlockIdentifier.PnIoModeBlockId:
              start = mySdb.PnIoModeBlock.ExtractBinaryStream(stream1, start);
              mySdb.AllBlocks.Add(mySdb.PnIoModeBlock);
              break;
            case EVPSdb2003MainBlockIdentifier.MrpBlockBlockId:
              start = mySdb.MrpBlocks.ExtractBinaryStream(stream1, start);
              mySdb.AllBlocks.Add(mySdb.MrpBlocks);
              break;
            // Unknown identifiers are kept as generic blocks so their data still appears in
            // AllBlocks.
            default:   
              VPSdb2002BaseBlock unknown = new VPSdb2002BaseBlock();
              int newpos = unknown.ExtractBinaryStream(stream1, start);
              mySdb.AllBlocks.Add(unknown);
              // If the generic block cannot advance, start is pushed past the end, which ends the
              // loop instead of spinning forever. For example, start 40 with newpos 40 on a
              // 60-byte stream sets start to 61, and the remaining bytes are not parsed.
              if (newpos == start) {
                start = stream1.Length + 1;
              } else {
                start = newpos;
              }
              break;
          }
        }
      }
      // The result is true even when sdb is not a VPS7SystemDataBlock2002 and nothing beyond the
      // base parse happened.
      return true;
    }

  }
}
