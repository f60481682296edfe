using System;
using System.Linq;
using Pelnolia.Fieldbus.VPProfinet.Model.Implementations.SystemDataBlocks.Sdb2003;
using Pelnolia.Fieldbus.VPProfinet.Model.Implementations.SystemDataBlocks.Sdb2004;
using Pelnolia.Fieldbus.VPProfinet.Model.Implementations.SystemDataBlocks.Sdb2005;
using Pelnolia.VPSystem.VPObjects.Bus;
using Pelnolia.VPSystem.VPFunctions;
using Pelnolia.VPSystem.VPManagement.Logging;
using Pelnolia.S7System.S7Block;
using Pelnolia.S7System.S7Configuration.SystemDataBlocks.BlockCreators;
using Pelnolia.S7System.S7Configuration;
using Pelnolia.S7System.S7Configuration.SystemDataBlocks;

namespace Pelnolia.Fieldbus.VPProfinet.Model.Implementations.SystemDataBlocks.BlockCreators {
  /// <summary>
  /// Ein Creator für den Sdb des Typs 2005, mit dem man aus den Sdb-Klass den Binären-Stream erstellen kann.
  /// </summary>
  public class VPCreatorSdb2005 : IVPSdbCreator {
    /// <summary>
    /// Singleton des Creators für den Typ 2005.
    /// </summary>
    public static VPCreatorSdb2005 Instance = new VPCreatorSdb2005();

    /// <summary>
    /// Prüft, ob der Creator auf den übergebenen Type angewendet werden kann.
    /// </summary>
    /// <param name="typeIdentifier">der Type, der überprüft werden soll</param>
    /// <returns>Ja - Nein der Prüfung</returns>
    public bool CanCreate(int typeIdentifier) {
      if(typeIdentifier == 2005) {
        return true;
      }
      return false;
    }

    /// <summary>
    /// Erstellt den Strom zu dem übergebenen Sdb.
    /// </summary>
    /// <param name="sdb">der zu serialisierende Sdb</param>
    /// <returns>der erstellte Strom zu dem Sdb</returns>
    public byte[] CreateBinaryStream(IVPS7SystemDataBlock sdb) {
      VPLoggingFunctions.Debug(this, "CreateStream");
      byte[] result = VPBaseCreatorSdb.CreateBinaryStream(sdb);
      sdb.SystemBlockHeader.ByteLenghtParameterData = 0;
      sdb.SystemBlockHeader.ByteLenghtComponentsData = 0;
      VPS7SystemDataBlock2005 mySdb = sdb as VPS7SystemDataBlock2005;
      if(mySdb != null) {
        byte[] stream = mySdb.ExtensionHeader.CreateBinary(mySdb.CpComponent);
        stream = GeneralFunctions.AddByteArray(stream, CreateDirectory(mySdb));
        // The parameter length is taken before the trail is appended, so it covers only the
        // extension header and the directory. It is written into bytes 34 and 35 of the header.
        sdb.SystemBlockHeader.ByteLenghtParameterData = (ushort)stream.Length;
        sdb.ParameterBlock.ParameterStream = stream;
        result = GeneralFunctions.AddByteArray(result, stream);
        ByteHelper.Instance.UShort0 = sdb.SystemBlockHeader.ByteLenghtParameterData;
        result[34] = ByteHelper.Instance.Byte1;
        result[35] = ByteHelper.Instance.Byte0;
      }
      // Components data is never written for this type, so the components length field is written
      // as 0.
      ByteHelper.Instance.UShort0 = sdb.SystemBlockHeader.ByteLenghtComponentsData;
      result[30] = ByteHelper.Instance.Byte1;
      result[31] = ByteHelper.Instance.Byte0;

      //TrailBlock
      sdb.TrailBlock.WithStep7String = false;
      ((VPSDBTrailBlock)sdb.TrailBlock).TrailType = Pelnolia.S7System.S7Configuration.SystemDataBlocks.VPSDBTrailBlock.VPTrailTypes.Original;
      sdb.TrailBlock.Version = (int)sdb.Version;
      result = GeneralFunctions.AddByteArray(result, sdb.TrailBlock.CreateBinaryStream());

      // The total length is taken after the trail is appended, so bytes 8 to 11 cover the whole
      // stream including the trail.
      ByteHelper.Instance.Integer0 = result.Length;

      result[8] = ByteHelper.Instance.Byte3;
      result[9] = ByteHelper.Instance.Byte2;
      result[10] = ByteHelper.Instance.Byte1;
      result[11] = ByteHelper.Instance.Byte0;
      sdb.Header.ByteLenght = result.Length;
      sdb.Stream = result;
      VPLoggingFunctions.Debug(this, "Länge: " + result.Length);
      return result;
    }

    #region Private-Methoden
    /// <summary>
    /// erstellt den Strom des Directory Block.
    /// </summary>
    /// <param name="sdb2005">der Sdb, zu dem das Verzeichnis erstellt wird</param>
    /// <returns>der Stream für den Directory-Block</returns>
    private byte[] CreateDirectory(VPS7SystemDataBlock2005 sdb2005) {
      VPBinary binary = new VPBinary();
      binary.AppendByte(1);
      binary.AppendByte((byte)sdb2005.NetworkId);
      binary.AppendBytes(new byte[] {0, 0x24, 0, 0, 0, 0});
      binary.AppendTwoBytes((ushort)(byte)sdb2005.SubSystemDataBlocks.Count);
      // This is the size of one entry that follows: 2 + 1 + 1 + 6 time stamp bytes + 2 zero bytes
      // = 12.
      binary.AppendTwoBytes((ushort)12);
      foreach (VPS7SystemDataBlock subSdb in sdb2005.SubSystemDataBlocks) {
        binary.AppendTwoBytes(subSdb.Header.BlockNumber);
        // The type byte is 0x23 for 2004 blocks and 0x50 for 2003 blocks. For 2003 blocks the
        // device number follows, or 0 when there is no device. A sub-block of any other type gets
        // neither byte, which shortens its entry.
        if(subSdb is VPS7SystemDataBlock2004) {
          binary.AppendByte(0x23);
          binary.AppendByte(0);
        } else if(subSdb is VPS7SystemDataBlock2003) {
          binary.AppendByte(0x50);
          VPS7SystemDataBlock2003 sdb2003 = subSdb as VPS7SystemDataBlock2003;
          if(sdb2003.PnDevice != null) {
            binary.AppendByte((byte)sdb2003.PnDevice.DeviceNumber);
          } else {
            binary.AppendByte(0);
          }
        }
        // The parser reads six time stamp bytes at this position, so the entry stays 12 bytes
        // long.
        binary.AppendBytes(subSdb.Header.CodeTimeStamp.CreateStream());
        binary.AppendTwoBytes(0);
      }
      return binary.Bytes;
    }
    #endregion
  }
}
