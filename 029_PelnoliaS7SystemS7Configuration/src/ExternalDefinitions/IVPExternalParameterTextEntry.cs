/*
 * Holds a text entry's string values keyed by long numbers.
 */
using System.Collections.Generic;

namespace Pelnolia.S7System.S7Configuration.ExternalDefinitions
{
    public interface IVPExternalParameterTextEntry
    {
        Dictionary<long, string> Values { get; }
    }
}
