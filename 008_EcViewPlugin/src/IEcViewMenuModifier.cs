/*
 * Lists, names and removes the items of an opaque menu object.
 */
namespace EcViewPlugin
{
    public interface IEcViewMenuModifier
    {
        object[] GetItems(object menu);
        string GetName(object menu);
        bool Remove(object menu, object menuToRemove);
        bool RemoveByLangId(object menu, int langId);
    }
}
