/*
 * Looks up and caches two catalog templates, one for document folders and one for documents, as
 * extension methods on the data manager. Each method gets a catalog-management accessor for the
 * connector and switches it to the item context. It then reads the id of the template element
 * under the "documents" catalog path and builds an initialised item data object for it through
 * VPItemDataObjectFactory. The result is kept in a static field, so after the first success every
 * later call returns that same object, whatever manager or connector it is given.
 */
using System;
using Pelnolia.VPSystem.VPException;
using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPManagement.Datamanagement.Interface;
using static Pelnolia.VPSystem.VPManagement.VPAccessorDataContext;
using Pelnolia.VPSystem.VPObjects.VPData;
using Pelnolia.VPSystem.VPObjects.VPFactories;

namespace Pelnolia.VPSystem.VPObjects.VPDocument
{
    public static class VPDocumentTemplateExtension
    {
        /// <summary>
        /// Set only after a non-empty template id was read; while it stays null, each call repeats
        /// the catalog read.
        /// </summary>
        private static IVPItemDataObject _documentFolderTemplate;
        private static IVPItemDataObject _documentTemplate;

        public static IVPItemDataObject GetDocumentFolderTemplate(this IVPDataManagement manager, Guid connectorId)
        {
            var templateId = Guid.Empty;
            var accessor = manager.GetAccessor(connectorId, EVPBindingType.Catalogmanagement);

            try
            {
                if (_documentFolderTemplate != null)
                {
                    return _documentFolderTemplate;
                }

                if (accessor != null)
                {
                    // The item context makes VPItemDataObjectFactory build a VPItemDataObjectItem
                    // for the template.
                    accessor.Context = EVPDataSourceBaseContext.Item;
                    // The callback overwrites templateId for every element read, so if several are
                    // reported the last one's id is kept; if none is reported, it stays
                    // Guid.Empty.
                    accessor.ReadData<IVPDataElement>(item => { templateId = item.Id; }, new VPDataAccessorReadArguments(null, null, "documents", "elementCollection", null, "template"));

                    // An empty id leaves the cache unset, so the method returns null and the next
                    // call tries again.
                    if (templateId != Guid.Empty)
                    {
                        _documentFolderTemplate = VPItemDataObjectFactory.Instance.CreateDataObject(manager, accessor, templateId);
                        if (_documentFolderTemplate != null)
                            _documentFolderTemplate.Init(-1);
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are not rethrown. They are stored on the accessor: the caught exception
                // is wrapped when none is stored yet, or chained onto the earlier one otherwise.
                // The method then returns whatever the cache holds.
                if (accessor != null)
                    accessor.AccessorException = accessor.AccessorException == null ? new VPSystemException(manager, "::GetDocumentFolderTemplate", ex) { Message = ex.Message } : new VPSystemException(manager, "::GetDocumentFolderTemplate", ex.Message, accessor.AccessorException);
            }

            return _documentFolderTemplate;
        }

        public static IVPItemDataObject GetDocumentTemplate(this IVPDataManagement manager, Guid connectorId)
        {
            var templateId = Guid.Empty;
            var accessor = manager.GetAccessor(connectorId, EVPBindingType.Catalogmanagement);

            try
            {
                if (_documentTemplate != null)
                {
                    return _documentTemplate;
                }

                if (accessor != null)
                {
                    accessor.Context = EVPDataSourceBaseContext.Item;
                    // Same read as the folder template, but for the "document" element under
                    // "documents".
                    accessor.ReadData<IVPDataElement>(item => { templateId = item.Id; }, new VPDataAccessorReadArguments(null, null, "documents", "document", null, "template"));

                    if (templateId != Guid.Empty)
                    {
                        _documentTemplate = VPItemDataObjectFactory.Instance.CreateDataObject(manager, accessor, templateId);
                        if (_documentTemplate != null)
                        {
                            _documentTemplate.Init(-1);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                if (accessor != null)
                    accessor.AccessorException = accessor.AccessorException == null ? new VPSystemException(manager, "::GetSymbolTableTemplate", ex) { Message = ex.Message } : new VPSystemException(manager, "::GetSymbolTableTemplate", ex.Message, accessor.AccessorException);
            }

            return _documentTemplate;
        }
    }
}
