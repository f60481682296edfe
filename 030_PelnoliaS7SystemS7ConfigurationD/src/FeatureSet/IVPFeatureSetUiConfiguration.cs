/*
 * Declares the UI configuration as just the list of feature groups.
 */
namespace Pelnolia.S7System.S7Configuration.Data.FeatureSet
{
    using System.Collections.Generic;

    public interface IVPFeatureSetUiConfiguration
    {
        IEnumerable<IVPFeatureGroup> Groups { get; }
    }
}
