/*
 * Block search mode, Normal as 0 or RegEx as 1.
 */
namespace Pelnolia.S7System.Enumeration
{
    public enum EVPBlockSearchMode
    {
        Normal = 0,
        RegEx = 1
    }
}
