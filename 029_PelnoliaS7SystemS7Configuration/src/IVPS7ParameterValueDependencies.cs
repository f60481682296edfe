/*
 * Collection of value dependencies that adds read access by integer index.
 */
using System.Collections.Generic;

namespace Pelnolia.S7System.S7Configuration
{
    public interface IVPS7ParameterValueDependencies : ICollection<IVPS7ParameterValueDependency>
    {
        IVPS7ParameterValueDependency this[int index] { get; }
    }
}
