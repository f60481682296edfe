using System;
using Pelnolia.Fieldbus.VPEtherCAT.Model.SystemDataBlocks.Implementations;
using Pelnolia.S7System.S7Configuration.SystemDataBlocks;
using Pelnolia.S7System.S7Configuration.SystemDataBlocks.BlockInformations;
using Pelnolia.VPSystem.VPFunctions;

namespace Pelnolia.Fieldbus.VPEtherCAT.Model.SystemDataBlocks.BlockInformations
{
    /// <summary>
    /// Klasse zum Parsen des Parameterblocks eines Sdb 7002
    /// </summary>
    internal static class VPInformationSdb7002
    {
        /// <summary>
        /// Erstelle den String mit den Informationen
        /// </summary>
        /// <param name="sdb">Anwenderdatenblock, zu dem der Infostring zurückgegeben werden soll</param>
        /// <returns>Formatierter String</returns>
        public static string CreateInformations(VPS7SystemDataBlock7002 sdb)
        {
            // Create base informations
            String result = VPBaseInformationSdb.CreateHeaderInformation(sdb);
            result += Environment.NewLine;

            // Create Parameter Informations
            result = CreateParameterInfo(sdb, result);
            result += Environment.NewLine;

            // Base Parameter Informations
            result += VPBaseInformationSdb.CreateParameterInformation(sdb);
            result += Environment.NewLine;

            // Create component block infos
            result += string.Format("Anzahl Baugruppen: 0x{0:X}", sdb.ComponentBlock.CountOfComponentInfos);
            result += Environment.NewLine;
            // Without this check, a null component list would throw in the loop; the count above
            // is printed either way.
            if (null != sdb.ComponentBlock.ComponentInfos)
            {
                foreach (var item in sdb.ComponentBlock.ComponentInfos)
                {
                    // Niceformat for component block
                    result += item.ToExtendedString();
                    result += Environment.NewLine;
                }
            }
            result += Environment.NewLine;

            // Create component information
            result += VPBaseInformationSdb.CreateComponentInformation(sdb);
            result += Environment.NewLine;

            // Create trail informations
            result += VPBaseInformationSdb.CreateTrailInformation(sdb);

            return result;
        }


        /// <summary>
        /// Returns the text unchanged, so the 7002 output has no block-specific parameter lines
        /// between header and base parameter information.
        /// </summary>
        private static string CreateParameterInfo(VPS7SystemDataBlock7002 sdb, String result)
        {
            return result;
        }
    }
}
