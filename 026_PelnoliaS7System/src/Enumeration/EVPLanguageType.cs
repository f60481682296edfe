/*
 * Int-backed language level: Basic 0, Extended 1, Embeeded 2.
 */
namespace Pelnolia.S7System.Enumeration
{
    public enum EVPLanguageType : int
    {
        Basic = 0,
        Extended = 1,
        Embeeded = 2,
    }
}
