/*
 * Builds a readable text of a type 2005 system data block. It adds two parts the other information
 * classes lack. CreateInfo lists the network id, the SDB count and one entry per directory record
 * read by VPParserSdb2005. After the parameter text, a component section prints the component
 * count and each component info before the shared component text.
 */
using System;
using Pelnolia.Fieldbus.VPProfinet.Model.Implementations.SystemDataBlocks.Sdb2005;
using Pelnolia.S7System.S7Configuration;
using Pelnolia.S7System.S7Configuration.SystemDataBlocks.BlockInformations;

namespace Pelnolia.Fieldbus.VPProfinet.Model.Implementations.SystemDataBlocks.BlockInformations {
  /// <summary>
  /// Informationen für die SDB des Typs 2005
  /// </summary>
  internal static class VPInformationSdb2005 {

    /// <summary>
    /// Erstellt Informationen des Sdbs
    /// </summary>
    /// <param name="sdb">Sdb mit Block 2005</param>
    /// <returns>Informationen des Sdbs als String</returns>
    public static string CreateInformations(VPS7SystemDataBlock2005 sdb) {
      string result = string.Format("SDB Type: {0}", sdb.TypeIdentifier);
      result += Environment.NewLine;
      result += VPBaseInformationSdb.CreateHeaderInformation(sdb);
      result += Environment.NewLine;
      result = CreateInfo(sdb, result);
      result += Environment.NewLine;

      result += VPBaseInformationSdb.CreateParameterInformation(sdb);
      result += Environment.NewLine;
      // The count is printed in hexadecimal, so 18 components appear as "0x12".
      result += string.Format("Anzahl Baugruppen: 0x{0:X}", sdb.ComponentBlock.CountOfComponentInfos);
      result += Environment.NewLine;
      // The count line is written even when ComponentInfos is null; only the per-component lines
      // are skipped.
      if (sdb.ComponentBlock.ComponentInfos != null) {
        foreach (Pelnolia.S7System.S7Configuration.SystemDataBlocks.VPS7BaugruppenInfo info in sdb.ComponentBlock.ComponentInfos) {
          result += info.ToExtendedString();
          result += Environment.NewLine;
        }
      }
      result += Environment.NewLine;
      result += VPBaseInformationSdb.CreateComponentInformation(sdb);
      result += Environment.NewLine;

      result += VPBaseInformationSdb.CreateTrailInformation(sdb);
      return result;
    }

    #region Private Methoden
    /// <summary>
    /// Erstellt die spezifischen Informationen des Parameterblockes
    /// </summary>
    private static string CreateInfo(VPS7SystemDataBlock2005 sdb, string result) {
      result += sdb.ExtensionHeader.ToExtendedString();
      result += "General";
      result += Environment.NewLine;
      result += string.Format("Network-Id: {0}", sdb.NetworkId);
      result += Environment.NewLine;
      // CountOfSdbs is read from the stream, and the parser adds exactly that many entries to
      // SubBlock01List.
      result += string.Format("Sdb-Count: {0}", sdb.CountOfSdbs);
      result += Environment.NewLine;
      // SubBlock01List is read without a null check, so it must be set; the parser replaces it
      // with a new collection before filling it. Each entry mirrors one directory record written
      // by VPCreatorSdb2005.
      foreach (VPSdb2005SubBlock01 block in sdb.SubBlock01List) {
        result += Environment.NewLine;
        result += string.Format("SdbNumber: {0}", block.SdbNumber);
        result += Environment.NewLine;
        // For streams from VPCreatorSdb2005, DeviceType is 0x23 for a type 2004 sub-SDB and 0x50
        // for a type 2003 one.
        result += string.Format("DeviceType: 0x{0:X}", block.DeviceType);
        result += Environment.NewLine;
        result += string.Format("DeviceNumber: 0x{0:X}", block.DeviceNumber);
        result += Environment.NewLine;
        result += "TimeStamp: " + block.TimeStamp.ToExtendedString();
        result += Environment.NewLine;
      }
      return result;
    }
    #endregion
  }
}
