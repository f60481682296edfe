/*
 * Helpers for periphery operands: adding and removing the ':P' suffix on symbol names, and testing
 * absolute addresses against fixed lists of address mnemonics for periphery, plain input/output,
 * and periphery input access.
 */
using Pelnolia.VPSystem.VPException;
using System;
using System.Text.RegularExpressions;

namespace Pelnolia.S7System.Consistency.CodeAnalyzer
{
    public static class VPPeripheryHelper
    {
        public const string PeripherySuffix = ":P";
        public const string PeripheryPostfix = "P";

        public static string RemovePeripherySuffix(string value)
        {
            if (value.EndsWith(PeripherySuffix))
            {
                // Replace removes every occurrence, not only the trailing one, so 'A:PB:P' becomes
                // 'AB'.
                value = value.Replace(PeripherySuffix, string.Empty);
            }
            return value;
        }

        public static string AddPeripherySuffix(string value)
        {
            return value + PeripherySuffix;
        }

        public static bool IsAbsolutePeripheryOperand(string absoluteAddress)
        {
            // The interpolation only builds a plain alternation of mnemonics for the regex.
            var searchPattern = $"{"PEW"}|{"PEB"}|{"PED"}|{"PIW"}|{"PIB"}|{"PID"}|{"PAW"}|{"PAB"}|{"PAD"}|{"PQW"}|{"PQB"}|{"PQD"}";
            return IsMatchingPeripherySearchPattern(absoluteAddress, searchPattern);
        }

        public static bool IsAbsoluteInputOutputOperand(string absoluteAddress)
        {
            var searchPattern = $"{"EW"}|{"EB"}|{"ED"}|{"IW"}|{"IB"}|{"ID"}|{"AW"}|{"AB"}|{"AD"}|{"QW"}|{"QB"}|{"QD"}";
            return IsMatchingPeripherySearchPattern(absoluteAddress, searchPattern);
        }

        public static bool IsAbsolutePeripheryInput(string absoluteAddress)
        {
            var searchPattern = $"{"PEW"}|{"PEB"}|{"PED"}|{"PIW"}|{"PIB"}|{"PID"}";
            return IsMatchingPeripherySearchPattern(absoluteAddress, searchPattern);
        }

        /// <summary>
        /// 'PIW 256' and 'piw256' match the periphery list, while 'PIW' alone and 'PIW256.0' do
        /// not; null or empty input is false.
        /// </summary>
        private static bool IsMatchingPeripherySearchPattern(string absoluteAddress, string searchPattern)
        {
            if (string.IsNullOrEmpty(absoluteAddress))
            {
                return false;
            }

            // Anchored at both ends and case-insensitive; a number must follow the mnemonic.
            if (Regex.Match(absoluteAddress, $"^({searchPattern})\\s*[0-9]+\\s*$", RegexOptions.IgnoreCase).Success)
            {
                return true;
            }

            return false;
        }
    }
}
