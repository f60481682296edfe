/*
 * Describes a module placed in a slot of a Profinet device: its GSDML file and module item, the
 * component it is bound to, its owning device, its submodules and main submodule, and its IO image
 * settings. The IO lengths, start addresses and diagnostic address have only getters.
 * HasDiagnosticAddress reports separately whether the module has a diagnostic address.
 */
using System.Collections.Generic;
using Pelnolia.Fieldbus.VPGsdmlParser.Model.GsdmlFile;
using Pelnolia.Fieldbus.VPGsdmlParser.Model.GsdmlFile.GsdmlObjects;
using Pelnolia.VPSystem.VPObjects.VPComponents.Interfaces;

namespace Pelnolia.Fieldbus.VPProfinet.Model
{
    public interface IVPPnDeviceModule
    {
        VPGsdmlFile GsdmlFile { get; set; }

        IVPComponent Component { get; set; }

        VPModuleItem ModuleItem { get; set; }

        IVPPnDevice OwnerPnDevice { get; set; }

        List<IVPPnDeviceSubmodule> SubModules { get; }

        IVPPnDeviceSubmodule MainSubmodule { get; }
        
        string OrderNumber { get; set; }

        int Slot { get; set; }

        EVPPnDeviceModuleIoTypes IoType { get; set; }

        ushort IoLengthInput { get; }

        ushort IoLengthOutput { get; }

        int IoStartAddressInput { get; }

        int IoStartAddressOutput { get; }

        int DiagnosticAddress { get; }

        bool HasDiagnosticAddress();

        List<IVPPnDeviceModuleIoImageSetting> IoImageSettings { get; set; }

        byte TpaNumber { get; set; }
	}
}
