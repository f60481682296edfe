/*
 * Describes one reference to a symbol inside a block's code: which symbol it is, how it is
 * accessed, and where it occurs by network, line and operand.
 */
using System;
using Pelnolia.S7System.Enumeration;
using Pelnolia.S7System.Interfaces;

namespace Pelnolia.S7System.Consistency
{
    public class VPUsage : IDisposable,IVPUsage
    {
        #region properties

        private bool _disposedValue;


        public EVPAssignmentType ValueAccessType { get; set; }

        public Guid SymbolId { get; set; }

        public String Symbol { get; set; }

        public String AbsoluteAddress { get; set; }

        /// <summary>
        /// Null while no block is assigned, including after disposal.
        /// </summary>
        public String BlockName => Block?.MemberName;

        public IVPCodeUnitMonitoringExtension Block { get; set; }

        /// <summary>
        /// VPBlockUsage.ClearByNetwork selects usages by this number when their network is
        /// collected again.
        /// </summary>
        public UInt16 Network { get; set; }

        public int Line { get; set; }

        public String LineContent { get; set; }

        public String Operand { get; set; }

        public EVPS7VariableOperandType Operandtype { get; set; }

        #endregion


        #region functions
        /// <summary>
        /// Only the first call has any effect. Disposing releases only the Block reference and
        /// leaves the other values in place.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!_disposedValue)
            {
                if (disposing)
                {
                    Block = null;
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
