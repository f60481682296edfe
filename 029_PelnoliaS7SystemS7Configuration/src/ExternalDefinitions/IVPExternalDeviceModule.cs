/*
 * Module counterpart of the external device: definition file, parameter groups and raw parameter
 * bytes, with reference entries here read-only.
 */
using System.Collections.ObjectModel;

namespace Pelnolia.S7System.S7Configuration.ExternalDefinitions
{
    public interface IVPExternalDeviceModule
    {
        IVPExternalDeviceDefinitionFile GsdFileObject { get; }

        Collection<Collection<IVPExternalParameterDefinition>> ParameterGroups { get; set; }

        byte[] HexParamer { get; set; }

        Collection<IVPExternalParameterReferenceEntry> ParamDataRefernceEntries { get; }
    }
}
