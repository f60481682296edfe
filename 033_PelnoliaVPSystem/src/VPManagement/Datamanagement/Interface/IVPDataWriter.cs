/*
 * The write side of the database layer: each Update method sends one record's fields and returns a
 * list of update info. Most records carry an optional description, passed inline as descriptionId,
 * descriptionTag, descriptionTagId and descriptionText, so the record and its description travel
 * in one call. Records that hold values pass a valueType code, a plain value vValue and an XML
 * value xValue.
 */
using System;
using System.Collections.Generic;
using System.Data.Linq;
using System.Xml.Linq;
using Pelnolia.VPSystem.VPTypes.BaseTypes;
namespace Pelnolia.VPSystem.VPManagement.Datamanagement.Interface
{
    public interface IVPDataWriter
    {
        #region Concrete Methods

        List<IVPDataUpdateInfo> UpdateItem(int? dataContext, Guid? id, Guid? ownerId, Guid? parentId, string name, string baseType, string type, string category,string group, string sort, Guid? descriptionId, string descriptionTag, int? descriptionTagId, string descriptionText);
        /// <summary>
        /// Here vValue is an object and ownerId is an int? link, whereas UpdateConfiguration and
        /// UpdateDefinition take a LINQ to SQL Binary and a Guid? owner.
        /// </summary>
        List<IVPDataUpdateInfo> UpdateAttributes(int? dataContext, int? id, int? ownerId, string name, int? valueType, object vValue, XElement xValue, Guid? descriptionId, string descriptionTag, int? descriptionTagId, string descriptionText);
        List<IVPDataUpdateInfo> UpdateConfiguration(int? dataContext, int? id, Guid? ownerId, string name, int? valueType, Binary vValue, XElement xValue, Guid? descriptionId, string descriptionTag, int? descriptionTagId, string descriptionText);
        List<IVPDataUpdateInfo> UpdateConfigurationItem(int? dataContext, int? id, int? ownerId, string type, string name, int? valueType, object vValue, XElement xValue, Guid? descriptionId, string descriptionTag, int? descriptionTagId, string descriptionText);
        List<IVPDataUpdateInfo> UpdateDefinition(int? dataContext, int? id, Guid? ownerId, string name, int? valueType, Binary vValue, XElement xValue, Guid? descriptionId, string descriptionTag, int? descriptionTagId, string descriptionText);
        List<IVPDataUpdateInfo> UpdateDescription(Guid? id, string tag, int? tagId, string text);
        /// <summary>
        /// Besides the description fields, an element takes its template both by link and by Guid,
        /// plus a group id.
        /// </summary>
        List<IVPDataUpdateInfo> UpdateElement(int? dataContext, Guid? id, Guid? ownerId, Guid? parentId, string name, string baseType, string type, string category, string group, string sort, Guid? descriptionId, string descriptionTag, int? descriptionTagId, string descriptionText, int? elementTemplateLink, Guid? elementTemplateGuid, Guid? groupId);
        List<IVPDataUpdateInfo> UpdateModulComponent(int? dataContext, Guid? id, Guid? ownerId, string name, string baseType, string type, string category, string group, string sort, Guid? groupId, Guid? descriptionId, string descriptionTag, int? descriptionTagId, string descriptionText);
        /// <summary>
        /// A template carries no data context, name or type, only its owner, module and
        /// description.
        /// </summary>
        List<IVPDataUpdateInfo> UpdateTemplate(Guid? id, Guid? ownerId, Guid? moduleId, Guid? descriptionId, string descriptionTag, int? descriptionTagId, string descriptionText);
        List<IVPDataUpdateInfo> UpdateTemplateItem(int? id, Guid? templateId, Guid? componentId, Guid? elementId);
        /// <summary>
        /// Like UpdateTemplateItem, this has no description fields; it links records by int, and
        /// assigmentType is a nullable byte.
        /// </summary>
        List<IVPDataUpdateInfo> UpdateTemplateItemAssignment(int? templateitemLink, int? assignmentLink, int? valueType, Binary vValue, XElement xValue, byte? assigmentType);
        #endregion Concrete Methods
    }
}
