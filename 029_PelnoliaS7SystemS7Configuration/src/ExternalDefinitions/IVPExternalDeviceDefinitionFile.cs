/*
 * Exposes a definition file's parameter text entries, keyed by integer number.
 */
using System.Collections.Generic;

namespace Pelnolia.S7System.S7Configuration.ExternalDefinitions
{
    public interface IVPExternalDeviceDefinitionFile
    {
        Dictionary<int, IVPExternalParameterTextEntry> ParamTextEntries { get; }
    }
}
