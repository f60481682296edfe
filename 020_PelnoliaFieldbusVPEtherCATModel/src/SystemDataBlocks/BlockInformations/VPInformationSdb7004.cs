using System;
using Pelnolia.Fieldbus.VPEtherCAT.Model.SystemDataBlocks.Implementations;
using Pelnolia.S7System.S7Configuration.SystemDataBlocks;
using Pelnolia.S7System.S7Configuration.SystemDataBlocks.BlockInformations;
using Pelnolia.VPSystem.VPFunctions;

namespace Pelnolia.Fieldbus.VPEtherCAT.Model.SystemDataBlocks.BlockInformations
{
    /// <summary>
    /// Klasse zum Parsen des Parameterblocks eines Sdb 7004
    /// </summary>
    internal static class VPInformationSdb7004
    {
        /// <summary>
        /// Erstelle den String mit den Informationen
        /// </summary>
        /// <param name="sdb">Anwenderdatenblock, zu dem der Infostring zurückgegeben werden soll</param>
        /// <returns>Formatierter String</returns>
        public static string CreateInformations(VPS7SystemDataBlock7004 sdb)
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
            // A null list prints only the count line; an empty list prints nothing extra.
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
        /// Appends the info block to the text passed in and returns the extended string, so the
        /// caller must assign the result back.
        /// </summary>
        private static string CreateParameterInfo(VPS7SystemDataBlock7004 sdb, String result)
        {
            // Init variables
            byte[] param = sdb.ParameterBlock.ParameterStream;
            // Field reading starts at byte 14 of the parameter stream; the bytes before it are not
            // shown here.
            int pos = 14;

            // INFO BLOCK
            result += Environment.NewLine;
            result += "Info Block";
            result += Environment.NewLine;

            // Blockid
            result += string.Format("Block-ID: {0}", ByteHelper.Instance.MakeUShortRev(param[pos], param[++pos]));
            result += Environment.NewLine;

            // Blocklength
            result += string.Format("Block-Länge: {0}", ByteHelper.Instance.MakeUShortRev(param[++pos], param[++pos]));
            result += Environment.NewLine;

            return result;
        }
    }
}
