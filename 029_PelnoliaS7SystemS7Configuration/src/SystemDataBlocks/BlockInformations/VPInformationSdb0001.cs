/*
 * Builds the text dump for SDB type 0001. The rack bits, the power supply bits and one line per
 * rack type code come right after the header, ahead of the shared parameter, component and trail
 * sections.
 */
using Pelnolia.S7System.S7Configuration.Data;

namespace Pelnolia.S7System.S7Configuration.SystemDataBlocks.BlockInformations
{
    internal static class VPInformationSdb0001
    {
        /// <summary>
        /// Die Informationen für den SDB mit Header, Typespezifik werden in einem string zusammengesetzt.
        /// </summary>
        /// <returns>
        /// Ausgabe mit Header und Typespezifik
        /// </returns>
        internal static string CreateInformations(VPS7SystemDataBlock0001 sdb)
        {
            var returnString = VPBaseInformationSdb.CreateHeaderInformation(sdb);
            returnString += System.Environment.NewLine;
            // Both bit fields are written in hex without padding, so a value of 5 appears as
            // "0x5".
            returnString += string.Format("Rackbits: 0x{0:X}", sdb.RackBits);
            returnString += System.Environment.NewLine;
            returnString += string.Format("Power supply bits: 0x{0:X}", sdb.PowerSupplyBits);
            returnString += System.Environment.NewLine;
            // The loop writes one line per entry, with the index in decimal and the code in hex:
            // index 2 holding 31 gives "Rack type code (2): 0x1F".
            for (int i = 0; i < sdb.RackTypeCodes.Length; i++)
            {
                returnString += string.Format("Rack type code ({0}): 0x{1:X}", i, sdb.RackTypeCodes[i]);
                returnString += System.Environment.NewLine;
            }
            // The parameter section has no leading break of its own, so it starts right after the
            // last rack line's break.
            returnString += VPBaseInformationSdb.CreateParameterInformation(sdb);
            returnString += System.Environment.NewLine;
            returnString += VPBaseInformationSdb.CreateComponentInformation(sdb);
            returnString += System.Environment.NewLine;
            returnString += VPBaseInformationSdb.CreateTrailInformation(sdb);
            return returnString;
        }
    }
}
