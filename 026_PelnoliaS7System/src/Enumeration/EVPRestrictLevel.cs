/*
 * Restriction level ordered from None 0 through Smart 1 to Strong 2.
 */
namespace Pelnolia.S7System.Enumeration
{
    public enum EVPRestrictLevel
    {
        None = 0,
        Smart = 1,
        Strong = 2
    }
}
