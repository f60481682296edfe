/*
 * Describes a project's motion-control setup. It reaches the Step7 program, hardware
 * configuration, cam configuration and code definition, creates code units for cams and axis
 * references, and looks up blocks. It also exposes the device definitions and the axes
 * configuration. It raises McAxisAdding and McAxisRemoving with the affected axis, and
 * McSetupCompile with the setup itself.
 */
using System.Collections.ObjectModel;
using Pelnolia.VPSystem.VPManagement.Consistency;
using Pelnolia.VPSystem.VPManagement.CommandManagement;
using Pelnolia.VPSystem.VPObjects.VPActionObjects;
using Pelnolia.VPSystem.VPObjects.VPProjectManagement;
using Pelnolia.VPSystem.VPTypes.Interfaces;

namespace Pelnolia.VPSystem.VPObjects.VPElements.MotionControl
{
    public interface IVPMotionControlSetup : IVPElement,
                   IVPCommandExecuter,
                   IVPTreeItemExtension,
                   IVPExchangeable,
                   IVPCompileable
    {
        IVPMcCodeUnitWriter         McCodeUnitWriter            { get; set; }
        IElemS7Project              Step7Program                { get; set; }
        IVPIElemS7HardwareConfiguration HardwareConfiguration       { get; set; }
        IVPMcCamConfiguration       CamConfiguration            { get; set; }
        IVPS7MotionControlCodeDefinition CodeDefinition         { get; set; }
        object CreateCamCodeUnit            (string curveName);
        /// <summary>
        /// There are two GetBlock overloads: one takes a block number plus a block type, the other
        /// a name. Both return an untyped object that the caller must cast.
        /// </summary>
        object GetBlock                     (ushort blockNumber, Pelnolia.VPSystem.VPTypes.Enumeration.EVPBlockTypes blockType);
        object GetBlock(string blockName);

        System.Xml.Linq.XElement            GetMcCamProfileTemplate             ();
        object                          CreateAxisRefCodeUnit               (string axisName);
        Collection<IVPMcDeviceDefinition> DeviceDefinitions                 { get; set; }
        bool                            IsMotionApplicationActive           { get; set; }
        /// <summary>
        /// CycleTime and AxesConfiguration are get-only through this interface.
        /// </summary>
        uint                            CycleTime                           { get; }
        IVPS7McAxesConfiguration        AxesConfiguration                   { get; }

        event VPAxisChangeDelegate      McAxisRemoving;
        event VPAxisChangeDelegate      McAxisAdding;
        event VPMcSetupChangeDelegate   McSetupCompile;
        object GetMcGlobalParameterDefinition();
    }

    public delegate void VPMcSetupChangeDelegate(IVPMotionControlSetup mcSetup);
}
