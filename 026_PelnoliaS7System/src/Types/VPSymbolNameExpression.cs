/*
 * Checks a trimmed symbol name against a short chain of rules and reports the first rule it breaks
 * as an EVPErrorDefinitions code. These rules are looser than VPNameExpressionRestricted: only
 * double quotes, '$' and apostrophes are banned, the length limit is VariableNameMaxLength, and
 * reserved keywords are refused. The shared Instance is the only object of this class, and
 * Interpret returns true when every check passes.
 */
using System;
using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPTypes.Constants;

namespace Pelnolia.S7System.Types
{
    public class VPSymbolNameExpression : VPS7ObjectNameExpression
    {
        public static VPSymbolNameExpression Instance = new VPSymbolNameExpression();
        public const int VariableNameMaxLength = 148;

        private VPSymbolNameExpression()
        {
        }

	public override bool Interpret(string name, out int errorId)
        {
            errorId = 0;
            var retVal = false;
            name = name?.Trim();

            if (string.IsNullOrWhiteSpace(name))
            {
                errorId = (int) EVPErrorDefinitions.NotAValidFormat;
                retVal = true;
            }
            else if (name.IndexOf('\"') != -1)
            {
                errorId = (int) EVPErrorDefinitions.NoDoubleQuotes;
                retVal = true;
            }
            else if (name.IndexOf('$') != -1)
            {
                errorId = (int) EVPErrorDefinitions.DollarSignNotAllowed;
                retVal = true;
            }
            else if (name.IndexOf("'", StringComparison.Ordinal) != -1)
            {
                errorId = (int) EVPErrorDefinitions.ApostrophNotAllowed;
                retVal = true;
            }
            else if (name.Length > VariableNameMaxLength)
            {
                errorId = (int) EVPErrorDefinitions.TooManyLetters;
                retVal = true;
            }
            else if (VPBindingManager.Instance.ConfigurationManager != null && VPBindingManager.Instance.ConfigurationManager.IsRegistered(SVPConfigurationConstants.SystemConfigCodeKeyWordId) && VPBindingManager.Instance.ConfigurationManager[SVPConfigurationConstants.SystemConfigCodeKeyWordId].Content.Exists("Name", name.Trim().ToUpper()))
            {
                errorId = (int) EVPErrorDefinitions.SymbolKeyWordNotAllowed;
                retVal = true;
            }

            return !retVal;
        }
    }
}
