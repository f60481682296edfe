/*
 * Simulation engine lifecycle states, numbered from 0 (not initialized) to 3 (running).
 */
namespace Pelnolia.VPSystem.VPManagement
{
  public enum EVPPlcSimulationEngineState
  {
    NotInitialize = 0,
    Initialize = 1,
    Stop = 2,
    Run = 3
  }
}
