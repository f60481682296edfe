namespace EcEniEngine
{
    /// <summary>
    /// A base data type of an object dictionary (e.g. UINT, BOOL).
    /// </summary>
    public class EcInfoOdDataTypeSimple : EcInfoOdDataType
    {
        public EcInfoOdDataTypeSimple(EcInfoOd od) : base(od)
        {
        }
    }
}
