using System;
using System.Windows;
using Pelnolia.VPSystem.VPObjects.Bus;
using Pelnolia.VPSystem.VPObjects.VPData.Values;
using Pelnolia.VPSystem.VPObjects.VPElements;
using Pelnolia.VPSystem.VPObjects.VPElements.HwConfig;
using Pelnolia.VPSystem.VPObjects.VPModuls;
using Pelnolia.VPSystem.VPObjects.VPModuls.Communication;
using Pelnolia.VPSystem.VPTypes.BaseTypes;


// ReSharper disable once CheckNamespace
namespace Pelnolia.VPSystem.VPObjects.VPDocument.HwConfig
{
    /// <summary>
    /// Provides a structural interface for a fieldbus description
    /// </summary>
    public interface IVPFieldbusDescription
    {
        /// <summary>
        /// All members are strings, so network masks and IDs are kept as text and are not validated
        /// by this contract.
        /// </summary>
        string Name { get; set; }
        string FieldbusType { get; set; }
        string NetMask { get; set; }
        string BusSystemId { get; set; }
    }

    /// <summary>
    /// Provides a structural interface for a interface description
    /// </summary>
    public interface IVPInterfaceDescription
    {
        /// <summary>
        /// Fieldbus address and mask are strings here, matching IVPFieldbusDescription.NetMask.
        /// </summary>
        string Type { get; set; }
        string InterfaceDesignation { get; set; }
        string DevicesFieldBusName { get; set; }
        string DeviceId { get; set; }
        string FieldBusAddress { get; set; }
        string FieldBusMask { get; set; }
    }
}
