namespace Pelnolia.VPSystem.VPManagement.Consistency
{
    public enum EVPConsistencyValidatorPriority : ushort
    {
        /// <summary>
        /// Values run from 0 to 4 in declaration order, backed by ushort.
        /// </summary>
        VeryLow = 0,
        Low,
        Medium,
        High,
        VeryHigh,
        // Names the validators use for the levels above.
        Dependent = VeryLow,
        SymbolValidator = Medium,
        NameValidator = High,
        NameError = High,
        VERY_HIGH = VeryHigh
    }
}
