/*
 * A list type for compiler error items; it adds no members.
 */
using System.Collections.Generic;

namespace Pelnolia.S7System.CompilerManagement.Errors
{
    public class VPCompilerErrorList : List<VPCompilerErrorItem>
    {
        public VPCompilerErrorList()
        {
        }
    }
}
