/*
 * Boolean filter options of a reference list: Indirect, AutoUpdate, SkipSingleOccurences.
 */
namespace Pelnolia.S7System.Enumeration
{
    public enum EVPS7ReferenceListBoolenFilterItemType
    {
        Indirect,
        AutoUpdate,
        SkipSingleOccurences
    }
}
