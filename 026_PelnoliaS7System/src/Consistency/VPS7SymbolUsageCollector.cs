/*
 * Builds and holds an index of symbol usages per block, keyed by the block's monitoring extension.
 * CollectUsages clears the index, records every non-null block as pending and processes the blocks
 * in parallel. Each block's networks are also processed in parallel, and each network replaces its
 * earlier usages with those read from its code provider. While an initializing run is active,
 * per-network change events are held back. The pending set empties as blocks finish, which ends
 * that state.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Pelnolia.S7System.Interfaces;
using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPManagement.Logging;
using Pelnolia.VPSystem.VPTypes.BaseTypes;

namespace Pelnolia.S7System.Consistency
{
    /// <summary>
    ///     Ueberblick
    /// </summary>
    public class VPS7SymbolUsageCollector : IVPS7SymbolUsageCollector, IDisposable
    {

        #region properties

        private bool _disposedValue;

        /// <summary>
        /// True during a collection started with isInitializing and cleared once the last pending
        /// block is done. While it is true, no change event is raised per network.
        /// </summary>
        private bool _isInitializing;

        private readonly ConcurrentDictionary<IVPCodeUnitMonitoringExtension, IVPBlockUsage>
            _blockSymbolUsages;

        /// <summary>
        /// Blocks of the current run that have not finished yet; IsInitiallyCollectingUsages
        /// reports whether any remain.
        /// </summary>
        private VPConcurrentCollection<IVPCodeUnitMonitoringExtension> _blocksToCheckInitialy;

        public IEnumerable<IVPBlockUsage> Usages => _blockSymbolUsages.Values.ToList();


        public bool IsInitiallyCollectingUsages => _blocksToCheckInitialy.Any();

        #endregion

        #region construction

        public VPS7SymbolUsageCollector() : this(
            new ConcurrentDictionary<IVPCodeUnitMonitoringExtension, IVPBlockUsage>())
        {
        }

        public VPS7SymbolUsageCollector(
            ConcurrentDictionary<IVPCodeUnitMonitoringExtension, IVPBlockUsage> collection)
        {
            _blockSymbolUsages = collection;
            _blocksToCheckInitialy = new VPConcurrentCollection<IVPCodeUnitMonitoringExtension>();
        }

        #endregion

        #region function

        private void CollectUsageByBlock(IVPCodeUnitMonitoringExtension consistencyMemberBlock)
        {
            if (consistencyMemberBlock == null)
            {
                return;
            }
            try
            {
                {
                    // Reuses the block's existing entry if one is present, so a single-block
                    // collection keeps one entry per block.
                    var blockUsage = _blockSymbolUsages.GetOrAdd(consistencyMemberBlock, new VPBlockUsage(consistencyMemberBlock));

                    if (blockUsage == null)
                    {
                        return;
                    }

                    Parallel.ForEach(consistencyMemberBlock.GetNetworks.GetCodeNetworks, (codeNetwork => { CollectUsageByBlockNetwork(blockUsage, codeNetwork); }));
                }

            }
            finally
            {
                // Runs even when collection throws, so a failing block still leaves the pending
                // set and cannot keep the collector in the initializing state.
                _blocksToCheckInitialy.Remove(consistencyMemberBlock);
                if (!_blocksToCheckInitialy.Any())
                {
                    _isInitializing = false;
                }
            }
        }

        public void CollectUsages(IList<IVPCodeUnitMonitoringExtension> blocks, bool isInitializing)
        {
            _isInitializing = isInitializing;
            // The pending set is filled before any block is processed, because each finished block
            // removes itself and turns _isInitializing off once the set is empty.
            _blocksToCheckInitialy =
                new VPConcurrentCollection<IVPCodeUnitMonitoringExtension>(
                    (from block in blocks where block != null select block).ToList());
            // Disposes every existing block entry, so a full run rebuilds the index from scratch.
            Clear();
            Parallel.ForEach(blocks, CollectUsageByBlock);
        }

        public void CollectUsageByBlock(IVPConsistencyMemberBlock consistencyMemberBlock)
        {
            if (consistencyMemberBlock is IVPCodeUnitMonitoringExtension block)
            {
                CollectUsageByBlock(block);
            }
        }

        public void CollectUsageByBlockNetwork(IVPBlockUsage blockUsage, IVPS7CodeNetwork blockCodeNetwork)
        {
            try
            {
                // The block entry is looked up through the network's own code unit. Networks whose
                // code unit lacks the monitoring extension are skipped.
                if (!(blockCodeNetwork.Code.CodeUnit is IVPCodeUnitMonitoringExtension codeBlock))
                {
                    return;
                }
                if (blockUsage == null)
                {
                    blockUsage = _blockSymbolUsages.GetOrAdd(codeBlock, new VPBlockUsage(codeBlock));
                }

                if (blockUsage == null)
                {
                    return;
                }

                // The flag is reset in finally, so it is false again after success or after a
                // logged exception.
                blockCodeNetwork.IsCollectingUsages = true;

                // Removing the network's old usages first makes re-collection replace them rather
                // than duplicate them. For example, re-reading network 3 drops only the usages
                // whose Network is 3.
                blockUsage.ClearByNetwork(blockCodeNetwork.Number);

                var tmp = blockCodeNetwork.Code;
                // Kop and Fup networks read usages from the graphical provider; any other syntax
                // uses the textual one.
                IVPCodeSymbolProvider codeProvider = (blockCodeNetwork.CodeSyntax == Enumeration.EVPS7SystemSyntaxTypes.Kop ||
                                            blockCodeNetwork.CodeSyntax == Enumeration.EVPS7SystemSyntaxTypes.Fup)
                    ? (IVPCodeSymbolProvider)tmp.SourceCodeProviderGraphical
                    : tmp.SourceCodeProvider;

                foreach (var usage in codeProvider.GetSymbolUsages())
                {
                    usage.Block = codeBlock;
                    blockUsage.Usages.Add(usage);
                }


                if (_isInitializing == false)
                {
                    // Outside an initializing run, each collected network raises this change
                    // event.
                    VPDynamicEventManager.Instance.InvokeHandler("{228C8056-31F8-415E-906B-C93A1CF3C284}");
                }
            }
            catch (System.Exception e)
            {
                // Errors are logged and not rethrown, so one bad network does not stop the
                // parallel loop over the others.
                VPLoggingFunctions.Error(this, e);
            }
            finally
            {
                blockCodeNetwork.IsCollectingUsages = false;
            }
        }


        public void Clear()
        {
            if (_blockSymbolUsages == null)
            {
                return;
            }

            foreach (var item in _blockSymbolUsages.Values)
            {
                item?.Dispose();
            }

            _blockSymbolUsages.Clear();
        }


        public IEnumerable<IVPBlockUsage> GetUsagesByVariable(IVPConsistencyMemberSymbol symbol)
        {
            var blockUsages = _blockSymbolUsages.Values.ToList();
            // Filters a snapshot of the block entries by HasSymbolUsage, matching on symbol id or
            // name. The result is evaluated lazily.
            return blockUsages.Where(u => u.HasSymbolUsage(symbol));
        }
        #endregion

        #region functions

        /// <summary>
        ///     Implementierung von IDisposable.
        /// </summary>
        /// <param name="disposing">Wahr, wenn explizit entsorgt wird; andernfalls falsch.</param>
        protected void Dispose(bool disposing)
        {
            if (_disposedValue)
            {
                return;
            }

            if (disposing)
            {
                Clear();
            }

            _disposedValue = true;
        }

        public void Dispose()
        {
            // Do not change this code. Put cleanup code in Dispose(bool disposing) above.
            Dispose(true);
        }

        #endregion
    }
}
