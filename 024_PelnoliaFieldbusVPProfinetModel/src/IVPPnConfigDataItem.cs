/*
 * Holds one parameter offset and a list of parameter extension offsets.
 */
using System.Collections.Generic;

namespace Pelnolia.Fieldbus.VPProfinet.Model
{
    public interface IVPPnConfigDataItem
    {
        int ParameterOffset { get; set; }

        List<int> ParameterExtensionOffsets { get; set; }
    }
}
