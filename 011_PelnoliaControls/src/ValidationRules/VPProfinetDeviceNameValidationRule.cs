/*
 * Validates a PROFINET device name with the shared DNS-name check and turns a nonzero error code
 * into localized text from the language manager.
 */
using System.Globalization;
using System.Windows.Controls;
using Pelnolia.Controls.ValidationRules.Base;
using Pelnolia.VPSystem.VPTypes.Validation;

namespace Pelnolia.Controls.ValidationRules
{
    public class VPProfinetDeviceNameValidationRule : VPValidationRuleBase
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            // A bound value that is not a string reaches the check as null.
            int errorCode = VPProfinetNameValidation.ValidateDnsDeviceName(GetBoundValue(value) as string);
            if (errorCode != 0)
            {
                return new ValidationResult(false, LanguageManager.GetText(errorCode));
            }

            return ValidationResult.ValidResult;
        }
    }
}
