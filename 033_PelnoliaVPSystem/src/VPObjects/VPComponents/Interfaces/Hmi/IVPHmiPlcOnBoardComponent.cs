using System.Collections.Generic;
using Pelnolia.VPSystem.VPObjects.VPModuls;
using Pelnolia.VPSystem.VPObjects.VPComponents.Interfaces.Hmi.Base;

namespace Pelnolia.VPSystem.VPObjects.VPComponents.Interfaces.Hmi
{
    public interface IVPHmiPlcOnBoardComponent : IVPHmiComponent
    {        
        /// <summary>
        /// Liefert alle Datenobjekte der Myvisualisierungen, die auf die Steuerung geladen werden sollen
        /// </summary>
        IEnumerable<IVPDownloadObject> DownloadObjects { get; }
    }
}
