/*
 * Holds a bus system's name and number and an S7 subnet id split into high and low word ints.
 */
namespace Pelnolia.VPSystem.VPObjects.VPElements
{
    public interface IVPS7NetworkPropertiesHolder
    {
        string NameOfBussystem { get; set; }
        int NumberOfBussystem { get; set; }
        int S7SubnetIdHiWord { get; set; }
        int S7SubnetIdLoWord { get; set; }
    }
}
