namespace Pelnolia.VPSystem.VPManagement.Catalogmanagement
{
    using System.Collections.Generic;
    using Pelnolia.VPSystem.VPObjects.VPData.ComposeFunctions;

    public interface IVPCatalogGroup
    {
        IVPDataElement DataElement { get; set; }
        List<IVPResultTreeChildSelection> GroupItems { get; set; }
    }
}
