/*
 * Block search scope: all networks, or only the current network.
 */
namespace Pelnolia.S7System.Enumeration
{
    public enum EVPBlockSearchScope
    {
        AllNetworks = 0,
        CurrentNetwork = 1
    }
}
