/*
 * Picks the comparer for a system data block from its TypeIdentifier. A fixed switch maps the
 * known identifiers to dedicated comparers. Any other identifier is offered to comparers
 * registered at runtime. If none of them accepts it, an error is logged and the generic
 * VPBaseComparerSdb comparison is used.
 */
using System;
using System.Collections.Generic;
using Pelnolia.VPSystem.VPManagement.Logging;

namespace Pelnolia.S7System.S7Configuration.SystemDataBlocks.BlockComparers
{
    public static class VPComparerFactory
    {
        /// <summary>
        /// Created once by the static constructor; it is only changed through RegisterComparer.
        /// </summary>
        private static readonly List<IVPSdbComparer> Comparers;

        static VPComparerFactory()
        {
            Comparers = new List<IVPSdbComparer>();
        }

        /// <summary>
        /// A comparer already in the list, as judged by Contains, is rejected with false. New
        /// comparers are inserted at the front, so the most recently registered one is asked first.
        /// </summary>
        public static bool RegisterComparer(IVPSdbComparer comparer)
        {
            if (Comparers.Contains(comparer)) return false;
            Comparers.Insert(0, comparer);
            return true;
        }

        /// <summary>
        /// The switch cases always take precedence. For example, identifier 3118 goes to
        /// VPComparerSdb3118 even if a registered comparer's CanCreate(3118) returns true.
        /// Registered comparers are consulted only in the default branch, and the first one whose
        /// CanCreate accepts the identifier does the comparison.
        /// </summary>
        public static bool CompareSystemDataBlock(VPS7SystemDataBlock sourceBlock, IVPS7SystemDataBlock compareBlock)
        {
            switch (sourceBlock.TypeIdentifier)
            {
                case 0:
                    return VPComparerSdb0000.Compare(sourceBlock as VPS7SystemDataBlock0000, compareBlock);
                case 1:
                    return VPComparerSdb0001.Compare(sourceBlock as VPS7SystemDataBlock0001, compareBlock);
                case 3:
                    return VPComparerSdb0003.Compare(sourceBlock as VPS7SystemDataBlock0003, compareBlock);
                case 4:
                    return VPComparerSdb0004.Compare(sourceBlock as VPS7SystemDataBlock0004, compareBlock);
                case 100:
                case 101:
                case 102:
                case 103:
                    return VPComparerSdb010X.Compare(sourceBlock as VPS7SystemDataBlock010X, compareBlock);
                case 200:
                    return VPComparerSdb0200.Compare(sourceBlock, compareBlock);
                case 700:
                    return VPComparerSdb0700.Compare(sourceBlock, compareBlock);
                case 3118:
                    return VPComparerSdb3118.Compare(sourceBlock as VPS7SystemDataBlock3118, compareBlock);
                case 3107:
                    return VPComparerSdb3107.Compare(sourceBlock as VPS7SystemDataBlock3107, compareBlock);
                case 3119:
                    return VPComparerSdb3119.Compare(sourceBlock as VPS7SystemDataBlock3119, compareBlock);
                case 3003:
                    return VPComparerSdb3003.Compare(sourceBlock as VPS7SystemDataBlock3003, compareBlock);
                default:
                    foreach (var comparer in Comparers)
                    {
                        if (comparer.CanCreate(sourceBlock.TypeIdentifier))
                        {
                            return comparer.Compare(sourceBlock, compareBlock);
                        }
                    }

                    // Falling back to the base comparison still compares header, parameter,
                    // component and trail bytes.
                    VPLoggingFunctions.Error(null, "Keinen SDB Creator gefunden ... SDB " + sourceBlock.Identifier);
                    return VPBaseComparerSdb.Compare(sourceBlock, compareBlock);
            }
        }
    }
}
