/*
 * A web HMI project that also owns items and exposes its download objects as a read-only sequence.
 */
using System.Collections.Generic;
using Pelnolia.VPSystem.VPObjects.VPModuls;

namespace Pelnolia.VPSystem.VPObjects.VPElements.Hmi
{
    public interface IVPHmiPlcOnBoardProject : IVPHmiWebProject, IVPItemOwner
    {
        IEnumerable<IVPDownloadObject> PlcHmiOnBoardDownloadObjects { get; }        
    }
}
