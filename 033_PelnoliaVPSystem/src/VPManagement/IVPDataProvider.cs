using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.Linq;
using Pelnolia.VPSystem.VPManagement.ConfigurationsManagement;
using Pelnolia.VPSystem.VPManagement.Datamanagement.Interface;
using Pelnolia.VPSystem.VPManagement.ExceptionManagement;
using Pelnolia.VPSystem.VPException;

namespace Pelnolia.VPSystem.VPManagement
{
    /// <summary>
    /// Interface for a provider
    /// </summary>
    public interface IVPDataProvider
    {
        /// <summary>
        /// Gets the task sync object.
        /// </summary>
        /// <value>The task sync object.</value>
        object TaskSyncObject { get; }

        /// <summary>
        /// Gets or sets the datacontext reading service.
        /// </summary>
        /// <value>The accessor creator factory.</value>
        IVPAccessorCreatorFactory AccessorCreatorFactory { get; set; }

        /// <summary>
        /// Gets the name.
        /// </summary>
        /// <value>The name.</value>
        string BindingName { get; }

        /// <summary>
        /// Gets the type of binding.
        /// </summary>
        /// <value>The type of binding.</value>
        VPAccessorDataContext.EVPBindingType TypeOfBinding { get; }

        /// <summary>
        /// Gets the binding exception if exists otherwise null.
        /// </summary>
        VPExceptionBase BindingException { get; }

        /// <summary>
        /// Gets the trace facilitly.
        /// </summary>
        /// <value>The trace.</value>
        VPLogCategory TraceLevel { get; set; }

        /// <summary>
        /// Gets the name of the host.
        /// </summary>
        /// <value>The name of the host.</value>
        string HostName { get; }

        /// <summary>
        /// Gets or sets the connector id.
        /// </summary>
        /// <value>The connector id.</value>
        Guid ConnectorBase { get; set; }

        /// <summary>
        /// Gets a value indicating whether the internal needs a refresh to load all stored data from persitency.
        /// </summary>
        /// <value>A value indicating whether the internal needs all stored data.</value>
        bool ExistsStorage { get; }

        /// <summary>
        /// Gets the data strategy provider.
        /// </summary>
        /// <value>The data strategy provider.</value>
        IVPDataStrategyProvider DataStrategyProvider { get; }

        /// <summary>
        /// Refreshes the tracked entities, using the specified <see cref="T:System.Data.Linq.RefreshMode" />.
        /// </summary>
        /// <param name="mode">The mode.</param>
        /// <param name="entity">The entity.</param>
        void Refresh(System.Data.Linq.RefreshMode mode, object entity);

        /// <summary>
        /// Refreshes the tracked entities, using the specified <see cref="T:System.Data.Linq.RefreshMode" />.
        /// </summary>
        /// <param name="mode">The mode.</param>
        /// <param name="entities">The entities.</param>
        void Refresh(System.Data.Linq.RefreshMode mode, params object[] entities);

        /// <summary>
        /// Refreshes the tracked entities, using the specified <see cref="T:System.Data.Linq.RefreshMode" />.
        /// </summary>
        /// <param name="mode">The mode.</param>
        /// <param name="entities">The entities.</param>
        void Refresh(System.Data.Linq.RefreshMode mode, IEnumerable entities);

        /// <summary>
        /// Gets the current utc time stamp.
        /// </summary>
        /// <returns>System.Int32.</returns>
        int PelnoliaGetUtcTimeStamp();

        /// <summary>
        /// Selects the object childs.
        /// </summary>
        /// <param name="dataContext">The data context.</param>
        /// <param name="ownerLink">The owner link.</param>
        /// <param name="parentId">The parent id.</param>
        /// <param name="dataTemplateLink">The data template link.</param>
        /// <param name="tag">Returninformation need on result csllection as tag-parameter.</param>
        /// <returns>System.Collections.Generic.List&lt;IVPResultChildSelection&gt;.</returns>
        List<IVPResultChildSelection> SelectObjectChilds(int? dataContext, int? ownerLink, int? parentId,
                                                         int? dataTemplateLink, object tag = null);

        /// <summary>
        /// stored proc for selecting stuff
        /// </summary>
        /// <param name="dataContext"></param>
        /// <param name="ownerLink"></param>
        /// <param name="ownerDevice"></param>
        /// <param name="tag"></param>
        /// <returns></returns>
        List<IVPResultChildSelection> SelectObjectChilds(int? dataContext, int? ownerLink, bool? ownerDevice,
                                                         object tag = null);

        /// <summary>
        /// Selects the tree object childs.
        /// </summary>
        /// <param name="dataContext">The data context.</param>
        /// <param name="ownerLink">The owner link.</param>
        /// <param name="parentId">The parent id.</param>
        /// <param name="dataTemplateLink">The data template link.</param>
        /// <param name="tag">Returninformation need on result collection as tag-parameter</param>
        /// <returns></returns>
        List<IVPResultTreeChildSelection> SelectTreeObjectChilds(int? dataContext, int? ownerLink, int? parentId,
                                                                 int? dataTemplateLink, object tag = null);

        /// <summary>
        /// Selects the tree object childs.
        /// </summary>
        /// <param name="dataContext">The data context.</param>
        /// <param name="ownerLink">The owner link.</param>
        /// <param name="parentId">The parent id.</param>
        /// <returns></returns>
        List<IVPResultTreeChildSelection> SelectTreeObjectChilds(int? dataContext, int? ownerLink, int? parentId);

        /// <summary>
        /// Determines whether the transaction is used.
        /// </summary>
        /// <returns><c>true</c> if this instance is transaction used; otherwise, <c>false</c>.</returns>
        bool IsTransactionUsed();

        /// <summary>
        /// Begins the transaction.
        /// </summary>
        /// <returns><c>true</c> if the transaction is started, <c>false</c> otherwise.</returns>
        bool BeginTransaction();

        /// <summary>
        /// Commits the transaction.
        /// </summary>
        /// <returns><c>true</c> if the transaction is commited, <c>false</c> otherwise.</returns>
        bool CommitTransaction();

        /// <summary>
        /// Rollbacks the transaction.
        /// </summary>
        /// <returns><c>true</c> if the transaction is rollbacked, <c>false</c> otherwise.</returns>
        bool RollbackTransaction();

        /// <summary>
        /// Submits all changes to persitency storage.
        /// </summary>
        void SubmitChanges();

        /// <summary>
        /// Clears the exception.
        /// </summary>
        void ClearException();

        /// <summary>
        /// Creates an accessor.
        /// </summary>
        /// <returns>IVPDataAccessor.</returns>
        IVPDataAccessor CreateAccessor();

        /// <summary>
        /// Creates an accessor by defining a context
        /// </summary>
        /// <param name="dataInterfacecontext"></param>
        /// <returns>IVPDataAccessor.</returns>
        IVPDataAccessor CreateAccessor(VPAccessorDataContext.EVPDataSourceBaseContext dataInterfacecontext);

        /// <summary>
        /// Gets the table.
        /// </summary>
        /// <param name="tableType">Type of the table.</param>
        /// <returns>ITable.</returns>
        ITable GetTable(uint tableType);

        /// <summary>
        /// Gets the table context.
        /// </summary>
        /// <param name="table">The table.</param>
        /// <returns>System.UInt32.</returns>
        uint GetTableContext(ITable table);

        /// <summary>
        /// Creates a mapping object instance.
        /// DEPRICATED. To optimize performency methods are now coupled to singletons. If you need a implementation overwrite me and use internal instance.
        /// </summary>
        /// <typeparam name="TObject">The type of the T object.</typeparam>
        /// <returns>TObject.</returns>
        TObject CreateObjectMappingInstance<TObject>() where TObject : IVPCreatableResultObject;

        /// <summary>
        /// Creates a mapping object instance.
        /// DEPRICATED. To optimize performency methods are now coupled to singletons. If you need a implementation overwrite me and use internal instance.
        /// </summary>
        /// <typeparam name="TObject">The type of the T object.</typeparam>
        /// <param name="context">The context.</param>
        /// <returns>TObject.</returns>
        TObject CreateObjectMappingInstance<TObject>(uint context) where TObject : IVPCreatableMappingObject;

        /// <summary>
        /// Creates a mapping object instance.
        /// DEPRICATED. To optimize performency methods are now coupled to singletons. If you need a implementation overwrite me and use internal instance.
        /// </summary>
        /// <typeparam name="TObject">The type of the T object.</typeparam>
        /// <param name="context">The context.</param>
        /// <returns>TObject.</returns>
        TObject CreateObjectMappingInstance<TObject>(VPAccessorDataContext.EVPDataSourceSubContext context) where TObject : IVPCreatableMappingObject;

        /// <summary>
        /// Gets the results.
        /// </summary>
        /// <typeparam name="TResult">The type of the T result.</typeparam>
        /// <param name="result">The result.</param>
        /// <param name="subType">Type of the sub.</param>
        /// <returns>List&lt;TResult&gt;.</returns>
        List<TResult> GetResult<TResult>(IMultipleResults result, VPAccessorDataContext.EVPDataSourceSubContext subType = VPAccessorDataContext.EVPDataSourceSubContext.UnKnown) where TResult : IVPCreatableMappingObject;

        /// <summary>
        /// Disposes the connection.
        /// </summary>
        void Dispose();
    }
}
