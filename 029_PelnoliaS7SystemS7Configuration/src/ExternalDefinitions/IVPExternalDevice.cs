/*
 * Describes an externally defined device: its definition file, nested groups of parameter
 * definitions, a raw parameter byte array and settable parameter reference entries.
 */
using System.Collections.ObjectModel;

namespace Pelnolia.S7System.S7Configuration.ExternalDefinitions
{
    public interface IVPExternalDevice
    {
        IVPExternalDeviceDefinitionFile ExternalDeviceDefinitionFile { get; }

        Collection<Collection<IVPExternalParameterDefinition>> ParameterGroups { get; set; }

        byte[] HexParamer { get; set; }

        Collection<IVPExternalParameterReferenceEntry> ExtUserPrmDataRefAngaben { get; set; }
    }
}
