/*
 * Extension methods that turn EcTransitionType values into two-letter codes and turn codes back
 * into values. For the fourteen listed members, GetName and Parse are exact inverses. Any other
 * value is written as "??", and Parse maps any unknown string, "??" among them, to EUndef. Parse
 * ignores its receiver, so any value of the type can be used to call it.
 */
namespace EcEniEngine
{
    internal static class EcTransitionTypeHelper
    {
        public static string GetName(this EcTransitionType input)
        {
            switch (input)
            {
                case EcTransitionType.EIp:
                    return (@"IP");
                case EcTransitionType.EPs:
                    return (@"PS");
                case EcTransitionType.EPi:
                    return (@"PI");
                case EcTransitionType.ESp:
                    return (@"SP");
                case EcTransitionType.ESo:
                    return (@"SO");
                case EcTransitionType.ESi:
                    return (@"SI");
                case EcTransitionType.EOs:
                    return (@"OS");
                case EcTransitionType.EOp:
                    return (@"OP");
                case EcTransitionType.EOi:
                    return (@"OI");
                case EcTransitionType.EIb:
                    return (@"IB");
                case EcTransitionType.EBi:
                    return (@"BI");
                case EcTransitionType.EIi:
                    return (@"II");
                case EcTransitionType.EPp:
                    return (@"PP");
                case EcTransitionType.ESs:
                    return (@"SS");
                // Covers EUndef and any value not listed above.
                default:
                    return (@"??");
            }
        }
        public static EcTransitionType Parse(this EcTransitionType input, string value)
        {
            // Matching is exact and case-sensitive; a null string also falls through to the
            // default.
            switch (value)
            {
                case @"IP":
                    return EcTransitionType.EIp;
                case @"PS":
                    return EcTransitionType.EPs;
                case @"PI":
                    return EcTransitionType.EPi;
                case @"SP":
                    return EcTransitionType.ESp;
                case @"SO":
                    return EcTransitionType.ESo;
                case @"SI":
                    return EcTransitionType.ESi;
                case @"OS":
                    return EcTransitionType.EOs;
                case @"OP":
                    return EcTransitionType.EOp;
                case @"OI":
                    return EcTransitionType.EOi;
                case @"IB":
                    return EcTransitionType.EIb;
                case @"BI":
                    return EcTransitionType.EBi;
                case @"II":
                    return EcTransitionType.EIi;
                case @"PP":
                    return EcTransitionType.EPp;
                case @"SS":
                    return EcTransitionType.ESs;
                // Unknown, differently cased or null codes give EUndef rather than an error.
                default:
                    return EcTransitionType.EUndef;
            }
        }
    }
}
