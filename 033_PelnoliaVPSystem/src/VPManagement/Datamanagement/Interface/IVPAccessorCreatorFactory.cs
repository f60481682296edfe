/*
 * A factory for data accessors. Other factories can be registered with it, and
 * CreateAccessorInstance builds an accessor for a data provider in a base context.
 * CreateDataSourceObjectInstance makes creatable data-source objects. Two helpers return a
 * VPSystemException built from a sender, a function name and an accessor or interface error code.
 */
using Pelnolia.VPSystem.VPObjects.VPData;
using Pelnolia.VPSystem.VPTypes.Interfaces;
using static Pelnolia.VPSystem.VPException.VPSystemErrorCode;
using System;
using Pelnolia.VPSystem.VPException;

namespace Pelnolia.VPSystem.VPManagement.Datamanagement.Interface
{
    public interface IVPAccessorCreatorFactory
    {
        #region Public Methods

        void RegisterFactory(IVPAccessorCreatorFactory factory);
        IVPDataAccessor CreateAccessorInstance<TBinding>(TBinding provider, VPAccessorDataContext.EVPDataSourceBaseContext context) where TBinding : IVPDataProvider;
        VPSystemException CreateAccessorException(Object sender, String func, EVPAccessorError errorCode);
        VPSystemException CreateInterfaceException(Object sender, String func, EVPInterfaceError errorCode);
        TData CreateDataSourceObjectInstance<TData>() where TData : IVPCreatableDataSourceObject;
        #endregion Public Methods
    }
}
