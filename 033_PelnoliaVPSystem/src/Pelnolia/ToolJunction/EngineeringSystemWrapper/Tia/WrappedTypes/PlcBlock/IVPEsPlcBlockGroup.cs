/*
 * Read-only view of a block group: its blocks, nested subgroups, name and an untyped parent, which
 * together form a tree.
 */
using System.Collections.Generic;
using Pelnolia.VPSystem.VPManagement.ToolJunction;

namespace Pelnolia.ToolJunction.EngineeringSystemWrapper.Tia.WrappedTypes.PlcBlock
{
  public interface IVPEsPlcBlockGroup
  {
    IEnumerable<IVPEsPlcBlock> Blocks { get; }
    IEnumerable<IVPEsPlcBlockGroup> Groups { get; }
    string Name { get; }
    object Parent { get; }
  }
}
