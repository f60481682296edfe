/*
 * Answer to a user request, numbered implicitly: None 0, Yes 1, No 2.
 */
namespace Pelnolia.VPSystem.VPTypes.Enumeration
{
    public enum EVPUserRequestReturnType
    {
        None,
        Yes,
        No
    }
}
