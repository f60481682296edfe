/*
 * Declares a feature group: a select-one or select-any type, a name, a group id and a numeric name
 * id.
 */
namespace Pelnolia.S7System.S7Configuration.Data.FeatureSet
{
    public enum EVPGroupType
    {
        SelectOne,
        SelectAny
    }

    public interface IVPFeatureGroup
    {
        EVPGroupType Type { get; }

        string Name { get; }

        string GroupId { get; }

        int NameId { get; }
    }
}
