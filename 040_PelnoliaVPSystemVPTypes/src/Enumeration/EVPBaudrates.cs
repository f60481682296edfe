/*
 * Baud rates as uint values equal to the plain rate number, such as 9600 for B9600.
 */
namespace Pelnolia.VPSystem.VPTypes.Enumeration
{
    /// <summary>
    /// Declaration order is not rate order; Enum.GetValues sorts by value, so B57600 comes before
    /// B93750 there although it is declared after it.
    /// </summary>
    public enum EVPBaudrates : uint
    {
        B2400 = 2400,
        B4800 = 4800,
        B9600 = 9600,
        B14400 = 14400,
        B19200 = 19200,
        B29800 = 28800,
        B38400 = 38400,
        B45450 = 45450,
        B93750 = 93750,
        B57600 = 57600,
        B76800 = 76800,
        B115200 = 115200,
        B187500 = 187500,
        B230400 = 230400,
        B250K = 250000,
        B500K = 500000,
        B1M = 1000000,
        B1500K = 1500000,
        B3M = 3000000,
        B6M = 6000000,
        B12M = 12000000
    }
}
