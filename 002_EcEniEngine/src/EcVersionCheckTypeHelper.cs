/*
 * Extension methods that convert EcVersionCheckType values to upper-case names and back. GetName
 * writes "UNDEF" for any value not listed. Parse maps any unknown string, "UNDEF" and null among
 * them, to ENone, so those read back as ENone rather than as the value that was written. Parse
 * ignores its receiver value.
 */
namespace EcEniEngine
{
    internal static class EcVersionCheckTypeHelper
    {
        public static string GetName(this EcVersionCheckType input)
        {
            switch (input)
            {
                case EcVersionCheckType.ENone:
                    return (@"NONE");
                case EcVersionCheckType.EEq:
                    return (@"EQ");
                case EcVersionCheckType.ELwEq:
                    return (@"LW_EQ");
                case EcVersionCheckType.EHwEq:
                    return (@"HW_EQ");
                case EcVersionCheckType.EEqOrG:
                    return (@"EQ_OR_G");
                case EcVersionCheckType.ELwEqHwEqOrG:
                    return (@"LW_EQ_HW_EQ_OR_G");
                case EcVersionCheckType.EHwEqLwEqOrG:
                    return (@"HW_EQ_LW_EQ_OR_G");
                default:
                    return (@"UNDEF");
            }
        }
        public static EcVersionCheckType Parse(this EcVersionCheckType input, string value)
        {
            // Matching is exact and case-sensitive, so "eq" is not recognised.
            switch (value)
            {
                case @"NONE":
                    return EcVersionCheckType.ENone;
                case @"EQ":
                    return EcVersionCheckType.EEq;
                case @"LW_EQ":
                    return EcVersionCheckType.ELwEq;
                case @"HW_EQ":
                    return EcVersionCheckType.EHwEq;
                case @"EQ_OR_G":
                    return EcVersionCheckType.EEqOrG;
                case @"LW_EQ_HW_EQ_OR_G":
                    return EcVersionCheckType.ELwEqHwEqOrG;
                case @"HW_EQ_LW_EQ_OR_G":
                    return EcVersionCheckType.EHwEqLwEqOrG;
                default:
                    return EcVersionCheckType.ENone;
            }
        }
    }
}
