/*
 * Int selectors for user account kinds; All is -1, outside the two kinds 0 and 1.
 */
namespace Pelnolia.VPSystem.VPTypes.Constants
{
    public struct SVPUserAccountTypes
    {
        public const int All = -1;

        public const int Security = 0;

        public const int Functional = 1;
    }
}
