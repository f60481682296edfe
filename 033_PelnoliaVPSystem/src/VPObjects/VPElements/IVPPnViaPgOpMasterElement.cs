/*
 * Exposes the owning fieldbus master component, read-only.
 */
using Pelnolia.VPSystem.VPObjects.VPComponents.Interfaces;

namespace Pelnolia.VPSystem.VPObjects.VPElements
{
    public interface IVPPnViaPgOpMasterElement
    {
        ICmpFieldbusMaster OwnerBusComponent { get; }
    }
}
