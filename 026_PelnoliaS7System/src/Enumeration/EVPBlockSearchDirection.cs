/*
 * Direction of a block search, Down as 0 and Up as 1.
 */
namespace Pelnolia.S7System.Enumeration
{
    public enum EVPBlockSearchDirection
    {
        Down = 0,
        Up = 1
    }
}
