/*
 * Defines a mask by its id and a list of parameters.
 */
using System.Collections.Generic;

namespace Pelnolia.S7System.S7Configuration
{
    public interface IVPS7ParameterMaskDefinition
    {
        int Id { get; }
        List<IVPS7Parameter> Parameters { get; }
    }
}
