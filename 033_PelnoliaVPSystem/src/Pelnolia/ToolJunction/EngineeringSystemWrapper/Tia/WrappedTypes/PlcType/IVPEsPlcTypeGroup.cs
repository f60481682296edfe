/*
 * Read-only view of a type group that exposes only its name and an untyped parent.
 */
using Pelnolia.VPSystem.VPManagement.ToolJunction;

namespace Pelnolia.ToolJunction.EngineeringSystemWrapper.Tia.WrappedTypes.PlcType
{
  public interface IVPEsPlcTypeGroup
  {
    string Name { get; }
    object Parent { get; }
  }
}
