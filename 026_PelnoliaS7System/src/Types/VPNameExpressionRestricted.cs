/*
 * Checks a trimmed name against a fixed chain of rules and reports the first rule it breaks as an
 * EVPErrorDefinitions code. Interpret returns true only when every rule passes. The single shared
 * Instance is the only object of this class, since the constructor is private. The last rule asks
 * the configuration held by VPBindingManager whether the name is a reserved keyword. That check
 * runs only when that configuration is present and registered.
 */
using System;
using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPTypes.Constants;

namespace Pelnolia.S7System.Types
{
    public class VPNameExpressionRestricted : VPS7ObjectNameExpression
    {
        public static VPNameExpressionRestricted Instance = new VPNameExpressionRestricted();

        private VPNameExpressionRestricted()
        {
        }
	public override bool Interpret(string name, out int errorId)
        {
            errorId = 0;
            var retVal = false;
            // Trimming happens before every check, so "  Motor  " is tested as "Motor". A null
            // name stays null and is caught by the first check.
            name = name?.Trim();

            var substitudeLetters = new[] { 'Ä', 'ä', 'Ü', 'ü', 'Ö', 'ö', 'ß' };

            var specialCharacters = new[]
                {
                    '^', '°', '!', '"', '§', '$', '&', '/', '\\', '(', ')', '=', '?', '`', '´', '}', ']', '[', '{', ':', ';', '~', '*', '+','-', 'µ', '€', '@'
                };

            var numericStartCharacters = new[] { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9' };
            // The order of this chain sets which error is reported. For example, "a@" contains '@'
            // from specialCharacters, but the earlier '@' check wins, so errorId is
            // AtSignNotAllowed and not SpecialCharacterNotAllowed.
            if (string.IsNullOrWhiteSpace(name))
            {
                errorId = (int) EVPErrorDefinitions.NotAValidFormat; 
                retVal = true;
            }
            else if (name.IndexOf('<') != -1)
            {
                errorId = (int) EVPErrorDefinitions.LessThanSignNotAllowed;
                retVal = true;
            }
            else if (name.Length > 0 && name.IndexOfAny(numericStartCharacters, 0, 1) != -1)// first character only
            {
                errorId = (int) EVPErrorDefinitions.NameMustNotStartsWithNumber;
                retVal = true;
            }
            else if (name.IndexOf('>') != -1)
            {
                errorId = (int) EVPErrorDefinitions.GreaterThanSignNotAllowed;
                retVal = true;
            }
            else if (name.IndexOf('@') != -1)
            {
                errorId = (int) EVPErrorDefinitions.AtSignNotAllowed;
                retVal = true;
            }
            else if (name.IndexOf('.') != -1)
            {
                errorId = (int) EVPErrorDefinitions.DotNotAllowed;
                retVal = true; 
            }
            else if (name.IndexOf('#') != -1)
            {
                errorId = (int) EVPErrorDefinitions.NumberSignNotAllowed;
                retVal = true;
            }
            else if (name.EndsWith("_"))
            {
                errorId = (int) EVPErrorDefinitions.NoUnderscoreAtTheEnd;
                retVal = true;
            }
            else if (name.Contains("__"))
            {
                errorId = (int) EVPErrorDefinitions.TwoUnderscoresNotAllowed;
                retVal = true;
            }
            else if (name.Length > 24)
            {
                errorId = (int) EVPErrorDefinitions.UDTVarTooLong;
                retVal = true;
            }
          else if (name.IndexOfAny(substitudeLetters) != -1)
          {
              errorId = (int)EVPErrorDefinitions.SubstitudeCharacterNotAllowed;
              retVal = true;
          }
            else if (name.IndexOfAny(specialCharacters) != -1)
            {
                errorId = (int) EVPErrorDefinitions.SpecialCharacterNotAllowed;
                retVal = true;
            }

            else if (name.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Length > 1)
            {
                errorId = (int)EVPErrorDefinitions.OnlyOnePartAllowed;
                retVal = true;
            }


            else if (VPBindingManager.Instance.ConfigurationManager != null && VPBindingManager.Instance.ConfigurationManager.IsRegistered(SVPConfigurationConstants.SystemConfigCodeKeyWordId) && VPBindingManager.Instance.ConfigurationManager[SVPConfigurationConstants.SystemConfigCodeKeyWordId].Content.Exists("Name", name.Trim().ToUpper()))
            {
                errorId = (int) EVPErrorDefinitions.KeyWordNotAllowed;
                retVal = true;
            }




            // retVal records that a rule failed, so the negation gives true for a valid name.
            // errorId stays 0 in that case.
            return !retVal;
        }
    }
}
