/*
 * Groups several valid-value sets in a read-only property whose ICollection type still permits
 * adding.
 */
using System.Collections.Generic;
using Pelnolia.S7System.S7Configuration;
using Pelnolia.S7System.S7Configuration.ExternalDefinitions;
using Pelnolia.S7System.S7Configuration.Language;
using Pelnolia.S7System.S7Configuration.SystemDataBlocks;

namespace Pelnolia.S7System.S7Configuration.Implementations
{
	public interface IVPS7ParameterValidValuesCollection
    {
        ICollection<IVPS7ParameterValidValues> ValidValuesCollection { get; }
    }
}
