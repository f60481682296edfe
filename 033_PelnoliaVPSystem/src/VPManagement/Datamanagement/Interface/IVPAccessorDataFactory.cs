/*
 * Generic read, write and delete operations on data objects. ReadData returns nothing and passes
 * its TResult to a callback. WriteData returns the written object or, with extra args, a result of
 * another type. DeleteData reports success as a bool for one object or a list, or returns a
 * creatable result object.
 */
using System;
using Pelnolia.VPSystem.VPTypes.BaseTypes;

namespace Pelnolia.VPSystem.VPManagement.Datamanagement.Interface
{
    public interface IVPAccessorDataFactory
    {
        #region Concrete Methods

        void ReadData<TResult>(System.Action<TResult> callback, VPDataAccessorReadArguments arg) where TResult : IVPReadableObject;
        TData WriteData<TData>(TData data) where TData : IVPWriteableObject;
        TResult WriteData<TData, TResult>(TData data, params object[] args) where TData : IVPWriteableObject ;
        Boolean DeleteData<TData>(TData data) where TData : IVPWriteableObject;
        Boolean DeleteData<TData>(System.Collections.Generic.IList<TData> data) where TData : IVPWriteableObject;
        TResult DeleteData<TData, TResult>(TData data) where TData : IVPWriteableObject where TResult : IVPCreatableResultObject;
        #endregion Concrete Methods
    }
}
