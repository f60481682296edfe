/*
 * A numbered set of valid values; Id is settable and the entries sit in a read-only ICollection
 * property.
 */
using System.Collections.Generic;
using Pelnolia.S7System.S7Configuration;
using Pelnolia.S7System.S7Configuration.ExternalDefinitions;
using Pelnolia.S7System.S7Configuration.Language;
using Pelnolia.S7System.S7Configuration.SystemDataBlocks;

namespace Pelnolia.S7System.S7Configuration.Implementations
{
    public interface IVPS7ParameterValidValues
    {
        int Id { get; set; }
        ICollection<IVPS7ParameterValidValue> ValidValuesCollection { get; }
    }
}
