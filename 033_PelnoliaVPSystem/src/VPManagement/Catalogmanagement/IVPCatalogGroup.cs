/*
 * Pairs a settable data element with a settable list of result tree child selections that form the
 * group.
 */
namespace Pelnolia.VPSystem.VPManagement.Catalogmanagement
{
    using System.Collections.Generic;

    public interface IVPCatalogGroup
    {
        IVPDataElement DataElement { get; set; }
        List<IVPResultTreeChildSelection> GroupItems { get; set; }
    }
}
