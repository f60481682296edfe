using System;
using System.Collections.Generic;

namespace Pelnolia.VPSystem.VPManagement.Caching
{
    /// <summary>
    /// Interface is for suscribing informations on symbol cache and usage data.
    /// This interface is for communication between cross reference usage cache, project item hierarchie and symbol cache - theirs hierarchie.
    /// This generic interface is required for abstracting Step7 cross reference table and
    /// the Aws vpd symbol connector.
    /// This interface is no more necessary, when Step7 online can cache without deadlocks.
    /// </summary>
    public interface IVPSymbolCacheSubscriber
    {
        /// <summary>
        /// Main hierarchie symbol(s) where the symbol is used.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Symbol title maybe multipart string
        /// </summary>
        string Title { get; }

        /// <summary>
        /// Symbol comment maybe multipart
        /// </summary>
        string Comment { get; }

        /// <summary>
        /// Signature Id to receive in 'SymbolicUsage` for subscribe cross reference usage.
        /// </summary>
        Guid Id { get; }

        /// <summary>
        /// Subscriber method for getting usage data by symbol id
        /// </summary>
        /// <typeparam name="TType">Aws.Vpd.Symbol.S7.UsageType or own symbol file information</typeparam>
        /// <param name="symbolId">Symbol id reference</param>
        /// <returns>Usages of the symbol</returns>
        IEnumerable<TType> SymbolicUsage<TType>(Guid symbolId) where TType : IVPSymbolCacheUsage;
    }
}
