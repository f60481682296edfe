using System;
using System.Collections.Generic;
using Pelnolia.VPSystem.VPObjects;

namespace Pelnolia.S7System.Interfaces
{
    /// <summary>
    /// Interface for <see cref="IVPSymbolicCache"/> repository (all <see cref="IVPSymbolicCacheEntry"/> known on ProjectOwner level).
    /// </summary>
    public interface IVPSymbolicCacheRepository
    {
        #region Functions

        /// <summary>
        /// Function to add a cache with ownerItem as Key to the repository.
        /// </summary>
        /// <param name="cache">Cache to add.</param>
        void Add(IVPSymbolicCache cache);

        /// <summary>
        /// Function to remove a cache from cache dictionary.
        /// </summary>
        /// <param name="cache">Cache to remove.</param>
        void Remove(IVPSymbolicCache cache);

        /// <summary>
        /// Function to get a cache for the specified Guid.
        /// </summary>
        /// <param name="cacheId">Return <see cref="IVPSymbolicCache"/>.</param>
        /// <returns>Found <see cref="IVPSymbolicCache"/>.</returns>
        IVPSymbolicCache Get(Guid cacheId);

        /// <summary>
        /// Function to get the <see cref="IVPSymbolicCache"/> with the <see cref="IVPItem"/> as key.
        /// </summary>
        /// <param name="ownerItem">Identifying owner item of a symbolic cache.</param>
        /// <returns>Return <see cref="IVPSymbolicCache"/>.</returns>
        IVPSymbolicCache Get(IVPItem ownerItem);

        /// <summary>
        /// Returns all caches known to the repository.
        /// </summary>
        List<IVPSymbolicCache> GetAll();

        #endregion
    }
}
