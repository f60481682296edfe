/*
 * Extends the reader with template queries that return IMultipleResults, filtered by Guid, item
 * link or module link.
 */
using System;
using System.Data.Linq;
namespace Pelnolia.VPSystem.VPManagement.Datamanagement.Interface
{
    public interface IVPDataReaderCatalog: IVPDataReader
    {
        #region Public Methods

        IMultipleResults SelectTemplate(Guid? id, int? item_link, int? modul_link);
        IMultipleResults SelectTemplateData(Guid? id, int? link);
        #endregion Public Methods
    }
}
