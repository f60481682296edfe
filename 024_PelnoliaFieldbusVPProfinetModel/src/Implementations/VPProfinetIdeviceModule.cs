/*
 * Module entry for an I-device transfer region, whose slot is derived from the region's slot
 * number.
 */
using Pelnolia.Fieldbus.VPGsdmlParser.Model.GsdmlFile.GsdmlObjects;
using Pelnolia.VPSystem.VPObjects.VPComponents.Interfaces;

namespace Pelnolia.Fieldbus.VPProfinet.Model.Implementations
{
    internal class VPProfinetIdeviceModule : VPProfinetSlaveModule
    {
        public VPProfinetIdeviceModule(IVPComponent component, VPModuleItem moduleItem, int slotNumber) 
            : base(component, moduleItem)
        {
            // Slot numbers of 1000 and above are shifted down by 1000, so 1003 becomes slot 3,
            // while 3 stays 3.
            if (slotNumber < 1000)
            {
                Slot = slotNumber;
            }
            else
            {
                Slot = slotNumber - 1000;
            }
        }

    }
}
