/*
 * Saves or deletes data starting from a root data object, and each call reports success as a bool.
 * Descriptions are deleted through an Async-named call that returns void. The provider is
 * disposable and also implements IVPMultiThreaded.
 */
using System;
using Pelnolia.VPSystem.VPObjects.VPData;
using Pelnolia.VPSystem.VPTypes.BaseTypes;

namespace Pelnolia.VPSystem.VPManagement.Datamanagement.Interface
{
    public interface IVPDataStrategyProvider : IDisposable, IVPMultiThreaded
    {
        #region Concrete Methods

        Boolean SaveData(IVPItemDataObject dataObjectRoot);
        Boolean DeleteData(IVPItemDataObject dataObjectRoot);
        void DeleteDescriptionsAsync();

		///  <summary>
		/// Increment Save Count for specific DataObject
		/// </summary>
		/// <param name="data">The data.</param>
        void IncrementSaveCount(IVPItemDataObject data);
        #endregion Concrete Methods
    }
}
