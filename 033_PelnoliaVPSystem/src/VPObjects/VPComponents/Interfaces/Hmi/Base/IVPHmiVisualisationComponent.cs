/*
 * Declares the settable width and height of an HMI visualisation component.
 */
namespace Pelnolia.VPSystem.VPObjects.VPComponents.Interfaces.Hmi.Base
{
    public interface IVPHmiVisualisationComponent
    {
        int Width { get; set; }

        int Height { get; set; }
    }
}
