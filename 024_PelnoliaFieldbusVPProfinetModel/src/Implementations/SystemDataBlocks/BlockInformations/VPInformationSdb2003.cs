/*
 * Builds a readable text of a type 2003 system data block, in the same section order as the other
 * information classes. CreateInfo adds the extension header and then the net info, device info,
 * device config and port info blocks. That is the same order in which VPCreatorSdb2003 serializes
 * them, so the text follows the binary layout.
 */
using System;
using Pelnolia.Fieldbus.VPProfinet.Model.Implementations.SystemDataBlocks.Sdb2003;
using Pelnolia.S7System.S7Configuration;
using Pelnolia.S7System.S7Configuration.SystemDataBlocks.BlockInformations;

namespace Pelnolia.Fieldbus.VPProfinet.Model.Implementations.SystemDataBlocks.BlockInformations {
  /// <summary>
  /// Informationen für die SDB des Typs 2003
  /// </summary>
  internal static class VPInformationSdb2003 {
    /// <summary>
    /// Erstellt Informationen des Sdbs
    /// </summary>
    /// <param name="sdb">Sdb mit Block 2003</param>
    /// <returns>Informationen des Sdbs als String</returns>
    public static string CreateInformations(VPS7SystemDataBlock2003 sdb) {
      string result = string.Format("SDB Type: {0}", sdb.TypeIdentifier);
      result += Environment.NewLine;
      result += VPBaseInformationSdb.CreateHeaderInformation(sdb);
      result += Environment.NewLine;
      // CreateInfo returns the extended string, so its result must replace the current text.
      result = CreateInfo(sdb, result);
      result += Environment.NewLine;

      result += VPBaseInformationSdb.CreateParameterInformation(sdb);
      result += Environment.NewLine;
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
    private static string CreateInfo(VPS7SystemDataBlock2003 sdb, string result) {
      // ExtensionHeader must be set here. Only the four blocks below are checked for null.
      result += sdb.ExtensionHeader.ToExtendedString();
      if (sdb.NetInfoBlock != null) {
        result += Environment.NewLine;
        result += sdb.NetInfoBlock.ToExtendedString();
        result += Environment.NewLine;
      }
      if (sdb.DeviceInfoBlock != null) {
        result += Environment.NewLine;
        result += sdb.DeviceInfoBlock.ToExtendedString();
        result += Environment.NewLine;
      }
      if (sdb.DeviceConfigBlock != null) {
        result += Environment.NewLine;
        result += sdb.DeviceConfigBlock.ToExtendedString();
        result += Environment.NewLine;
      }
      // PortInfoBlock may be null, because the type 2003 creator only serializes or creates it
      // when OB61 synchronous mode is active and this device is the sync slave. Without this check
      // the text would fail for every other device.
      if (sdb.PortInfoBlock != null) {
        result += Environment.NewLine;
        result += sdb.PortInfoBlock.ToExtendedString();
        result += Environment.NewLine;
      }
      return result;
    }
    #endregion
  }
}
