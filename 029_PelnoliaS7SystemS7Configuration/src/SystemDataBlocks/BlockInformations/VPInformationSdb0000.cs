/*
 * Builds the text dump for SDB type 0000. The CPU rack and slot numbers and the MPI network fields
 * are placed between the shared parameter and component sections from VPBaseInformationSdb.
 */
using System;
using Pelnolia.S7System.S7Configuration.Data;

namespace Pelnolia.S7System.S7Configuration.SystemDataBlocks.BlockInformations
{
    internal static class VPInformationSdb0000
    {
        /// <summary>
        /// Die Informationen für den SDB mit Header, Typespezifik werden in einem string zusammengesetzt.
        /// </summary>
        /// <returns>
        /// Ausgabe mit Header und Typespezifik
        /// </returns>
        internal static string CreateInformations(VPS7SystemDataBlock0000 sdb)
        {
            // An extra line break is added before each shared section. Together with the component
            // and trail sections' own leading breaks, this leaves blank lines between the parts.
            return VPBaseInformationSdb.CreateHeaderInformation(sdb) + Environment.NewLine +
                VPBaseInformationSdb.CreateParameterInformation(sdb) +
                Environment.NewLine + "Baugruppeninformationen:" + 
                Environment.NewLine + string.Format("CPU Rack-Nummer: {0}" , sdb.CpuRackNumber) +
                Environment.NewLine + string.Format("CPU Slot-Nummer: {0}", sdb.CpuSlotNumber) +
                Environment.NewLine + string.Format("Ist MPI vernetzt: {0}", sdb.IsMpiNet) +
                Environment.NewLine + string.Format("MPI Subnetz LowWord: {0}", sdb.MpiSubNetLowWord) +
                Environment.NewLine + string.Format("MPI Subnetz HighWord: {0}", sdb.MpiSubNetHiWord) +
                Environment.NewLine + VPBaseInformationSdb.CreateComponentInformation(sdb) +
                Environment.NewLine + VPBaseInformationSdb.CreateTrailInformation(sdb);
        }
    }
}
