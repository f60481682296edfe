
/*
 * Type 3 blocks get the base comparison plus a per-module check of logical address and type code.
 */
namespace Pelnolia.S7System.S7Configuration.SystemDataBlocks.BlockComparers
{
    internal static class VPComparerSdb0003
    {
        internal static bool Compare(VPS7SystemDataBlock0003 sourceBlock, IVPS7SystemDataBlock compareBlock)
        {
            var success = VPBaseComparerSdb.Compare(sourceBlock, compareBlock);
            var sdb0003 = compareBlock as VPS7SystemDataBlock0003;

            // Modules are compared by index, and only when both lists exist and have the same
            // count. Mismatches add messages using the zero-based index but do not change the
            // returned success, which comes from the base comparison.
            if (sdb0003 != null && sourceBlock.ParameterBlock.ModulAdressInfos != null &&
                sdb0003.ParameterBlock.ModulAdressInfos != null &&
                sourceBlock.ParameterBlock.ModulAdressInfos.Count == sdb0003.ParameterBlock.ModulAdressInfos.Count)
            {
                for (var ix = 0; ix < sourceBlock.ParameterBlock.ModulAdressInfos.Count; ix++)
                {
                    if (sourceBlock.ParameterBlock.ModulAdressInfos[ix].LogicalAdress !=
                        sdb0003.ParameterBlock.ModulAdressInfos[ix].LogicalAdress)
                    {
                        sourceBlock.SdbCompareInformation.CompareMessageBuilder.AppendLine(
                            string.Format(
                                "{0}. Modul Logische Addresse unterschiedlich {1} - {2}",
                                ix, sourceBlock.ParameterBlock.ModulAdressInfos[ix].LogicalAdress,
                                sdb0003.ParameterBlock.ModulAdressInfos[ix].LogicalAdress));
                    }
                    if (sourceBlock.ParameterBlock.ModulAdressInfos[ix].TypeCode !=
                        sdb0003.ParameterBlock.ModulAdressInfos[ix].TypeCode)
                    {
                        sourceBlock.SdbCompareInformation.CompareMessageBuilder.AppendLine(
                            string.Format(
                                "{0}. Modul Type Code unterschiedlich {1} - {2}",
                                ix, sourceBlock.ParameterBlock.ModulAdressInfos[ix].TypeCode,
                                sdb0003.ParameterBlock.ModulAdressInfos[ix].TypeCode));
                    }
                }
            }
            return success;
        }
    }
}
