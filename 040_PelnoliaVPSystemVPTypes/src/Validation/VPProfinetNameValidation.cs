using System.Linq;
using System.Text.RegularExpressions;

namespace Pelnolia.VPSystem.VPTypes.Validation
{
    /// <summary>
    /// Checks a PROFINET device name (name of station) against the DNS rules of the standard: at
    /// most 240 characters, labels of 1 to 63 characters separated by dots, only a-z, 0-9 and '-',
    /// no '-' at the start or end of a label, not in the form n.n.n.n of an IP address, and not
    /// starting with the reserved "port-xyz" or "port-xyz-abcde" label.
    /// </summary>
    public static class VPProfinetNameValidation
    {
        // The codes are text ids of the PROFINET language range; 0 means the name is valid.
        public const int NameEmpty = 62400020;
        public const int NameTooLong = 62400021;
        public const int LabelLength = 62400022;
        public const int InvalidCharacter = 62400023;
        public const int HyphenAtLabelBorder = 62400024;
        public const int IpAddressForm = 62400025;
        public const int ReservedPortName = 62400026;

        private const int MaxNameLength = 240;
        private const int MaxLabelLength = 63;

        /// <summary>
        /// Validates the device name.
        /// </summary>
        /// <returns>0 for a valid name, else the text id of the first rule it breaks.</returns>
        public static int ValidateDnsDeviceName(string dnsDeviceName)
        {
            if (string.IsNullOrEmpty(dnsDeviceName))
            {
                return NameEmpty;
            }

            if (dnsDeviceName.Length > MaxNameLength)
            {
                return NameTooLong;
            }

            var labels = dnsDeviceName.Split('.');
            if (labels.Any(label => label.Length == 0 || label.Length > MaxLabelLength))
            {
                return LabelLength;
            }

            if (labels.Any(label => !Regex.IsMatch(label, "^[a-z0-9-]+$")))
            {
                return InvalidCharacter;
            }

            if (labels.Any(label => label.StartsWith("-") || label.EndsWith("-")))
            {
                return HyphenAtLabelBorder;
            }

            if (labels.Length == 4 && labels.All(label => Regex.IsMatch(label, "^[0-9]+$")))
            {
                return IpAddressForm;
            }

            if (Regex.IsMatch(labels[0], "^port-[0-9]{3}(-[0-9]{5})?$"))
            {
                return ReservedPortName;
            }

            return 0;
        }
    }
}
