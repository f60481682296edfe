/*
 * Declares the usages recorded for one code unit, held in a VPConcurrentList with the time of the
 * last code change, cleared wholly or per network and queried by symbol or name.
 */
using System;
using System.CodeDom;
using Pelnolia.S7System.Enumeration;
using Pelnolia.S7System.S7Block;
using Pelnolia.VPSystem.VPTypes.BaseTypes;
using Pelnolia.VPSystem.VPTypes.Interfaces;

namespace Pelnolia.S7System.Interfaces
{
    public interface IVPBlockUsage
    {
        IVPConsistencyMemberBlock CodeUnit { get; }
        VPConcurrentList<IVPUsage> Usages { get; }
        DateTime LastCodeChange { get; set; }
        void Clear();
        void ClearByNetwork(ushort networkNumber);
        bool HasSymbolUsage(IVPConsistencyMemberSymbol symbol);
        bool HasSymbolUsageByName(string symbolName);
        void Dispose();
    }
}
