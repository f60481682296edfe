/*
 * Where a server runs, numbered implicitly: CPU 0 or CP 1.
 */
namespace Pelnolia.VPSystem.VPTypes.Enumeration.Servers
{
    public enum EVPServerExecutionTarget
    {
        CPU,
        CP
    }
}
