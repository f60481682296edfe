/*
 * Account kinds stored as short; All is -1, beside Security 0 and Function 1.
 */
namespace Pelnolia.VPSystem.VPTypes.Enumeration
{
    public enum EVPUserAccountType : short
    {
        All = -1,
        Security = 0,
        Function = 1,
    }
}
