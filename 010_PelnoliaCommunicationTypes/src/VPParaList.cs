/*
 * An empty implementation of IVPParaList that has only a parameterless constructor.
 */
namespace Pelnolia.Communication.Types
{
    public class VPParaList : Core.Interfaces.IVPParaList
    {
        public VPParaList()
        {
        }
    }
}
