using System;
using Pelnolia.Fieldbus.VPProfinet.Model.Implementations.SystemDataBlocks.Sdb2003;
using Pelnolia.VPSystem.VPFunctions;
using Pelnolia.VPSystem.VPManagement.Logging;
using Pelnolia.S7System.S7Configuration.SystemDataBlocks.BlockCreators;
using Pelnolia.S7System.S7Configuration;

namespace Pelnolia.Fieldbus.VPProfinet.Model.Implementations.SystemDataBlocks.BlockCreators {
  /// <summary>
  /// Ein Creator für die SDB des Typs 2003, mit dem man aus den Sdb-Klass den Binäre Strom erstellen kann.
  /// </summary>
  public class VPCreatorSdb2003 : IVPSdbCreator {
    /// <summary>
    /// Der Singleton des Creators für den Typ 2003.
    /// </summary>
    public static VPCreatorSdb2003 Instance = new VPCreatorSdb2003();
    /// <summary>
    /// Prüft ob der Creator auf den übergebenen Typen angewendet werden kann.
    /// </summary>
    /// <param name="typeIdentifier">der zu überprüfende Type</param>
    /// <returns>Ja-Nein des Checks</returns>
    public bool CanCreate(int typeIdentifier) {
      if(typeIdentifier == 2003) {
        return true;
      }
      return false;
    }

    /// <summary>
    /// Erstellt den Stream zu dem übergebenen Sdb.
    /// </summary>
    /// <param name="sdb">der Sdb, zu dem der Binärstram erzeugt werden soll.</param>
    /// <returns>der erzeugte Binärstrom</returns>
    public byte[] CreateBinaryStream(IVPS7SystemDataBlock sdb) {
      // Serialises a type 2003 block. The base stream is built first, and its header fields are
      // patched once the final lengths are known.
      VPLoggingFunctions.Debug(this, "CreateStream");
      byte[] result = VPBaseCreatorSdb.CreateBinaryStream(sdb);
      // Both length fields are reset before they are computed. Component data is never written
      // here, so its length stays 0.
      sdb.SystemBlockHeader.ByteLenghtParameterData = 0;
      sdb.SystemBlockHeader.ByteLenghtComponentsData = 0;
      VPS7SystemDataBlock2003 mySdb = sdb as VPS7SystemDataBlock2003;
      if(mySdb != null) {
        byte[] stream = mySdb.ExtensionHeader.CreateBinary(null);
        stream = GeneralFunctions.AddByteArray(stream, mySdb.NetInfoBlock.CreateBinary());
        stream = GeneralFunctions.AddByteArray(stream, mySdb.DeviceInfoBlock.CreateBinary());
        stream = GeneralFunctions.AddByteArray(stream, mySdb.DeviceConfigBlock.CreateBinary());
        // The port info block is only written when OB61 synchronous mode is active and this device
        // is the sync slave of the controller. If it is missing, it is created with Owner set
        // before serialising.
        if(mySdb.PnController.IsOb61SynchronModeActive && mySdb.PnController.SimpleIrtConfiguration.SyncSlave == mySdb.PnDevice) {
          if(mySdb.PortInfoBlock == null) {
            mySdb.PortInfoBlock = new VPSdb2003PortInfoBlock();
            mySdb.PortInfoBlock.Owner = mySdb;
          }
          stream = GeneralFunctions.AddByteArray(stream, mySdb.PortInfoBlock.CreateBinary());
        }
        // The parameter length is taken before the trail is appended, so it covers only the
        // extension header and sub-blocks.
        sdb.SystemBlockHeader.ByteLenghtParameterData = (ushort)stream.Length;
        sdb.ParameterBlock.ParameterStream = stream;
        result = GeneralFunctions.AddByteArray(result, stream);
        ByteHelper.Instance.UShort0 = sdb.SystemBlockHeader.ByteLenghtParameterData;
        result[34] = ByteHelper.Instance.Byte1;
        result[35] = ByteHelper.Instance.Byte0;
      }
      ByteHelper.Instance.UShort0 = sdb.SystemBlockHeader.ByteLenghtComponentsData;
      // The components length is always 0 at this point, but it is still written into bytes 30 and
      // 31 of the header.
      result[30] = ByteHelper.Instance.Byte1;
      result[31] = ByteHelper.Instance.Byte0;

      //TrailBlock
      sdb.TrailBlock.WithStep7String = false;
      ((Pelnolia.S7System.S7Configuration.SystemDataBlocks.VPSDBTrailBlock)sdb.TrailBlock).TrailType = Pelnolia.S7System.S7Configuration.SystemDataBlocks.VPSDBTrailBlock.VPTrailTypes.Original;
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
  }
}
