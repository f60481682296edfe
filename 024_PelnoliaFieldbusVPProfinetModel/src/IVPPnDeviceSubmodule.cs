/*
 * Describes one submodule of a Profinet device: its input and output byte sizes and start
 * addresses, its IO direction, a diagnostic address with its flag, the child slot, the GSDML
 * submodule item and the module parameter data. It is also a config data item, a generic item and
 * a global event cache owner.
 */
using System.Collections.Generic;
using Pelnolia.Fieldbus.VPGsdmlParser.Model.GsdmlFile.GsdmlObjects;
using Pelnolia.S7System.S7Configuration.Implementations;
using Pelnolia.VPSystem.VPObjects;
using Pelnolia.VPSystem.VPTypes.Interfaces;

namespace Pelnolia.Fieldbus.VPProfinet.Model
{
    public interface IVPPnDeviceSubmodule : IVPPnConfigDataItem, IVPItem, IVPGlobalEventCacheOwner
    {
        int ByteSizeInput { get; set; }

        int ByteSizeOutput { get; set; }

        int InputStartAdress { get; set; }

        int OutputStartAdress { get; set; }

        EVPPnDeviceModuleIoTypes IoType { get; set; }

        int DiagnosticAddress { get; set; }

        bool IsDiagnosticAddress { get; set; }

        int ChildSlot { get; set; }

        VPGsdmlParser.Model.GsdmlFile.GsdmlObjects.VPSubmoduleItemBase GsdmlSubModule { get; set; }

		VPS7ParameterConfiguration ModuleParameterConfiguration { get; }

        ICollection<VPParameterRecordDataItem> ModuleParameterDataItems { get; }
    }
}
