/*
 * Provides an abstract base for accessors that read, write and delete data through an
 * IVPDataProvider, and leaves those operations to subclasses. The constructor stores the provider
 * and a base data-source context, copies the provider's trace level and rejects any context that
 * the provider's binding type does not allow. Errors are gathered through AccessorException, which
 * chains each new error onto the stored one and logs it when the trace level is high enough.
 * MakeAttributContext combines a base context with an attribute sub-context, and disposing clears
 * the provider and any stored error.
 */
namespace Pelnolia.VPSystem.VPManagement
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using Pelnolia.VPSystem.VPManagement.Datamanagement.Interface;
    using Pelnolia.VPSystem.VPObjects.VPData;
    using Pelnolia.VPSystem.VPTypes.Interfaces;
    using Pelnolia.VPSystem.VPException;
    #endregion

    /// <summary>
    /// Base class that enables reading and writing data from different data sources.
    /// </summary>
    public abstract class VPDataAccessor : IVPDataAccessor, IVPAccessorDataFactory, IDisposable
    {

        #region VARIABLES

        /// <summary>
        /// Provider from the constructor: its binding type decides which contexts are allowed, its
        /// trace level is copied, and it is set to null on dispose.
        /// </summary>
        private IVPDataProvider _dataBinding;
        private VPAccessorDataContext.EVPDataSourceBaseContext _accessorContext;
        /// <summary>
        /// Latest error, which may carry earlier ones; see AccessorException.
        /// </summary>
        private IVPException _exception;

        #endregion

        #region PROPERTIES

        public virtual VPAccessorDataContext.EVPDataSourceBaseContext Context
        {
            get { return this._accessorContext; }
            set { this._accessorContext = value; }
        }

        public IVPDataProvider DataSource
        {
            get { return this._dataBinding; }
            set { this._dataBinding = value; }
        }

        public VPLogCategory TraceLevel { get; set; }

        /// <summary>
        /// Assigning null clears the stored error. Assigning a value while one is stored builds a
        /// new VPSystemException from the new value's sender, source, message and detail, with the
        /// stored one as its last argument. So setting A then B keeps A reachable from the result.
        /// After any non-null assignment, the current error is logged if TraceLevel is at least
        /// TraceReadWriteError.
        /// </summary>
        public virtual IVPException AccessorException
        {
            get { return this._exception; }
            set
            {
                if (value == null)
                    this._exception = null;
                else if (this._exception != null)
                {
                    this._exception = new VPSystemException(value.Sender, value.Source, value.Message, this._exception) { MessageDetail = value.MessageDetail };
                }
                else
                    this._exception = value;

                if (this._exception != null && TraceLevel >= VPLogCategory.TraceReadWriteError)
                    VPManagement.Logging.VPLoggingFunctions.Error(this._exception.Sender, this._exception);
            }
        }

        #endregion

        #region CTOR/DCTOR

        /// <summary>
        /// The Default Ctor for this class.
        /// But this class will be a 'NOT FUNCTIONAL' class in combination with default ctor.
        /// You need to use the OTHER CTOR.
        /// </summary>
        protected VPDataAccessor() { }

        /// <summary>
        /// A null provider throws with code 101u, and a context that the provider's binding type
        /// does not allow throws with code 102u. An accessor built here therefore has a provider
        /// and a matching context.
        /// </summary>
        protected VPDataAccessor(IVPDataProvider source, VPAccessorDataContext.EVPDataSourceBaseContext accessorContext)
        {
            if (source == null)
                throw new VPSystemException(this, "::VPDataAccessor", 101u);

            this._dataBinding = source;

            this._accessorContext = accessorContext;

            if (this._dataBinding == null)
                throw new VPSystemException(this, "::VPDataAccessor", 101u);

            // Copied once here, so later changes to the provider's trace level are not seen by
            // this accessor.
            this.TraceLevel = this._dataBinding.TraceLevel;

            var context = this._accessorContext;
            // Catalog bindings reject user and lock contexts, and project bindings also reject
            // Template. User and lock bindings accept only their own context, and every other
            // binding type accepts any context. For example, a Usermanagement binding with a
            // Template context throws.
            switch (this._dataBinding.TypeOfBinding)
            {
                case VPAccessorDataContext.EVPBindingType.Catalogmanagement:
                    if (context == VPAccessorDataContext.EVPDataSourceBaseContext.UserManagement
                        || context == VPAccessorDataContext.EVPDataSourceBaseContext.LockManagement)
                        throw new VPSystemException(this, "::VPDataAccessor", 102u);
                    break;
                case VPAccessorDataContext.EVPBindingType.Projectmanagement:
                    if (context == VPAccessorDataContext.EVPDataSourceBaseContext.Template
                        || context == VPAccessorDataContext.EVPDataSourceBaseContext.UserManagement
                        || context == VPAccessorDataContext.EVPDataSourceBaseContext.LockManagement)
                        throw new VPSystemException(this, "::VPDataAccessor", 102u);
                    break;
                case VPAccessorDataContext.EVPBindingType.Usermanagement:
                    if (context != VPAccessorDataContext.EVPDataSourceBaseContext.UserManagement)
                        throw new VPSystemException(this, "::VPDataAccessor", 102u);
                    break;
                case VPAccessorDataContext.EVPBindingType.Lockmanagement:
                    if (context != VPAccessorDataContext.EVPDataSourceBaseContext.LockManagement)
                        throw new VPSystemException(this, "::VPDataAccessor", 102u);
                    break;
                case VPAccessorDataContext.EVPBindingType.UserDefine:
                case VPAccessorDataContext.EVPBindingType.Unknown:
                case VPAccessorDataContext.EVPBindingType.Versionmanagement:
                case VPAccessorDataContext.EVPBindingType.XmlStorage:
                default:
                    break;
            }
        }

        #endregion

        #region METHODS

        /// <summary>
        /// Content, Definition and Config each map to their sub-context, which
        /// VPAccessorDataContext.MakeContext combines with baseContext; any other attribute context
        /// leaves the result at 0.
        /// </summary>
        public uint MakeAttributContext(VPAccessorDataContext.EVPDataSourceBaseContext baseContext, VPItemDataAttribut.EVPAttributContext attribContext)
        {
            uint context = 0;

            switch (attribContext)
            {
                case VPItemDataAttribut.EVPAttributContext.Content:
                    context = VPAccessorDataContext.MakeContext(baseContext, VPAccessorDataContext.EVPDataSourceSubContext.ContentAttribut);
                    break;
                case VPItemDataAttribut.EVPAttributContext.Definition:
                    context = VPAccessorDataContext.MakeContext(baseContext, VPAccessorDataContext.EVPDataSourceSubContext.DefinitionAttribut);
                    break;
                case VPItemDataAttribut.EVPAttributContext.Config:
                    context = VPAccessorDataContext.MakeContext(baseContext, VPAccessorDataContext.EVPDataSourceSubContext.ConfigurationAttribut);
                    break;
            }

            return context;
        }

        public abstract void ReadData<TResult>(Action<TResult> callback, VPDataAccessorReadArguments arg) where TResult : IVPReadableObject;

        public abstract TData WriteData<TData>(TData data) where TData : IVPWriteableObject;

        public abstract TResult WriteData<TData, TResult>(TData data, params object[] args) where TData : IVPWriteableObject;

        public abstract bool DeleteData<TData>(TData data) where TData : IVPWriteableObject;

        public abstract bool DeleteData<TData>(IList<TData> data) where TData : IVPWriteableObject;

        public abstract TResult DeleteData<TData, TResult>(TData data)
            where TData : IVPWriteableObject
            where TResult : IVPCreatableResultObject;

        /// <summary>
        /// The base version ignores publicKey and returns value unchanged; subclasses can override
        /// it.
        /// </summary>
        public virtual string Encrypt(string publicKey, string value)
        {
            return value;
        }

        /// <summary>
        /// Pass-through counterpart of Encrypt, also returning value unchanged.
        /// </summary>
        public virtual string Decrypt(string publicKey, string value)
        {
            return value;
        }

        #endregion

        #region IDisposable member

        public void Dispose()
        {
            this.OnDispose();
        }

        /// <summary>
        /// Assigning null to AccessorException resets it without logging, because the setter logs
        /// only when a non-null error is stored.
        /// </summary>
        protected virtual void OnDispose()
        {
            this.DataSource = null;
            this.AccessorException = null;
        }

        #endregion
    }
}
