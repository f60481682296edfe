using Pelnolia.S7System.S7Configuration.Implementations;

namespace Pelnolia.S7System.S7Configuration.SystemDataBlocks.BlockComparers
{
    internal static class VPComparerSdb0700
    {
        /// <summary>
        /// A passing base compare stands. Otherwise the blocks count as equal when
        /// IsParameterDataDifferent, set by the base compare, is false. So differing binaries with
        /// identical parameter data still match.
        /// </summary>
        internal static bool Compare(VPS7SystemDataBlock sourceBlock, IVPS7SystemDataBlock compareBlock)
        {
            var res = VPBaseComparerSdb.Compare(sourceBlock, compareBlock);

            // wenn die Blöcke Inhaltlich gleich sind, dann kann ich diese daran nicht mehr unterscheiden
            // das Erzeugen von Hash-Codes bringt nichts, die FB/FC/ESCR können in einer CPU die selbe Logik
            // enthalten aber unterschiedliche Attribut für Read-Only oder Standard-Block haben
            // daher muss ich nach den Textdateien suchen ob eine als Read-Only konfiguriert ist und die andere
            // nicht. Dies ist ausreichend, da der normale S7-Block Compare ja schon negativ ist.
            if (!res)
            {
                // jetzt wird nur geschaut ob die TXT files unterschiedlcih sind
                res = !sourceBlock.SdbCompareInformation.IsParameterDataDifferent;
            }

            return res;
        }
    }
}
