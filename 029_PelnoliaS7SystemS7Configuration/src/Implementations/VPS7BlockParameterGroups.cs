/*
 * Defines a collection type holding parameter group entries for a block.
 */
using System.Collections.ObjectModel;

namespace Pelnolia.S7System.S7Configuration.Implementations
{
    public class VPS7BlockParameterGroups : Collection<IVPS7ParameterGroup>
    {
    }
}
