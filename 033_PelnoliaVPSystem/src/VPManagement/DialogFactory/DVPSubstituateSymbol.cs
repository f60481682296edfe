/*
 * Maps a symbol string to the string that replaces it.
 */
namespace Pelnolia.VPSystem.VPManagement.DialogFactory
{
    public delegate string DVPSubstituateSymbol(string symbol);
}
