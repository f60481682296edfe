/*
 * Splits a file name into an upper-cased non-digit prefix and a numeric suffix; it returns false
 * with empty outputs when either part is missing or the number does not fit in a ushort.
 */
using System;
using System.Linq;

namespace Pelnolia.VPSystem.VPOnlineManagement.Extension
{
    public static class VPFileInfoExtension
    {
        public static bool GetFileNameInfo(this string fileName, out string fileType, out ushort fileNumber)
        {
            var sepchars = new[] { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9' };
            if (!string.IsNullOrEmpty(fileName))
            {
                fileName = fileName.Trim();
                fileName = fileName.ToUpper();
                var pos = fileName.IndexOfAny(sepchars);
                // pos > 0 requires a non-digit prefix, so "12", with its first digit at 0, fails.
                if (pos > 0)
                {
                    var type = fileName.Substring(0, pos);
                    fileType = type;
                    // Takes only the first run of digits: "AB12C3" gives type "AB" and number 12.
                    var num = fileName.SkipWhile(c => char.IsNumber(c) == false).TakeWhile(char.IsNumber).Aggregate(string.Empty, (current, digit) => current + digit);
                    if (num.Length > 0 && ushort.TryParse(num.Trim(), out fileNumber))
                    {
                        return true;
                    }
                }
            }
            fileType = string.Empty;
            fileNumber = 0;
            return false;
        }
    }
}
