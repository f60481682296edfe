/*
 * Builds a readable multi-line text of a type 2002 system data block. The text runs in a fixed
 * order: the type line, the shared header text, the extension header and each parsed sub-block,
 * then the shared parameter, component and trail text from VPBaseInformationSdb. The private
 * CreateInfo takes the text built so far and returns it extended, so the caller has to assign its
 * return value.
 */
using System;
using Pelnolia.Fieldbus.VPProfinet.Model.Implementations.SystemDataBlocks.Sdb2002;
using Pelnolia.S7System.S7Configuration;
using Pelnolia.S7System.S7Configuration.SystemDataBlocks.BlockInformations;

namespace Pelnolia.Fieldbus.VPProfinet.Model.Implementations.SystemDataBlocks.BlockInformations {
  /// <summary>
  /// Informationen für die SDB des Typs 2002
  /// </summary>
  internal static class VPInformationSdb2002 {

    /// <summary>
    /// Erstellt Informationen des Sdbs
    /// </summary>
    /// <param name="sdb">Sdb mit Block 2002</param>
    /// <returns>Informationen des Sdbs als String</returns>
    public static string CreateInformations(VPS7SystemDataBlock2002 sdb) {
      string result = string.Format("SDB Type: {0}", sdb.TypeIdentifier);
      result += Environment.NewLine;
      result += VPBaseInformationSdb.CreateHeaderInformation(sdb);
      result += Environment.NewLine;
      // Strings are immutable, so dropping this assignment would lose the whole block-specific
      // part.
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
    private static string CreateInfo(VPS7SystemDataBlock2002 sdb, string result) {
      result += sdb.ExtensionHeader.ToExtendedString();
      // If AllBlocks is null, only the extension header is written. Otherwise each block appears
      // in list order, which for a parsed SDB is the order of the parameter stream, and each block
      // is framed by line breaks.
      if (sdb.AllBlocks != null) {
        foreach (VPSdb2002BaseBlock block in sdb.AllBlocks) {
          result += Environment.NewLine;
          result += block.ToExtendedString();
          result += Environment.NewLine;
        }
      }
      return result;
    }
    #endregion
  }
}
