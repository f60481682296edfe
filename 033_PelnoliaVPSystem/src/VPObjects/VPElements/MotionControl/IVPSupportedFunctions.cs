/*
 * Groups moving and administrative function sets with a third plain uint. WriteValues passes them
 * to an axis reference, and Load and Save use an XElement.
 */
using System.Xml.Linq;

namespace Pelnolia.VPSystem.VPObjects.VPElements.MotionControl
{
    public interface IVPSupportedFunctions
    {
        IVPMotionControlFunctions MovingFunctions { get; set; }
        IVPMotionControlFunctions AdministrativeFunctions { get; set; }
        uint                      SupportedFunctions3     { get; set; }
        void WriteValues (object ownerAxisRef);
        void Load       (XElement dataObject);
        void Save       (XElement dataObject);
    }
}
