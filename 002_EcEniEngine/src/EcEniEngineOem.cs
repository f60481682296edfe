/*
 * Gives fixed OEM answers: the license check reports EInvalid with null data, the version data is
 * null, and the ENI bytes come back unchanged.
 */
namespace EcEniEngine
{
    internal class EcEniEngineOem
    {
        public static EcEniEngineApp.Restriction.EStatus CheckOemLicense(uint? slaveCount, object restrictionData, out object data)
        {
            data = null;
            return EcEniEngineApp.Restriction.EStatus.EInvalid;
        }

        public static string GetProductVersionData(string dataToCompare)
        {
            return null;
        }

        public static byte[] PatchEni(byte[] eni, object restrictionData)
        {
            return eni; 
        }
    }
}
