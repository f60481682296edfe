/*
 * Deletes items, module components, templates, elements, configurations, configuration items,
 * definitions, attributes and descriptions, and each call returns a list of result info. Items and
 * descriptions are found by Guid; the rest are found by data context, int id and owner link, all
 * nullable.
 */
using System;
using System.Collections.Generic;
namespace Pelnolia.VPSystem.VPManagement.Datamanagement.Interface
{
    public interface IVPDataRemover
    {
        #region Public Methods

        List<IVPDataResultInfo> DeleteItem(Guid? id);
        List<IVPDataResultInfo> DeleteModulComponent(int? dataContext, int? id, int? ownerLink);
        List<IVPDataResultInfo> DeleteTemplate(int? dataContext, int? id, int? ownerLink);
        List<IVPDataResultInfo> DeleteElement(int? dataContext, int? id, int? ownerLink);
        List<IVPDataResultInfo> DeleteConfiguration(int? dataContext, int? id, int? ownerLink);
        List<IVPDataResultInfo> DeleteConfigurationItem(int? dataContext, int? id, int? ownerLink);
        List<IVPDataResultInfo> DeleteDefinition(int? dataContext, int? id, int? ownerLink);
        List<IVPDataResultInfo> DeleteAttribute(int? dataContext, int? id, int? ownerLink);
        List<IVPDataResultInfo> DeleteDescription(Guid? id);
        #endregion Public Methods
    }
}
