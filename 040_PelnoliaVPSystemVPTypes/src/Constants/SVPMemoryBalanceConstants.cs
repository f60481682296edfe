/*
 * Three int thresholds in falling order: collecting starts at 300, warnings at 100, criticals at
 * 20.
 */
namespace Pelnolia.VPSystem.VPTypes.Constants
{
    public struct SVPMemoryBalanceConstants
    {
        public const int StartOfMemoryCollecting = 300;
        public const int StartOfMemoryWarnings = 100;
        public const int StartOfMemoryCriticals = 20;
    }
}
