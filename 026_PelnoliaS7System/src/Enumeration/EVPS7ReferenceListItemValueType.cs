/*
 * Value kinds of a reference list item: minimum, maximum and enabled state.
 */
namespace Pelnolia.S7System.Enumeration
{
    public enum EVPS7ReferenceListItemValueType
    {
        MinValue,
        MaxValue,
        IsEnabled
    }
}
