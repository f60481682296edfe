/*
 * Describes a motion-control axis element: version numbers, name, id, DB and UDT instance numbers,
 * and its axis and communication configurations. It is tied to a physical axis and to an owning
 * axes configuration. InitializeFromDeviceDefinition and WriteAxisRefValues fill and write
 * axis-reference data for a given setup. CheckAxisConfiguration returns a bool result, and
 * ChangeAxis and OnChangeAxis carry change notifications.
 */
using System;
using System.Xml.Linq;
using Pelnolia.VPSystem.VPManagement.Consistency;
using Pelnolia.VPSystem.VPManagement.CommandManagement;
using Pelnolia.VPSystem.VPObjects.VPActionObjects;
using Pelnolia.VPSystem.VPObjects.VPComponents;
using Pelnolia.VPSystem.VPObjects.VPProjectManagement;
using Pelnolia.VPSystem.VPTypes.Interfaces;

namespace Pelnolia.VPSystem.VPObjects.VPElements.MotionControl
{
    public interface IVPMcAxis : IVPElement,
                   IVPCommandExecuter,
                   IVPTreeItemExtension,
                   IVPExchangeable
    {
        ushort                   MajorVersion             { get; set; }
        ushort                   MinorVersion             { get; set; }
        string                   AxisName                 { get; set; }
        Guid                     AxisId                   { get; set; }
        uint                     DbInstanceNumber         { get; set; }
        IVPAxisConfiguration     AxisConfiguration        { get; set; }
        IVPComConfiguration      ComConfiguration         { get; set; }
        uint                     UdtInstanceNumber        { get; set; }

        void InitializeFromDeviceDefinition();
        /// <summary>
        /// isRecompile defaults to false, so a plain call is not treated as a recompile.
        /// </summary>
        void WriteAxisRefValues(IVPMotionControlSetup mcSetup, bool isRecompile = false);
        IVPPhysicalMotionControlAxis PhysicalAxis { get; set; }
        IVPS7McAxesConfiguration OwnerAxisConfiguration { get; }

        bool IsInIntegrationsTestModus { get; set; }
        bool DeleteAxis(bool withQuestion);
        XElement GetSaveTemplate();
        /// <summary>
        /// checkMapping defaults to true, so the mapping is included unless the caller passes
        /// false.
        /// </summary>
        bool CheckAxisConfiguration(bool checkMapping = true);
        object GetAxisRefAxisConfiguration(object axisRef);
        object GetAxisRefComConfiguration(object axisRef);
        void Load();
        event VPMcAxisChangeDelegate ChangeAxis;
        void OnChangeAxis(VPMcAxisChangeArguments args, bool isObjectChanged = true);
    }

    /// <summary>
    /// VPAxisChangeDelegate passes the axis itself and types the McAxisAdding and McAxisRemoving
    /// events of IVPMotionControlSetup. VPMcAxisChangeDelegate passes VPMcAxisChangeArguments and
    /// types ChangeAxis.
    /// </summary>
    public delegate void VPAxisChangeDelegate(IVPMcAxis mcAxis);
    public delegate void VPMcAxisChangeDelegate(VPMcAxisChangeArguments args);
}
