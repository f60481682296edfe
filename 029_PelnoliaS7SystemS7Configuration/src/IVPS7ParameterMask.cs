/*
 * A parameter mask: id, byte and id offsets, default and string value, with its parameters
 * reachable by enumeration or by identifier.
 */
using System.Collections.Generic;

namespace Pelnolia.S7System.S7Configuration
{
    public interface IVPS7ParameterMask
    {
        string ValueAsString { get; set; }
        IEnumerable<IVPS7Parameter> Parameters { get; }
        int Id { get; }
        int BytePosOffset { get; }
        int IdOffset { get; }
        int DefaultValue { get; set; }

        IVPS7Parameter this[int parameterIdentifier] { get; }
    }
}
