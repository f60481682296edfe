/*
 * Wraps a single time-difference value, which stays zero until assigned.
 */
namespace EcCore
{
    public class SlaveBusInfo
    {
        public uint SystemTimeDifference;
    }
}
