/*
 * Internal SDB 2003 module parameter index values: one standard index, two port indexes and one
 * IRT index.
 */
using System;

namespace Pelnolia.Fieldbus.VPProfinet.Model.Implementations.SystemDataBlocks.Sdb2003
{
	[Serializable]
	[Flags]
	internal enum EVPSdb2003ModuleParameterType
	{
		StandardModuleParameterIndex = 0x7D,
        Port0ParameterIndex = 0x802D,
        Port1ParameterIndex = 0x802B,
        IrtModuleParameterIndex = 0x8030
	}
}
