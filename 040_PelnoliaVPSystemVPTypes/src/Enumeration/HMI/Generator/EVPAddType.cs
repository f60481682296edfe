/*
 * Two kinds of addition, numbered implicitly: Display 0 and Extension 1.
 */
namespace Pelnolia.VPSystem.VPTypes.Enumeration.HMI.Generator
{
    public enum EVPAddType
    {
        Display,
        Extension,
    }
}
