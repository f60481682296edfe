/*
 * Looks up item templates in the metadata store behind an IVPDataManagement accessor and returns
 * them as initialized IVPItemDataObject instances. Most lookups follow the same path. They get an
 * accessor and set its Context, then run ReadData with a VPDataAccessorReadArguments query whose
 * callback records the Id of the matched element. They then build the object through
 * VPItemDataObjectFactory and initialize it with InitializeData. Parameterless templates are built
 * once, on first use, through static Lazy fields, and every caller then gets that same instance.
 * Block templates, OB templates, the motion control folder lookup and the template list query the
 * store on each call. Where a lookup has a try block, a failure is stored in the accessor's
 * AccessorException and the caller gets null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Pelnolia.S7System.S7Block;
using Pelnolia.VPSystem.VPException;
using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPManagement.Catalogmanagement;
using Pelnolia.VPSystem.VPManagement.Datamanagement.Interface;
using Pelnolia.VPSystem.VPManagement.Logging;
using Pelnolia.VPSystem.VPObjects;
using Pelnolia.VPSystem.VPObjects.Extensions;
using Pelnolia.VPSystem.VPObjects.VPData;
using Pelnolia.VPSystem.VPObjects.VPFactories;
using Pelnolia.VPSystem.VPTypes;
using Pelnolia.VPSystem.VPTypes.Enumeration;
using Pelnolia.VPSystem.VPTypes.Extension;
using Pelnolia.VPSystem.VPTypes.Interfaces;
using Pelnolia.VPSystem.VPTypes.Constants;


namespace Pelnolia.S7System.Extension
{
    /// <summary>
    /// Provides classes and methods for managing templates.
    /// </summary>
    public static class VPDataManagementTemplateExtension
    {
        /// <summary>
        /// Gets the available templates.
        /// </summary>
        /// <param name="manager">The manager.</param>
        /// <param name="connectorId">The connector identifier.</param>
        /// <param name="blockType">Type of the block.</param>
        /// <returns>Xml structure which contains templates that has the same block type</returns>
        public static XElement GetAvailableTemplateList(this IVPDataManagement manager, Guid connectorId,
                                                        EVPBlockTypes blockType)
        {
            // The null-conditional call leaves accessor null when manager is null. A null manager
            // therefore falls through to the empty templates element at the end and does not
            // throw.
            IVPDataAccessor accessor = manager?.GetAccessor(connectorId, VPAccessorDataContext.EVPBindingType.Default);
            if (accessor != null)
            {
                // Stays as this placeholder for every block type the switch below does not list,
                // such as DB, UDT or SDB. In that case the placeholder goes into the query
                // unchanged.
                string blockTypeString = "???";

                // Only the subset context is set here, while the other lookups in this class also
                // add DataSourceDocumented. It is set before ReadData runs.
                accessor.Context = VPAccessorDataContext.EVPDataSourceBaseContext.DataSourceSubset;

                // Maps the enum to the type string used in the query. Only these five block types
                // get a real value here.
                switch (blockType)
                {
                    case EVPBlockTypes.OB:
                        {
                            blockTypeString = "OB";
                            break;
                        }
                    case EVPBlockTypes.FB:
                        {
                            blockTypeString = "FB";
                            break;
                        }
                    case EVPBlockTypes.FC:
                        {
                            blockTypeString = "FC";
                            break;
                        }
                    case EVPBlockTypes.SFC:
                        {
                            blockTypeString = "SFC";
                            break;
                        }
                    case EVPBlockTypes.SFB:
                        {
                            blockTypeString = "SFB";
                            break;
                        }
                }

                Guid templateId = Guid.Empty;
                // The block type string is the only part of this query that varies, so the result
                // depends only on blockType and the accessor picked by connectorId.
                var readArgs = new VPDataAccessorReadArguments("availableTemplates", null, blockTypeString, "itemCollection");

                // ReadData reports each match through this callback. The closure overwrites
                // templateId on every call, so when several elements match, the Id of the last one
                // reported is kept.
                Action<IVPDataElement> foundTemplateEntry = item =>
                {
                    templateId = item.Id;
                };


                // templateId is checked right after ReadData returns, so only matches reported
                // before then count.
                accessor.ReadData(foundTemplateEntry, readArgs);

                // Guid.Empty means the callback never ran, so nothing matched and the empty
                // element is returned.
                if (templateId != Guid.Empty)
                {
                    // The object is created through the same accessor whose Context was set above.
                    IVPItemDataObject templateObject =
                        VPItemDataObjectFactory.Instance.CreateDataObject(manager, accessor, templateId);

                    // A null object from the factory also ends in the empty templates element.
                    if (templateObject != null)
                    {
                        // Only the parameterless Init runs here, not InitializeData, and
                        // afterwards nothing but Definitions is read. The returned XElement is
                        // whatever GetXmlValue yields for the templates / x_value pair.
                        templateObject.Init();
                        // Get the available templates definition out of Xml data definition
                        return templateObject.Definitions.GetXmlValue("templates", "x_value");
                    }
                }
            }

            // When nothing found create an empty base element
            return new XElement("templates");
        }

        /// <summary>
        /// Returns the awl templates code item from the DB metadata.
        /// </summary>
        /// <param name="manager">The manager.</param>
        /// <param name="connectorId">The connector identifier.</param>
        /// <returns>a data object conatinings the awl template information</returns>
        public static IVPItemDataObject GetCodeItemAwlTemplate(this IVPDataManagement manager, Guid connectorId)
        {
            // Uses the shared network item template, or a freshly built one when its Lazy has
            // failed, and searches that template's sub-objects.
            IVPItemDataObject code = GetNetworkItemTemplate(manager);
            // A null template, or one without sub-objects, goes straight to the null result.
            if (code != null && code.SubObjects.Count > 0)
            {
                // Get the code of type awl 
                var templateCodeObject = code.SubObjects.FirstOrDefault(obj =>
                                                                        obj.ItemType.Value == "AWL" &&
                                                                        obj.ItemCategory.Value == "code");
                // FirstOrDefault gives null when no sub-object has ItemType AWL and ItemCategory
                // code, and that also ends in null.
                if (templateCodeObject != null)
                {
                    // Returns the result of Clone in the DataSourceSubset context rather than the
                    // sub-object itself. The sub-object belongs to the template object that
                    // GetNetworkItemTemplate hands to every caller.
                    return templateCodeObject.Clone(VPAccessorDataContext.EVPDataSourceBaseContext.DataSourceSubset);
                }
            }
            return null;
        }

        /// <summary>
        /// Gets the template for specified code unit item from the db metadata.
        /// </summary>
        /// <param name="manager">The manager.</param>
        /// <param name="connectorId">The connector identifier.</param>
        /// <param name="blockType">Type of the block.</param>
        /// <param name="linked">if set to <c>true</c> [linked].</param>
        /// <param name="templateName">Name of the template, specified by a combobox or something else.</param>
        /// <param name="isVBlock">if set to <c>true</c> the template is converted to the matching V block type.</param>
        /// <returns>the template data object, or null if none was found</returns>
        public static IVPItemDataObject GetCodeUnitItemTemplate(this IVPDataManagement manager, Guid connectorId,
                                                                EVPBlockTypes blockType, bool linked, string templateName, bool isVBlock)
        {
            // Declared before the try so the catch can store the failure on it.
            IVPDataAccessor accessor = null;

            // Set by the ReadData callback. It stays Guid.Empty when no template matches, and the
            // method then returns null.
            Guid templateId = Guid.Empty;

            // manager is dereferenced directly here, before the try block. A null manager throws
            // at this point instead of giving a null result.
            accessor = manager.GetAccessor(connectorId, VPAccessorDataContext.EVPBindingType.Default);

            try
            {
                // A null accessor skips the lookup, and the method returns null.
                if (accessor != null)
                {
                    // Spezieller Zugriffsmodus
                    accessor.Context = VPAccessorDataContext.EVPDataSourceBaseContext.DataSourceDocumented | VPAccessorDataContext.EVPDataSourceBaseContext.DataSourceSubset;

                    // Stays empty for block types the switch does not list. The default case then
                    // also clears templateName.
                    var blockTypeString = "";
                    // The qualifier is template for every block type except SDB, which switches to
                    // library.
                    string templateQualifier = "template";

                    // Chooses the block type string and the template name. Only OB and SDB keep
                    // the caller's templateName, and every other listed type replaces it with a
                    // fixed default. Example: blockType FC with templateName myFC queries
                    // defaultFC with type FC and qualifier template.
                    switch (blockType)
                    {
                        case EVPBlockTypes.OB:
                            {
                                blockTypeString = "OB";
                                // A name from the caller wins, and null or an empty string becomes
                                // defaultOB.
                                templateName = string.IsNullOrEmpty(templateName) ? "defaultOB" : templateName;
                                templateQualifier = "template";
                                break;
                            }
                        case EVPBlockTypes.FB:
                            {
                                blockTypeString = "FB";
                                // The caller's templateName is discarded for FB, as it is for FC,
                                // UDT, SFC and SFB below.
                                templateName = "defaultFB";
                                break;
                            }
                        case EVPBlockTypes.FC:
                            {
                                blockTypeString = "FC";
                                templateName = "defaultFC";
                                break;
                            }
                        case EVPBlockTypes.DB:
                            {
                                // linked selects the DI variant. Example: linked true gives type
                                // DI and name defaultDI, and linked false gives DB and defaultDB.
                                // The name follows from the string just chosen, so the two always
                                // agree.
                                blockTypeString = linked ? "DI" : "DB";
                                templateName = blockTypeString == "DB" ? "defaultDB" : "defaultDI";
                                break;
                            }
                        case EVPBlockTypes.UDT:
                            {
                                blockTypeString = "UDT";
                                templateName = "defaultUDT";
                                break;
                            }
                        case EVPBlockTypes.SDB:
                            {
                                blockTypeString = "SDB";
                                // SDB keeps templateName exactly as passed, null included, and
                                // looks under the library qualifier instead of template.
                                templateQualifier = "library";
                                break;
                            }
                        case EVPBlockTypes.SFC:
                            {
                                blockTypeString = "SFC";
                                templateName = "defaultSFC";
                                break;
                            }
                        case EVPBlockTypes.SFB:
                            {
                                blockTypeString = "SFB";
                                templateName = "defaultSFB";
                                break;
                            }
                        default:
                            {
                                // Unlisted block types query with a null name and an empty type
                                // string.
                                templateName = null;
                                break;
                            }
                    }

                    // Last match wins here too, because each reported element overwrites
                    // templateId.
                    Action<IVPDataElement> foundTemplateEntry = (item) =>
                        {
                            templateId = item.Id;
                        };

                    // The template name goes in the first position and the qualifier in the sixth.
                    // The block type string and codeUnit fill the third and fourth positions.
                    var readArgs = new VPDataAccessorReadArguments(templateName, null, blockTypeString, "codeUnit", null, templateQualifier);

                    accessor.ReadData(foundTemplateEntry, readArgs);

                    if (templateId != Guid.Empty)
                    {
                        IVPItemDataObject templateObject = VPItemDataObjectFactory.Instance.CreateDataObject(manager, accessor, templateId);
                        if (templateObject != null)
                        {
                            // Initializes the object and its instantiated sub-objects before it is
                            // either returned or cloned, so a V block clone starts from an
                            // initialized template.
                            InitializeData(templateObject);

                            // For V blocks clone the template and change its type to the matching V block type
                            if (isVBlock)
                            {
                                // The clone is changed and returned, while templateObject keeps
                                // its standard type.
                                var vBlockTemplateObject = templateObject.Clone();

                                // Looks up the V type for the template's current type value.
                                // Example: a template whose type is FB becomes VFB. If the type
                                // value is not a key (the mapping has no UDT or SDB entry), the
                                // indexer throws KeyNotFoundException, the catch below stores it
                                // and the method returns null.
                                string vBlockType = StandardItemTypeToVBlockItemTypeMapping[vBlockTemplateObject.Data.GetValue("type")];
                                vBlockTemplateObject.Data.SetValue("type", vBlockType);
                                // InitObjectAttribut is called only after SetValue, so it sees the
                                // changed type.
                                vBlockTemplateObject.InitObjectAttribut();

                                return vBlockTemplateObject;
                            }
                            return templateObject;
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                // Exceptions are swallowed. With a null accessor there is nowhere to store them,
                // and only the null return remains.
                if (accessor != null)
                {
                    // Stores the failure on the accessor. If an exception is already stored, a new
                    // VPSystemException with this message is chained to it. Otherwise the new one
                    // wraps e directly. This stored exception is the only trace a caller gets,
                    // because null is returned either way.
                    accessor.AccessorException = accessor.AccessorException != null ?
                                                    new VPSystemException(manager, "::GetBlockItemTemplate", e.Message, accessor.AccessorException) :
                                                    accessor.AccessorException = new VPSystemException(manager, "::GetBlockItemTemplate", e) { Message = e.Message };
                }
            }

            return null;
        }

        /// <summary>
        /// Gets the template for specified code unit Organizationsbaustein item from the db metadata.
        /// </summary>
        /// <param name="manager">The manager.</param>
        /// <param name="connectorId">The connector identifier.</param>
        /// <param name="templateSource">The template source.</param>
        /// <returns>the template data object, or null if none was found</returns>
        public static IVPItemDataObject GetCodeUnitObTemplate(this IVPDataManagement manager, Guid connectorId,
                                                                VPBlockTypeTemplateSource templateSource)
        {
            // Stays null during the catalog step, which needs no accessor. It is only assigned for
            // the metadata step below.
            IVPDataAccessor accessor = null;

            // first try the OB library of the code catalog.
            if (templateSource != null)
            {
                // The catalog step runs outside the try block, so an exception here reaches the
                // caller instead of becoming a null result. The as cast gives null when the
                // catalog with CodeCatalogId is not an IVPCodeCatalog.
                IVPCodeCatalog catalog = VPBindingManager.Instance.CatalogManager.Catalogs.FirstOrDefault(ct => ct.Id == SVPGlobalConstants.CodeCatalogId) as IVPCodeCatalog;
                if (catalog != null)
                {
                    // Matches both the block number from templateSource and the OB block type
                    // within the S7 OB library, and the first match wins.
                    IVPCatalogItemLibrary codeLibrary = catalog.GetS7BlockLibraryItems(SVPGlobalConstants.S7OBLibraryId).FirstOrDefault(c => c.BlockNumber == templateSource.Number && c.BlockType == EVPBlockTypes.OB);
                    if (codeLibrary?.DataObject != null)
                    {
                        // The catalog item's DataObject is returned as it is, without
                        // InitializeData and without the metadata query.
                        return codeLibrary.DataObject;
                    }
                }
            }

            // then try the metadata.
            Guid templateId = Guid.Empty;

            // Reached when templateSource is null, when no catalog or library item matched, or
            // when the matched item has no DataObject.
            accessor = manager.GetAccessor(connectorId, VPAccessorDataContext.EVPBindingType.Default);

            try
            {
                if (accessor != null)
                {
                    // Spezieller Zugriffsmodus
                    accessor.Context = VPAccessorDataContext.EVPDataSourceBaseContext.DataSourceDocumented | VPAccessorDataContext.EVPDataSourceBaseContext.DataSourceSubset;

                    // These defaults apply only when no templateSource was given.
                    string templateName = "defaultOB";
                    string templateQualifier = "template";

                    // Get value from recipe
                    if (templateSource != null)
                    {
                        // With a templateSource, both values come from it, so a null Template or
                        // Sort goes into the query as it is.
                        templateName = templateSource.Template;
                        templateQualifier = templateSource.Sort;
                    }

                    Action<IVPDataElement> foundTemplateEntry = (item) =>
                        {
                            templateId = item.Id;
                        };

                    // The block type is fixed to OB, and only the name and qualifier vary.
                    var readArgs = new VPDataAccessorReadArguments(templateName, null, "OB", "codeUnit", null, templateQualifier);

                    accessor.ReadData(foundTemplateEntry, readArgs);

                    if (templateId != Guid.Empty)
                    {
                        IVPItemDataObject templateObject = VPItemDataObjectFactory.Instance.CreateDataObject(manager, accessor, templateId);
                        if (templateObject != null)
                        {
                            // Initialized like the other block templates before it is returned.
                            InitializeData(templateObject);
                            return templateObject;
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                if (accessor != null)
                {
                    // Same chaining as in GetCodeUnitItemTemplate, under the
                    // ::GetCodeUnitObTemplate label.
                    accessor.AccessorException = accessor.AccessorException != null ?
                                                    new VPSystemException(manager, "::GetCodeUnitObTemplate", e.Message, accessor.AccessorException) :
                                                    accessor.AccessorException = new VPSystemException(manager, "::GetCodeUnitObTemplate", e) { Message = e.Message };
                }
            }

            return null;
        }

        /// <summary>
        /// Gets the network collection template.
        /// </summary>
        /// <param name="manager">The manager.</param>
        /// <returns>attribute template</returns>
        public static IVPItemDataObject GetNetworkCollectionTemplate(this IVPDataManagement manager)
        {
            // The Lazy builds the template once and then returns the same instance to every
            // caller, so changes a caller makes to it are seen by later callers. A null from the
            // builder is cached as well.
            return NetworkCollectionTemplate.Value;
        }

        /// <summary>
        /// Gets the network item template.
        /// </summary>
        /// <param name="manager">The manager.</param>
        /// <returns>attribute template</returns>
        public static IVPItemDataObject GetNetworkItemTemplate(this IVPDataManagement manager)
        {
            try
            {
                // A Lazy created from a factory delegate stores an exception thrown by that
                // factory and rethrows it on every later access. Once building has failed, every
                // call lands in the catch.
                return NetworkItemTemplate.Value;
            }
            catch (System.Exception e)
            {
                // Logs the message and stack trace through the manager passed in.
                VPLoggingFunctions.Error(manager, $"{e.Message}\n{e.StackTrace}");
            }
            // The fallback calls the builder again on each such call, and its result is not stored
            // anywhere.
            return GetNetworkItemTemplateInternal();
        }

        /// <summary>
        /// Gets the symbol table template.
        /// </summary>
        /// <param name="manager">The manager.</param>
        /// <returns>the symbol table template</returns>
        public static IVPItemDataObject GetSymbolTableTemplate(this IVPDataManagement manager)
        {
            // Same cached pattern, but with no catch. If the builder threw, each later call
            // rethrows that stored exception.
            return SymbolTableTemplate.Value;
        }

        /// <summary>
        /// Gets the watch table template.
        /// </summary>
        /// <param name="manager">The manager.</param>
        /// <returns>the watch table template</returns>
        public static IVPItemDataObject GetWatchTableTemplate(this IVPDataManagement manager)
        {
            // Cached like the symbol table template. The query differs only in using the
            // watchtable type.
            return WatchTableTemplate.Value;
        }

        /// <summary>
        /// Gets the code unit folder template.
        /// </summary>
        /// <param name="manager">The manager.</param>
        /// <returns>the code unit folder template</returns>
        public static IVPItemDataObject GetCodeUnitFolderTemplate(this IVPDataManagement manager)
        {
            // Returns the cached code unit folder, whose query filters on type codeUnit and keeps
            // only a root element.
            return CodeUnitFolderTemplate.Value;
        }

        /// <summary>
        /// Gets the code unit system folder template.
        /// </summary>
        /// <param name="manager">The manager.</param>
        /// <returns>the code unit system folder template</returns>
        public static IVPItemDataObject GetCodeUnitSystemFolderTemplate(this IVPDataManagement manager)
        {
            // Cached system folder. Its builder shares its code with the user folder builder and
            // differs only in the base type it queries.
            return CodeUnitSystemFolderTemplate.Value;
        }

        /// <summary>
        /// Gets the code unit system user folder template.
        /// </summary>
        /// <param name="manager">The manager.</param>
        /// <returns>the code unit user folder template</returns>
        public static IVPItemDataObject GetCodeUnitSystemUserFolderTemplate(this IVPDataManagement manager)
        {
            // Cached user folder, built by the same routine as the system folder with isUserFolder
            // set.
            return CodeUnitSystemUserFolderTemplate.Value;
        }

        /// <summary>
        /// Gets the motion control code unit user folder template.
        /// </summary>
        /// <param name="manager">The manager.</param>
        /// <returns>the motion control user folder template</returns>
        public static IVPItemDataObject GetMotionControlCodeUnitUserFolderTemplate(this IVPDataManagement manager)
        {
            // Cached motion control user folder. Its builder queries mcSystemFolder once and
            // rewrites the result.
            return MotionControlCodeUnitUserFolderTemplate.Value;
        }

        /// <summary>
        /// Creates the Motion Control UserFolder template internal.
        /// </summary>
        /// <returns>the motion control user folder template</returns>
        private static IVPItemDataObject GetMotionControlCodeUnitUserFolderTemplateInternal()
        {
            // Starts from the mcSystemFolder template, looked up through the same lookup that is
            // available publicly, and turns it into the user folder template. The result is then
            // cached by its Lazy.
            var template = VPDataManagementTemplateExtension.GetMotionControlCodeUnitFolderTemplate(VPBindingManager.Instance.DataManagement, "mcSystemFolder");

            // If no "mcSystemFolder" template is found, the lookup returns null and the factory
            // returns null, which the Lazy then caches.
            if (template == null)
            {
                return null;
            }
            // The basetype and group values are changed in Data, and InitObjectAttribut is called
            // only after both SetValue calls.
            template.Data.SetValue("basetype", "mcUserFolder");
            template.Data.SetValue("group", "userLib");
            template.InitObjectAttribut();

            return template;
        }


        /// <summary>
        /// Gets the code unit folder template.
        /// </summary>
        /// <param name="manager">The manager.</param>
        /// <param name="baseType">the baseType of the folder to search for</param>
        /// <returns>the folder template, or null if none was found</returns>
        public static IVPItemDataObject GetMotionControlCodeUnitFolderTemplate(this IVPDataManagement manager, string baseType)
        {
            Guid templateId = Guid.Empty;
            // The connector comes from manager.DefaultConnector, since no connector is passed in.
            // baseType picks the folder kind, for example mcSystemFolder from the internal caller.
            IVPDataAccessor accessor = manager.GetAccessor(manager.DefaultConnector,
                                                            VPAccessorDataContext.EVPBindingType.Default);

            try
            {
                if (accessor != null)
                {
                    // Spezieller Zugriffsmodus
                    accessor.Context = VPAccessorDataContext.EVPDataSourceBaseContext.DataSourceDocumented | VPAccessorDataContext.EVPDataSourceBaseContext.DataSourceSubset;

                    // Only root elements (Parent == 0) update templateId. Children leave the Id of
                    // the last root in place, and among several roots the last one reported wins.
                    Action<IVPDataElement> foundTemplateEntry =
                        (item) =>
                        {
                            // search for the code unit have no parent and has the correct base type
                            // and position of the element in the structure
                            templateId = ((item.Parent == 0) ? item.Id : templateId);
                        };

                    // baseType fills the second position, with library as type and
                    // elementCollection as category.
                    var readArgs = new VPDataAccessorReadArguments(null, baseType, "library", "elementCollection");
                    // ParentLink 0 limits the read to root elements, and the Parent check in the
                    // callback applies the same filter again.
                    readArgs.ParentLink = 0; // only read the roots of the codeUnitCollection

                    accessor.ReadData(foundTemplateEntry, readArgs);

                    // Create object for the root element of the found codeUnitFolder
                    if (templateId != Guid.Empty)
                    {
                        VPItemDataObject codeUnitFolderTemplate =
                            VPItemDataObjectFactory.Instance.CreateDataObject(manager, accessor, templateId);
                        if (codeUnitFolderTemplate != null)
                        {
                            // InitObjectAttribut runs before InitializeData, the same order as in
                            // the system folder builder.
                            codeUnitFolderTemplate.InitObjectAttribut();
                            InitializeData(codeUnitFolderTemplate);
                        }
                        // Returned even when the factory gave null, so the caller then receives
                        // null.
                        return codeUnitFolderTemplate;
                    }
                }
            }
            catch (System.Exception e)
            {
                if (accessor != null)
                {
                    accessor.AccessorException = accessor.AccessorException != null
                                                        ? new VPSystemException(manager, "::GetCodeUnitFolderTemplate",
                                                                                e.Message, accessor.AccessorException)
                                                        : accessor.AccessorException =
                                                            new VPSystemException(manager, "::GetCodeUnitFolderTemplate",
                                                                                  e) {Message = e.Message};
                }
            }

            return null;
        }

        /// <summary>
        /// Gets the library folder template.
        /// </summary>
        /// <param name="manager">The manager.</param>
        /// <returns>attribute template</returns>
        public static IVPItemDataObject GetLibraryFolderTemplate(this IVPDataManagement manager)
        {
            return LibraryFolderTemplate.Value;
        }

        /// <summary>
        /// Gets the variable folder template.
        /// </summary>
        /// <param name="manager">The manager.</param>
        /// <returns>attribute template</returns>
        public static IVPItemDataObject GetVariableFolderTemplate(this IVPDataManagement manager)
        {
            return VariableFolderTemplate.Value;
        }

        /// <summary>
        /// Gets the watches folder template.
        /// </summary>
        /// <param name="manager">The manager.</param>
        /// <returns>attribute template</returns>
        public static IVPItemDataObject GetWatchesFolderTemplate(this IVPDataManagement manager)
        {
            return WatchFolderTemplate.Value;
        }

        /// <summary>
        /// Gets the cross reference list template.
        /// </summary>
        /// <param name="manager">The manager.</param>
        /// <returns>the cross reference list template</returns>
        public static IVPItemDataObject GetCrossReferenceListTemplate(this IVPDataManagement manager)
        {
            return CrossRefListTemplate.Value;
        }

        /// <summary>
        /// Gets the assignment list template.
        /// </summary>
        /// <param name="manager">The manager.</param>
        /// <returns>the assignment list template</returns>
        public static IVPItemDataObject GetAssignmentListTemplate(this IVPDataManagement manager)
        {
            return AssignmentListTemplate.Value;
        }

        #region private constructor methods

        /// <summary>
        /// Gets the network collection template internal.
        /// </summary>
        /// <returns>network template Data object</returns>
        private static IVPItemDataObject GetNetworkCollectionTemplateInternal()
        {
            // Every builder below reads from VPBindingManager.Instance.DataManagement and its
            // DefaultConnector at the moment its Lazy first runs. The manager given to the public
            // getter does not take part in building.
            var manager = VPBindingManager.Instance.DataManagement;
            Guid templateId = Guid.Empty;
            IVPDataAccessor accessor = manager.GetAccessor(manager.DefaultConnector,
                                                            VPAccessorDataContext.EVPBindingType.Default);

            try
            {
                if (accessor != null)
                {
                    // Spezieller Zugriffsmodus
                    accessor.Context = VPAccessorDataContext.EVPDataSourceBaseContext.DataSourceDocumented | VPAccessorDataContext.EVPDataSourceBaseContext.DataSourceSubset;

                    Action<IVPDataElement> foundTemplateEntry = (item) =>
                        {
                            templateId = item.Id;
                        };

                    // Compared with the network item template below, this query uses the
                    // elementCollection category and the library qualifier instead of code and
                    // template.
                    var readArgs = new VPDataAccessorReadArguments("Networks", null, "network", "elementCollection", null, "library");

                    accessor.ReadData(foundTemplateEntry, readArgs);

                    if (templateId != Guid.Empty)
                    {
                        VPItemDataObject templateObject = VPItemDataObjectFactory.Instance.CreateDataObject(manager,
                                                                                                            accessor,
                                                                                                            templateId);

                        // There is no null check here. InitializeData accepts null, so a null
                        // object simply comes back as null.
                        InitializeData(templateObject);
                        return templateObject;
                    }
                }
            }
            catch (System.Exception e)
            {
                // The collection and item builders both store failures under the
                // ::GetNetworkTemplate label.
                if (accessor != null)
                {
                    accessor.AccessorException = accessor.AccessorException != null
                                                     ? new VPSystemException(manager, "::GetNetworkTemplate", e.Message, accessor.AccessorException)
                                                     : accessor.AccessorException =
                                                       new VPSystemException(manager, "::GetNetworkTemplate", e)
                                                       {
                                                           Message = e.Message
                                                       };
                }
            }

            return null;
        }

        /// <summary>
        /// Gets the network item template internal.
        /// </summary>
        /// <returns>network template Data object</returns>
        private static IVPItemDataObject GetNetworkItemTemplateInternal()
        {
            var manager = VPBindingManager.Instance.DataManagement;
            Guid templateId = Guid.Empty;
            IVPDataAccessor accessor = manager.GetAccessor(manager.DefaultConnector,
                                                            VPAccessorDataContext.EVPBindingType.Default);

            try
            {
                if (accessor != null)
                {
                    // Spezieller Zugriffsmodus
                    accessor.Context = VPAccessorDataContext.EVPDataSourceBaseContext.DataSourceDocumented | VPAccessorDataContext.EVPDataSourceBaseContext.DataSourceSubset;

                    Action<IVPDataElement> foundTemplateEntry = (item) =>
                        {
                            templateId = item.Id;
                        };

                    // Same network type as the collection template, but with the code category and
                    // the template qualifier. GetCodeItemAwlTemplate searches this object's
                    // sub-objects for the AWL code entry.
                    var readArgs = new VPDataAccessorReadArguments("defaultNetwork", null, "network", "code", null, "template");

                    accessor.ReadData(foundTemplateEntry, readArgs);

                    if (templateId != Guid.Empty)
                    {
                        VPItemDataObject templateObject = VPItemDataObjectFactory.Instance.CreateDataObject(manager, accessor, templateId);
                        InitializeData(templateObject);
                        return templateObject;
                    }
                }
            }
            catch (System.Exception e)
            {
                if (accessor != null)
                {
                    accessor.AccessorException = accessor.AccessorException != null
                                                    ? new VPSystemException(manager, "::GetNetworkTemplate", e.Message, accessor.AccessorException)
                                                    : accessor.AccessorException =
                                                      new VPSystemException(manager, "::GetNetworkTemplate", e)
                                                      { Message = e.Message };
                }
            }

            return null;
        }

        /// <summary>
        /// Creates data for all instantiated collection items.
        /// </summary>
        /// <param name="data">The data object to initialize.</param>
        private static void InitializeData(IVPItemDataObject data)
        {
            // Init(-1) runs on the object itself first, and sub-object status is read only after
            // that. A null data skips it.
            if (data != null)
            {
                data.Init(-1);
            }

            // A null data or a null SubObjects gives a null list through the null-conditional
            // chain. ToList takes a snapshot, so the loop below walks a fixed list even if Init
            // changes SubObjects.
            var activeAttributes = data?.SubObjects?.Where(x => x.Status == EVPItemStatus.Instantiated)?.ToList();
            // Only sub-objects whose status is Instantiated are initialized, and the rest are left
            // as they are. An empty match list skips the loop.
            if (activeAttributes != null && activeAttributes.Any())
            {
                activeAttributes.ForEach(x => x.Init(-1));
            }
        }

        /// <summary>
        /// Gets the symbol table template internal.
        /// </summary>
        /// <returns>symbol table template Data object</returns>
        private static IVPItemDataObject GetSymbolTableTemplateInternal()
        {
            var manager = VPBindingManager.Instance.DataManagement;
            Guid templateId = Guid.Empty;
            IVPDataAccessor accessor = manager.GetAccessor(manager.DefaultConnector,
                                                            VPAccessorDataContext.EVPBindingType.Default);

            try
            {
                if (accessor != null)
                {
                    // Spezieller Zugriffsmodus
                    accessor.Context = VPAccessorDataContext.EVPDataSourceBaseContext.DataSourceDocumented | VPAccessorDataContext.EVPDataSourceBaseContext.DataSourceSubset;

                    Action<IVPDataElement> foundTemplateEntry = (item) =>
                        {
                            templateId = item.Id;
                        };

                    // The symbol table and variable folder templates differ only in category:
                    // variables here, elementCollection in GetVariableFolderTemplateInternal. The
                    // name, base type and qualifier are all left null.
                    var readArgs = new VPDataAccessorReadArguments(null, null, "SymbolTable", "variables", null, null);

                    accessor.ReadData(foundTemplateEntry, readArgs);

                    if (templateId != Guid.Empty)
                    {
                        VPItemDataObject templateObject = VPItemDataObjectFactory.Instance.CreateDataObject(manager, accessor, templateId);
                        InitializeData(templateObject);
                        return templateObject;
                    }
                }
            }
            catch (System.Exception e)
            {
                if (accessor != null)
                {
                    accessor.AccessorException = accessor.AccessorException != null
                                                    ? new VPSystemException(manager, "::GetSymbolTableTemplate", e.Message, accessor.AccessorException)
                                                    : accessor.AccessorException =
                                                      new VPSystemException(manager, "::GetSymbolTableTemplate", e)
                                                      {
                                                          Message = e.Message
                                                      };
                }
            }

            return null;
        }

        /// <summary>
        /// Gets the watchtable template internal.
        /// </summary>
        /// <returns>watchtable template Data object</returns>
        private static IVPItemDataObject GetWatchTableTemplateInternal()
        {
            var manager = VPBindingManager.Instance.DataManagement;
            Guid templateId = Guid.Empty;
            IVPDataAccessor accessor = manager.GetAccessor(manager.DefaultConnector,
                                                            VPAccessorDataContext.EVPBindingType.Default);

            try
            {
                if (accessor != null)
                {
                    // Spezieller Zugriffsmodus
                    accessor.Context = VPAccessorDataContext.EVPDataSourceBaseContext.DataSourceDocumented | VPAccessorDataContext.EVPDataSourceBaseContext.DataSourceSubset;

                    Action<IVPDataElement> foundTemplateEntry = (item) =>
                        {
                            templateId = item.Id;
                        };

                    // Same pairing for watchtable: variables here, elementCollection for the
                    // watches folder template.
                    var readArgs = new VPDataAccessorReadArguments(null, null, "watchtable", "variables", null, null);

                    accessor.ReadData(foundTemplateEntry, readArgs);

                    if (templateId != Guid.Empty)
                    {
                        VPItemDataObject templateObject = VPItemDataObjectFactory.Instance.CreateDataObject(manager, accessor, templateId);
                        InitializeData(templateObject);
                        return templateObject;
                    }
                }
            }
            catch (System.Exception e)
            {
                if (accessor != null)
                {
                    // The failure is stored under the ::GetSymbolTableTemplate label, the same one
                    // the symbol table builder uses.
                    accessor.AccessorException = accessor.AccessorException != null
                                                    ? new VPSystemException(manager, "::GetSymbolTableTemplate", e.Message, accessor.AccessorException)
                                                    : accessor.AccessorException =
                                                      new VPSystemException(manager, "::GetSymbolTableTemplate", e)
                                                      {
                                                          Message = e.Message
                                                      };
                }
            }

            return null;
        }

        /// <summary>
        /// Gets the code unit folder template.
        /// </summary>
        /// <returns>the code unit folder template</returns>
        private static IVPItemDataObject GetCodeUnitFolderTemplateInternal()
        {
            var manager = VPBindingManager.Instance.DataManagement;
            Guid templateId = Guid.Empty;
            IVPDataAccessor accessor = manager.GetAccessor(manager.DefaultConnector,
                                                            VPAccessorDataContext.EVPBindingType.Default);

            try
            {
                if (accessor != null)
                {
                    // Spezieller Zugriffsmodus
                    accessor.Context = VPAccessorDataContext.EVPDataSourceBaseContext.DataSourceDocumented | VPAccessorDataContext.EVPDataSourceBaseContext.DataSourceSubset;

                    // Root-only filter as in the motion control folder lookup, and the last root
                    // reported wins.
                    Action<IVPDataElement> foundTemplateEntry =
                        (item) =>
                        {
                            // search for the code unit have no parent and has the correct base type
                            // and position of the element in the structure
                            templateId = ((item.Parent == 0) ? item.Id : templateId);
                        };

                    // Only type codeUnit and category elementCollection are given, with no name or
                    // base type, unlike the library folder builders.
                    var readArgs = new VPDataAccessorReadArguments(null, null, "codeUnit", "elementCollection");
                    readArgs.ParentLink = 0; // only read the roots of the codeUnitCollection

                    accessor.ReadData(foundTemplateEntry, readArgs);

                    // Create object for the root element of the found codeUnitFolder
                    if (templateId != Guid.Empty)
                    {
                        VPItemDataObject templateObject = VPItemDataObjectFactory.Instance.CreateDataObject(manager,
                                                                                                            accessor,
                                                                                                            templateId);
                        InitializeData(templateObject);
                        return templateObject;
                    }
                }
            }
            catch (System.Exception e)
            {
                if (accessor != null)
                {
                    accessor.AccessorException = accessor.AccessorException != null
                                                        ? new VPSystemException(manager, "::GetCodeUnitFolderTemplate",
                                                                                e.Message, accessor.AccessorException)
                                                        : accessor.AccessorException =
                                                            new VPSystemException(manager, "::GetCodeUnitFolderTemplate",
                                                                                  e) {Message = e.Message};
                }
            }

            return null;
        }

        /// <summary>
        /// Creates the code unit system user folder template internal.
        /// </summary>
        /// <returns>the user folder template</returns>
        private static IVPItemDataObject GetCodeUnitSystemUserFolderTemplateInternal()
        {
            // isUserFolder true switches the queried base type to userFolder.
            return CreateCodeUnitSystemFolderTemplateInternal(true);
        }

        /// <summary>
        /// Creates the code unit system folder template internal.
        /// </summary>
        /// <returns>the system folder template</returns>
        private static IVPItemDataObject GetCodeUnitSystemFolderTemplateInternal()
        {
            // The default argument false queries systemFolder.
            return CreateCodeUnitSystemFolderTemplateInternal();
        }
        
        /// <summary>
        /// Creates the code unit system folder template internal.
        /// </summary>
        /// <returns>the system or user folder template</returns>
        private static IVPItemDataObject CreateCodeUnitSystemFolderTemplateInternal(bool isUserFolder = false)
        {
            var manager = VPBindingManager.Instance.DataManagement;
            Guid templateId = Guid.Empty;
            IVPDataAccessor accessor = manager.GetAccessor(manager.DefaultConnector,
                                                           VPAccessorDataContext.EVPBindingType.Default);
            try
            {
                if (accessor != null)
                {
                    // Spezieller Zugriffsmodus
                    accessor.Context = VPAccessorDataContext.EVPDataSourceBaseContext.DataSourceDocumented | VPAccessorDataContext.EVPDataSourceBaseContext.DataSourceSubset;

                    Action<IVPDataElement> foundTemplateEntry =
                        (item) =>
                        {
                            // search for the code unit have no parent and has the correct base type
                            // and position of the element in the structure
                            templateId = ((item.Parent == 0) ? item.Id : templateId);
                        };

                    // Only the base type differs between the system folder and the user folder
                    // template. Example: isUserFolder true queries userFolder under type library.
                    var SystemFolderType = "systemFolder";
                    if (isUserFolder)
                    {
                        SystemFolderType = "userFolder";
                    }


                    var readArgs = new VPDataAccessorReadArguments(null, SystemFolderType, "library", "elementCollection");
                    // Only roots are read, and the callback checks Parent == 0 again.
                    readArgs.ParentLink = 0; // only read the roots of the Library Folder

                    accessor.ReadData(foundTemplateEntry, readArgs);

                    // Create object for the root element of the found codeUnitFolder
                    if (templateId != Guid.Empty)
                    {
                        VPItemDataObject templateObject = VPItemDataObjectFactory.Instance.CreateDataObject(manager,
                                                                                                            accessor,
                                                                                                            templateId);
                        // The null check guards only the two init calls, and null is still
                        // returned as is.
                        if (templateObject != null)
                        {
                            templateObject.InitObjectAttribut();
                            InitializeData(templateObject);
                        }
                        return templateObject;
                    }
                }
            }
            catch (System.Exception e)
            {
                if (accessor != null)
                {
                    accessor.AccessorException = accessor.AccessorException != null
                                                        ? new VPSystemException(manager, "::GetCodeUnitFolderTemplate",
                                                                                e.Message, accessor.AccessorException)
                                                        : accessor.AccessorException =
                                                            new VPSystemException(manager, "::GetCodeUnitFolderTemplate",
                                                                                  e) { Message = e.Message };
                }
            }

            return null;
        }

        /// <summary>
        /// Creates the library folder template internal.
        /// </summary>
        /// <returns>the library folder template</returns>
        private static IVPItemDataObject GetLibraryFolderTemplateInternal()
        {
            var manager = VPBindingManager.Instance.DataManagement;
            Guid templateId = Guid.Empty;
            IVPDataAccessor accessor = manager.GetAccessor(manager.DefaultConnector,
                                                            VPAccessorDataContext.EVPBindingType.Default);
            try
            {
                if (accessor != null)
                {
                    // Spezieller Zugriffsmodus
                    accessor.Context = VPAccessorDataContext.EVPDataSourceBaseContext.DataSourceDocumented | VPAccessorDataContext.EVPDataSourceBaseContext.DataSourceSubset;

                    Action<IVPDataElement> foundTemplateEntry =
                        (item) =>
                        {
                            // search for the code unit have no parent and has the correct base type
                            // and position of the element in the structure
                            templateId = ((item.Parent == 0) ? item.Id : templateId);
                        };


                    // libraryFolder goes in the first position, while the system and user folder
                    // builders pass their value in the second. It is still filtered to root
                    // elements.
                    var SystemFolderType = "libraryFolder";
                    var readArgs = new VPDataAccessorReadArguments(SystemFolderType, null, "library", "elementCollection");
                    readArgs.ParentLink = 0; // only read the roots of the Library Folder

                    accessor.ReadData(foundTemplateEntry, readArgs);

                    // Create object for the root element of the found codeUnitFolder
                    if (templateId != Guid.Empty)
                    {
                        VPItemDataObject templateObject = VPItemDataObjectFactory.Instance.CreateDataObject(manager,
                                                                                                            accessor,
                                                                                                            templateId);

                        // No null check before InitializeData, which accepts null.
                        InitializeData(templateObject);
                        return templateObject;
                    }
                }
            }
            catch (System.Exception e)
            {
                if (accessor != null)
                {
                    accessor.AccessorException = accessor.AccessorException != null
                                                        ? new VPSystemException(manager, "::GetCodeUnitFolderTemplate",
                                                                                e.Message, accessor.AccessorException)
                                                        : accessor.AccessorException =
                                                            new VPSystemException(manager, "::GetCodeUnitFolderTemplate",
                                                                                  e) { Message = e.Message };
                }
            }

            return null;
        }

        /// <summary>
        /// Gets the variable folder template.
        /// </summary>
        /// <returns>the variable folder template</returns>
        private static IVPItemDataObject GetVariableFolderTemplateInternal()
        {
            var manager = VPBindingManager.Instance.DataManagement;
            Guid templateId = Guid.Empty;
            IVPDataAccessor accessor = manager.GetAccessor(manager.DefaultConnector,
                                                            VPAccessorDataContext.EVPBindingType.Default);

            try
            {
                if (accessor != null)
                {
                    // Spezieller Zugriffsmodus
                    accessor.Context = VPAccessorDataContext.EVPDataSourceBaseContext.DataSourceDocumented | VPAccessorDataContext.EVPDataSourceBaseContext.DataSourceSubset;

                    Action<IVPDataElement> foundTemplateEntry = (item) =>
                        {
                            templateId = item.Id;
                        };

                    // Same type as the symbol table template, but elementCollection instead of
                    // variables.
                    var readArgs = new VPDataAccessorReadArguments(null, null, "SymbolTable", "elementCollection", null, null);

                    accessor.ReadData(foundTemplateEntry, readArgs);

                    if (templateId != Guid.Empty)
                    {
                        VPItemDataObject templateObject = VPItemDataObjectFactory.Instance.CreateDataObject(manager, accessor, templateId);

                        InitializeData(templateObject);
                        return templateObject;
                    }
                }
            }
            catch (System.Exception e)
            {
                if (accessor != null)
                {
                    accessor.AccessorException = accessor.AccessorException != null
                                                        ? new VPSystemException(manager, "::GetVariableFolderTemplate", e.Message, accessor.AccessorException)
                                                        : accessor.AccessorException = new VPSystemException(manager, "::GetVariableFolderTemplate", e) { Message = e.Message };
                }
            }

            return null;
        }

        /// <summary>
        /// Gets the watches folder template.
        /// </summary>
        /// <returns>the watches folder template</returns>
        private static IVPItemDataObject GetWatchesFolderTemplateInternal()
        {
            var manager = VPBindingManager.Instance.DataManagement;
            Guid templateId = Guid.Empty;
            IVPDataAccessor accessor = manager.GetAccessor(manager.DefaultConnector,
                                                            VPAccessorDataContext.EVPBindingType.Default);

            try
            {
                if (accessor != null)
                {
                    // Spezieller Zugriffsmodus
                    accessor.Context = VPAccessorDataContext.EVPDataSourceBaseContext.DataSourceDocumented | VPAccessorDataContext.EVPDataSourceBaseContext.DataSourceSubset;

                    Action<IVPDataElement> foundTemplateEntry = (item) =>
                        {
                            templateId = item.Id;
                        };

                    // Same type as the watch table template, but elementCollection instead of
                    // variables.
                    var readArgs = new VPDataAccessorReadArguments(null, null, "watchtable", "elementCollection", null, null);

                    accessor.ReadData(foundTemplateEntry, readArgs);

                    if (templateId != Guid.Empty)
                    {
                        VPItemDataObject templateObject = VPItemDataObjectFactory.Instance.CreateDataObject(manager, accessor, templateId);

                        InitializeData(templateObject);
                        return templateObject;
                    }
                }
            }
            catch (System.Exception e)
            {
                if (accessor != null)
                {
                    accessor.AccessorException = accessor.AccessorException != null
                                                        ? new VPSystemException(manager, "::GetWatchesFolderTemplate", e.Message, accessor.AccessorException)
                                                        : accessor.AccessorException = new VPSystemException(manager, "::GetWatchesFolderTemplate", e) { Message = e.Message };
                }
            }

            return null;
        }

        /// <summary>
        /// Gets the cross reference list template.
        /// </summary>
        /// <returns>The template Data object</returns>
        private static IVPItemDataObject GetCrossReferenceListTemplateInternal()
        {
            var manager = VPBindingManager.Instance.DataManagement;
            Guid templateId = Guid.Empty;
            IVPDataAccessor accessor = manager.GetAccessor(manager.DefaultConnector,
                                                            VPAccessorDataContext.EVPBindingType.Default);

            try
            {
                if (accessor != null)
                {
                    // Spezieller Zugriffsmodus
                    accessor.Context = VPAccessorDataContext.EVPDataSourceBaseContext.DataSourceDocumented | VPAccessorDataContext.EVPDataSourceBaseContext.DataSourceSubset;

                    Action<IVPDataElement> foundTemplateEntry = (item) =>
                        {
                            templateId = item.Id;
                        };

                    // The base type s7projectEnvironment and the group crossReference narrow the
                    // reference elementCollection. The assignment list builder runs this same
                    // query and rewrites the result.
                    var readArgs = new VPDataAccessorReadArguments(null, "s7projectEnvironment", "reference", "elementCollection", "crossReference", null);

                    accessor.ReadData(foundTemplateEntry, readArgs);

                    if (templateId != Guid.Empty)
                    {
                        VPItemDataObject templateObject = VPItemDataObjectFactory.Instance.CreateDataObject(manager, accessor, templateId);

                        InitializeData(templateObject);
                        return templateObject;
                    }
                }
            }
            catch (System.Exception e)
            {
                if (accessor != null)
                {
                    accessor.AccessorException = accessor.AccessorException != null
                                                    ? new VPSystemException(manager, "::GetCrossReferenceListTemplate", e.Message, accessor.AccessorException)
                                                    : accessor.AccessorException = new VPSystemException(manager, "::GetCrossReferenceListTemplate", e) { Message = e.Message };
                }
            }

            return null;
        }

        /// <summary>
        /// Gets the assignment list template.
        /// </summary>
        /// <returns>The template Data object</returns>
        private static IVPItemDataObject GetAssignmentListTemplateInternal()
        {
            var manager = VPBindingManager.Instance.DataManagement;
            Guid templateId = Guid.Empty;
            IVPDataAccessor accessor = manager.GetAccessor(manager.DefaultConnector,
                                                            VPAccessorDataContext.EVPBindingType.Default);

            try
            {
                if (accessor != null)
                {
                    // Spezieller Zugriffsmodus
                    accessor.Context = VPAccessorDataContext.EVPDataSourceBaseContext.DataSourceDocumented | VPAccessorDataContext.EVPDataSourceBaseContext.DataSourceSubset;

                    Action<IVPDataElement> foundTemplateEntry = (item) =>
                        {
                            templateId = item.Id;
                        };

                    // Identical to the cross reference query. The assignment list template starts
                    // from the same stored template and is then changed below.
                    var readArgs = new VPDataAccessorReadArguments(null, "s7projectEnvironment", "reference", "elementCollection", "crossReference", null);

                    accessor.ReadData(foundTemplateEntry, readArgs);

                    if (templateId != Guid.Empty)
                    {
                        // User the crossReferenceList template and edit it according to the assignment list requirements
                        VPItemDataObject templateObject = VPItemDataObjectFactory.Instance.CreateDataObject(manager, accessor, templateId);
                        // All changes are skipped when the factory gives null, and null is then
                        // returned.
                        if (templateObject != null)
                        {
                            // Initialized before the rewrite, so the sub-objects searched below
                            // are already initialized when instantiated.
                            InitializeData(templateObject);

                            // The group is changed in two places: in Data through SetValue and in
                            // the ItemGroup attribute, which is cast to VPItemAttribute so its
                            // Value can be set.
                            templateObject.Data.SetValue("group", "assignment");
                            ((VPItemAttribute)templateObject.ItemGroup).Value = "assignment";

                            // The name also changes, which marks this object apart from the cross
                            // reference template it was read from.
                            templateObject.Name = "s7assignmentList";

                            // do the same for the filter subobject
                            var filter = templateObject.SubObjects.FirstOrDefault(
                                d =>
                                d.ItemType.Value == "reference" && d.ItemCategory.Value == "filter" &&
                                d.ItemGroup.Value == "crossReference");

                            // The filter is found by its old crossReference group, so it has to
                            // match before it is rewritten. Without a match, only the parent is
                            // changed.
                            if (filter != null)
                            {
                                filter.Data.SetValue("group", "assignment");
                                ((VPItemAttribute)filter.ItemGroup).Value = "assignment";
                                filter.Name = "s7assignmentListFilter";
                            }
                        }
                        // Returned as built, or as null when the factory gave none.
                        return templateObject;
                    }
                }
            }
            catch (System.Exception e)
            {
                if (accessor != null)
                {
                    accessor.AccessorException = accessor.AccessorException != null
                                                    ? new VPSystemException(manager, "::GetCrossReferenceListTemplate", e.Message, accessor.AccessorException)
                                                    : accessor.AccessorException = new VPSystemException(manager, "::GetCrossReferenceListTemplate", e) { Message = e.Message };
                }
            }

            return null;
        }


        #endregion
        
        /// <summary>
        /// Each Lazy uses the default thread-safe mode, so its builder runs once and all threads
        /// get the same value. A builder that returns null caches null, and one that throws caches
        /// that exception for every later Value access.
        /// </summary>
        private static readonly Lazy<IVPItemDataObject> NetworkCollectionTemplate = new Lazy<IVPItemDataObject>(GetNetworkCollectionTemplateInternal);
        private static readonly Lazy<IVPItemDataObject> NetworkItemTemplate = new Lazy<IVPItemDataObject>(GetNetworkItemTemplateInternal);
        private static readonly Lazy<IVPItemDataObject> SymbolTableTemplate = new Lazy<IVPItemDataObject>(GetSymbolTableTemplateInternal);
        private static readonly Lazy<IVPItemDataObject> WatchTableTemplate = new Lazy<IVPItemDataObject>(GetWatchTableTemplateInternal);

        /// <summary>
        /// Folder templates. The motion control user folder depends on the public motion control
        /// folder lookup, which itself is not cached.
        /// </summary>
        private static readonly Lazy<IVPItemDataObject> CodeUnitFolderTemplate = new Lazy<IVPItemDataObject>(GetCodeUnitFolderTemplateInternal);
        private static readonly Lazy<IVPItemDataObject> CodeUnitSystemFolderTemplate = new Lazy<IVPItemDataObject>(GetCodeUnitSystemFolderTemplateInternal);
        private static readonly Lazy<IVPItemDataObject> CodeUnitSystemUserFolderTemplate = new Lazy<IVPItemDataObject>(GetCodeUnitSystemUserFolderTemplateInternal);
        private static readonly Lazy<IVPItemDataObject> MotionControlCodeUnitUserFolderTemplate = new Lazy<IVPItemDataObject>(GetMotionControlCodeUnitUserFolderTemplateInternal);

        /// <summary>
        /// Variable, watch and library folder templates, each read with the elementCollection
        /// category.
        /// </summary>
        private static readonly Lazy<IVPItemDataObject> VariableFolderTemplate = new Lazy<IVPItemDataObject>(GetVariableFolderTemplateInternal);
        private static readonly Lazy<IVPItemDataObject> WatchFolderTemplate = new Lazy<IVPItemDataObject>(GetWatchesFolderTemplateInternal);
        private static readonly Lazy<IVPItemDataObject> LibraryFolderTemplate = new Lazy<IVPItemDataObject>(GetLibraryFolderTemplateInternal);

        /// <summary>
        /// Both list templates come from the same query. The assignment list is built by its own
        /// Lazy and then rewritten.
        /// </summary>
        private static readonly Lazy<IVPItemDataObject> CrossRefListTemplate = new Lazy<IVPItemDataObject>(GetCrossReferenceListTemplateInternal);
        private static readonly Lazy<IVPItemDataObject> AssignmentListTemplate = new Lazy<IVPItemDataObject>(GetAssignmentListTemplateInternal);

        /// <summary>
        /// Maps a standard block type string to its V block type, for example DI to VDI. The
        /// indexer throws for any key not listed, such as UDT or SDB.
        /// </summary>
        private static readonly Dictionary<string, string> StandardItemTypeToVBlockItemTypeMapping = new Dictionary<string, string>()
                                                                                                            {
                                                                                                                {"OB", "VOB"},
                                                                                                                {"FB", "VFB"},
                                                                                                                {"FC", "VFC"},
                                                                                                                {"DB", "VDB"},
                                                                                                                {"DI", "VDI"},
                                                                                                                {"SFB", "VSFB" },
                                                                                                                {"SFC", "VSFC" }
                                                                                                            };


    }
}
