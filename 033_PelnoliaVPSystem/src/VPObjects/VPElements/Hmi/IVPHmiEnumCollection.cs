/*
 * Holds the HMI enums as a read-only sequence; additions go through AddItem, which returns a bool.
 */
using System.Collections.Generic;
using Pelnolia.VPSystem.VPObjects.VPProjectManagement;

namespace Pelnolia.VPSystem.VPObjects.VPElements.Hmi
{
    public interface IVPHmiEnumCollection : IVPExchangeable
    {
        IEnumerable<IVPHmiEnum> HmiEnums { get; }
        bool AddItem(IVPHmiEnum vpEnum);
    }
}
