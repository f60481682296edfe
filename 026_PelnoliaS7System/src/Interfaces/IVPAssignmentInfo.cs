/*
 * Assignment of a symbol: its access flags, its reference list, an optional start address that may
 * be null, and the symbol name.
 */
using System.Collections.Generic;
using Pelnolia.S7System.Enumeration;

namespace Pelnolia.S7System.Interfaces
{
    public interface IVPAssignmentInfo
    {
        EVPAssignmentType AssignmentType { get; set; }

        List<IVPAssignmentReference> References { get; }

        int? StartAddress { get; set; }

        string Symbol { get; set; }
    }
}
