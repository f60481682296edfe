using System;
using System.Collections.ObjectModel;
using Pelnolia.Fieldbus.VPProfinet.Model.Implementations.SystemDataBlocks.Sdb2005;
using Pelnolia.S7System;
using Pelnolia.VPSystem.VPFunctions;
using Pelnolia.S7System.S7Configuration;
using Pelnolia.S7System.S7Configuration.SystemDataBlocks;
using Pelnolia.S7System.S7Configuration.SystemDataBlocks.BlockParsers;

namespace Pelnolia.Fieldbus.VPProfinet.Model.Implementations.SystemDataBlocks.BlockParsers {
  /// <summary>
  /// Parser für die Sdb-Typ 2005
  /// </summary>
  public class VPParserSdb2005 : IVPSdbParser {
    /// <summary>
    /// Der Singletone des Parser für den Typ 2005.
    /// </summary>
    public static VPParserSdb2005 Instance = new VPParserSdb2005();
    /// <summary>
    /// Prüft, ob der Parser auf den übergebene SDB anwendbar ist.
    /// </summary>
    /// <param name="sdb">der Sdb, der geprüft werden soll</param>
    /// <returns>kann er geparst werden: ja oder nein</returns>
    public bool CanParse(IVPS7SystemDataBlock sdb) {
      // Only the type identifier decides; the identifier and content of the block are not checked
      // here.
      if(sdb.TypeIdentifier == 2005) {
        return true;
      }
      return false;
    }
    /// <summary>
    /// Parst den in der Hülle enthaltenen SDB in einen SDB.
    /// </summary>
    /// <param name="defaultSdb">der Sdb in der Hülle, der in einen richtigen Sdb überführt werden soll.</param>
    /// <returns>der geparste Sdb</returns>
    public IVPS7SystemDataBlock CreateInstance(IVPS7SystemDataBlock defaultSdb) {
      if(CanParse(defaultSdb)) {
        VPS7SystemDataBlock2005 mySdb = new VPS7SystemDataBlock2005((ushort)defaultSdb.Identifier);
        if(defaultSdb.Stream != null) {
          ExtractBinaryStream(defaultSdb.Stream, mySdb);
        }
        return mySdb;
      }
      return null;
    }

    /// <summary>
    /// Erzeugt aus dem Bytestream die SDB-Struktur
    /// </summary>
    /// <param name="stream">der Bytestream</param>
    /// <param name="sdb">der SDB, der gefüllt werden soll.</param>
    /// <returns>Ergebnis des Parsens: immer "true"</returns>
    public bool ExtractBinaryStream(byte[] stream, IVPS7SystemDataBlock sdb) {
      // The base parser runs first because it fills ParameterBlock.ParameterStream, which the
      // directory is read from below.
      VPBaseParserSdb.ExtractBinaryStream(stream, sdb);
      VPS7SystemDataBlock2005 mySdb = sdb as VPS7SystemDataBlock2005;
      if(mySdb != null) {
        // Replaced on every parse, so parsing the same object twice does not append duplicate
        // entries.
        mySdb.SubBlock01List = new Collection<VPSdb2005SubBlock01>();
        byte[] stream1 = mySdb.ParameterBlock.ParameterStream;
        // The directory starts at offset 14 of the parameter data. The pre-increment reads offset
        // 15 as the network id, after which start is 15.
        int start = 14;
        mySdb.NetworkId = stream1[++start];
        // This skips to offset 22, which holds the entry count in bytes 22 and 23. Bytes 24 and 25
        // are read and discarded on the next line; the creator writes 12 there.
        start += 7;
        mySdb.CountOfSdbs = ByteHelper.Instance.MakeShortRev(stream1[start], stream1[++start]);
        ByteHelper.Instance.MakeShortRev(stream1[++start], stream1[++start]);
        // Each entry is 12 bytes: block number (2), device type (1), device number (1), time stamp
        // (6) and 2 unused bytes. For example, the first entry starts at 26 and the second at 38.
        for (int i = 0; i < mySdb.CountOfSdbs; i++) {
          VPSdb2005SubBlock01 block = new VPSdb2005SubBlock01();
          block.SdbNumber = ByteHelper.Instance.MakeShortRev(stream1[++start], stream1[++start]);
          block.DeviceType = stream1[++start];
          block.DeviceNumber = stream1[++start];
          //Zeitstempel (6 Byte)
          block.TimeStamp = new S7TimeStamp();
          // start still points at the device number byte, so the time stamp begins one byte later.
          // The two additions below move past the 6 stamp bytes and the 2 trailing bytes.
          block.TimeStamp.Parse(stream1, start + 1);
          start += 6;
          start += 2;
          mySdb.SubBlock01List.Add(block);
        }
      }
      return true;
    }

  
  }
}
