using System;
using System.Text.RegularExpressions;

namespace Pelnolia.Framework.LicenceManagement.Helper
{
    /// <summary>
    /// Field rules of the activation dialog. Whether an activation key is valid is decided by the
    /// activation library alone.
    /// </summary>
    public static class VPActivationHelper
    {
        public static bool IsValidName(string name)
        {
            return name != null && name.Length >= 5;
        }

        public static bool IsValidEmail(string email)
        {
            return email != null && Regex.IsMatch(email, @"^[^@\s]+@[^@\s]+\.[^@\s]+$");
        }

        /// <summary>
        /// A serial number consists of letters and digits, in groups separated by '-'.
        /// </summary>
        public static bool IsValidSerial(string serial)
        {
            return serial != null && Regex.IsMatch(serial, @"^[A-Z0-9]+(-[A-Z0-9]+)*$", RegexOptions.IgnoreCase);
        }

        /// <summary>
        /// Lets the activation library check the key against serial and system number. An empty
        /// key, or a library that cannot be called, gives false.
        /// </summary>
        public static bool IsValidActivationKey(string serialNumber, string systemNumber, string activationKey)
        {
            if (string.IsNullOrWhiteSpace(activationKey))
                return false;

            try
            {
                return VPActivationWrapper._WS7COMPI_Check(serialNumber, systemNumber, activationKey) == 0;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
