/*
 * Carries which motion-control axis changed and which of its properties changed.
 */
namespace Pelnolia.VPSystem.VPObjects.VPElements.MotionControl
{

  public class VPMcAxisChangeArguments
  {
    public  IVPMcAxis Axis { get; set; }
    public  EVPMcAxisChangeProperty Property { get; set; }
  }
}
