/*
 * Reads components, items, elements, configurations, definitions and attributes from the database.
 * Some Select methods return typed lists. The others return IMultipleResults from LINQ to SQL,
 * which holds several result sets that are read in order with GetResult<T>.
 */
using System.Collections.Generic;
using System;
using System.Data.Linq;
namespace Pelnolia.VPSystem.VPManagement.Datamanagement.Interface
{
    /// <summary>
    /// Interface for Database function read data
    /// </summary>
    public interface IVPDataReader
    {
        #region Concrete Methods

        List<IVPDataComponent> SelectComponent(int dataContext, Guid? id, int? owner_link, string name, string @class, string basetype, string type, int? base_link, object tag = null);
        IMultipleResults SelectComponentData(int dataContext, Guid? id, int? link, int? templateItemLink, int? baseLink, object tag = null);
        /// <summary>
        /// Every filter except id is optional and defaults to null, so a caller can search by Guid
        /// alone.
        /// </summary>
        List<IVPDataItem> SelectItem(Guid? id, int? owner_link = null, string name = null, string basetype = null, string type = null, string category = null, object tag = null);
        IMultipleResults SelectItemData(Guid? id, int? link, object tag = null);
        List<IVPDataElement> SelectElement(int? dataContext, Guid? id, int? owner_link, int? parent_link, string name, string basetype, string type, string category, string sort, Guid? data_template_id, int? base_link, object tag = null);
        IMultipleResults SelectElementData(int dataContext, Guid? id, int? link, int? templateItemLink, int? baseLink, object tag = null);
        IMultipleResults SelectConfiguration(int? dataContext, int? id, int? ownerLink, string name, object tag = null);
        List<IVPDataParameter> SelectDefinition(int? dataContext, int? id, int? owner_link, string name, object tag = null);
        List<IVPDataAttribut> SelectAttribute(int dataContext, int? id, int? owner_link, string name, object tag = null);
        #endregion Concrete Methods
    }
}
