/*
 * Tracks the symbol usages found in one code block, tied to it through CodeUnit, and lets them be
 * cleared all at once or per network and searched by symbol. Usages sit in a concurrent list so
 * that network collectors running in parallel can add to it. Every clearing path disposes the
 * removed usage objects before dropping them.
 */
using System;
using System.Linq;
using Pelnolia.S7System.Interfaces;
using Pelnolia.VPSystem.VPTypes.BaseTypes;

namespace Pelnolia.S7System.Consistency
{
    public class VPBlockUsage : IDisposable, IVPBlockUsage
    {
        #region Properties

        private bool _disposedValue;

        public IVPConsistencyMemberBlock CodeUnit { get; private set; }

        public VPConcurrentList<IVPUsage> Usages { get; }

        public DateTime LastCodeChange { get; set; }

        #endregion
        #region Construction

        /// <summary>
        /// Starts with an empty usage list and sets LastCodeChange to the local time of creation.
        /// </summary>
        public VPBlockUsage(IVPConsistencyMemberBlock block )
        {
            Usages = new VPConcurrentList<IVPUsage>();
            CodeUnit = block;
            LastCodeChange = DateTime.Now;
        }


        #endregion

        #region Functions

        public void Clear()
        {
            if (Usages == null)
            {
                return;
            }

            // Iterates a snapshot array so that each usage is disposed before the list itself is
            // emptied.
            foreach (var item in Usages.ToArray())
            {
                item?.Dispose();
            }
            Usages.Clear();
        }


        public void ClearByNetwork(UInt16 networkNumber)
        {
            if (Usages == null)
            {
                return;
            }

            // The matching usages are copied to a list first, so removing them from Usages does
            // not disturb the enumeration. Usages of other networks stay untouched.
            foreach (var item in Usages.Where(u => u.Network == networkNumber).ToList())
            {
                item?.Dispose();
                Usages.TryRemove(item);
            }
        }


        public bool HasSymbolUsage(IVPConsistencyMemberSymbol symbol)
        {
            // A usage matches when it carries the symbol's id, or when its name equals the member
            // name or the original name, ignoring case. For example, a usage named "motor_on"
            // matches a symbol whose member name is "Motor_On".
            return Usages.ToList().Any(usage => usage.SymbolId.Equals(symbol.SymbolId) ||
                                           usage.Symbol.Equals(symbol.MemberName, StringComparison.InvariantCultureIgnoreCase) ||
                                           usage.Symbol.Equals(symbol.OrignalName, StringComparison.InvariantCultureIgnoreCase) );
        }


        public bool HasSymbolUsageByName(string symbolName)
        {
            return Usages.ToList().Any(usage => usage.Symbol.Equals(symbolName, StringComparison.InvariantCultureIgnoreCase));
        }

       


        /// <summary>
        /// Only the first call has any effect. Disposing clears and disposes all usages and
        /// releases the CodeUnit reference.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!_disposedValue)
            {
                if (disposing)
                {
                    Clear();
                    CodeUnit = null;
                }
                _disposedValue = true;
            }
        }

        public void Dispose()
        {
            // Do not change this code. Put cleanup code in Dispose(bool disposing) above.
            Dispose(true);
        }
        #endregion
    }
}
