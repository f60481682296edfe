namespace EcEniEngine
{
    /// <summary>
    /// Names of the port numbers as written in the ENI (A to D).
    /// </summary>
    internal static class EcPortNumberHelper
    {
        public static string GetName(this EcPortNumber port)
        {
            switch (port)
            {
                case EcPortNumber.EPortA:
                    return "A";
                case EcPortNumber.EPortB:
                    return "B";
                case EcPortNumber.EPortC:
                    return "C";
                case EcPortNumber.EPortD:
                    return "D";
                default:
                    // Parse does not accept "Undef". That text maps back to the caller's default.
                    return "Undef";
            }
        }

        /// <summary>
        /// Surrounding whitespace is ignored and matching is case-sensitive. Null or unknown text
        /// returns input unchanged, so input serves as the default.
        /// </summary>
        public static EcPortNumber Parse(this EcPortNumber input, string value)
        {
            switch ((value ?? "").Trim())
            {
                case "A":
                    return EcPortNumber.EPortA;
                case "B":
                    return EcPortNumber.EPortB;
                case "C":
                    return EcPortNumber.EPortC;
                case "D":
                    return EcPortNumber.EPortD;
                default:
                    return input;
            }
        }
    }
}
