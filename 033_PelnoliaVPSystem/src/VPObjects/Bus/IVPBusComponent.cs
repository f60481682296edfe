namespace Pelnolia.VPSystem.VPObjects.Bus
{
    using System;

    using Pelnolia.VPSystem.VPObjects.VPComponents;
    using Pelnolia.VPSystem.VPObjects.VPComponents.Interfaces;
    using Pelnolia.VPSystem.VPObjects.VPProjectManagement;
    using Pelnolia.VPSystem.VPTypes.Enumeration.Hardware;
    using Pelnolia.VPSystem.VPTypes.Interfaces;

    /// <summary>
    /// Interface describes a component which is connected to a bus and occupies addresses.
    /// </summary>
    public interface IVPBusComponent : IVPComponent, IVPItem, IVPGlobalEventCacheOwner, IVPExchangeable, IObservable<EVPObjectAction>
    {
        #region "Events"

        /// <summary>
        /// Occurs when an address of the component has changed.
        /// </summary>
        event VPComponent.VPChangeComponentDelegate ChangeAddress;
        #endregion

        #region "Properties"

        /// <summary>
        /// Gets or sets the diagnostic address.
        /// </summary>
        int DiagnosticAddress { get; set; }

        /// <summary>
        /// Gets or sets the input start address.
        /// </summary>
        int InputStartAddress { get; set; }

        /// <summary>
        /// Gets the input end address.
        /// </summary>
        int InputEndAddress { get; }

        /// <summary>
        /// Gets or sets the output start address.
        /// </summary>
        int OutputStartAddress { get; set; }

        /// <summary>
        /// Gets the output end address.
        /// </summary>
        int OutputEndAddress { get; }

        /// <summary>
        /// Gets or sets the virtual DPR input start address.
        /// </summary>
        int VirtuellDprInputStartAddress { get; set; }

        /// <summary>
        /// Gets or sets the virtual DPR output start address.
        /// </summary>
        int VirtuellDprOutputStartAddress { get; set; }

        /// <summary>
        /// Gets or sets the variable class.
        /// </summary>
        int VarClass { get; set; }

        /// <summary>
        /// Gets or sets the input size in bytes.
        /// </summary>
        int ByteSizeInput { get; set; }

        /// <summary>
        /// Gets or sets the input size in bits.
        /// </summary>
        int BitSizeInput { get; set; }

        /// <summary>
        /// Gets or sets the output size in bytes.
        /// </summary>
        int ByteSizeOutput { get; set; }

        /// <summary>
        /// Gets or sets the output size in bits.
        /// </summary>
        int BitSizeOutput { get; set; }

        /// <summary>
        /// Gets the bus component type.
        /// </summary>
        EVPBusComponentType BusComponentType { get; }

        /// <summary>
        /// Gets the bus type.
        /// </summary>
        EVPBusType BusType { get; }

        /// <summary>
        /// Gets or sets the channel size in bytes.
        /// </summary>
        int ByteSizeChannel { get; set; }

        /// <summary>
        /// Gets or sets the channel size in bits.
        /// </summary>
        int BitSizeChannel { get; set; }

        /// <summary>
        /// Gets or sets the number of channels.
        /// </summary>
        int ChannelCount { get; set; }

        /// <summary>
        /// Gets or sets the number of input channels.
        /// </summary>
        int ChannelCountInput { get; set; }

        /// <summary>
        /// Gets or sets the number of output channels.
        /// </summary>
        int ChannelCountOutput { get; set; }

        /// <summary>
        /// Gets a value indicating whether the component is virtual.
        /// </summary>
        bool IsVirtuellComponent { get; }

        /// <summary>
        /// Gets a value indicating whether the component supports alarming.
        /// </summary>
        bool SupportedAlarming { get; }

        /// <summary>
        /// Gets the alarming OB.
        /// </summary>
        int AlarmingOb { get; }

        /// <summary>
        /// Gets the VBus type code.
        /// </summary>
        int VBusTypeCode { get; }

        /// <summary>
        /// Gets the VBus size identifier.
        /// </summary>
        int VBusSizeIdentifier { get; }

        /// <summary>
        /// Gets the S7 type code.
        /// </summary>
        int S7TypeCode { get; }

        /// <summary>
        /// Gets or sets a value indicating whether the component has a diagnostic address.
        /// </summary>
        bool IsDiagnosticAddress { get; set; }

        /// <summary>
        /// Gets or sets the TPA number.
        /// </summary>
        byte TpaNumber { get; set; }

        /// <summary>
        /// Gets a value indicating whether the component supports TPA.
        /// </summary>
        bool SupportTpa { get; }

        /// <summary>
        /// Gets a value indicating whether the component has inputs.
        /// </summary>
        bool HasInput { get; }

        /// <summary>
        /// Gets a value indicating whether the component has outputs.
        /// </summary>
        bool HasOutput { get; }

        /// <summary>
        /// Gets a value indicating whether the component is an analog component.
        /// </summary>
        bool IsAnalogComponent { get; }

        /// <summary>
        /// Gets a value indicating whether the component is a digital component.
        /// </summary>
        bool IsDigitalComponent { get; }

        /// <summary>
        /// Gets a value indicating whether the component is empty.
        /// </summary>
        bool IsEmpty { get; }

        /// <summary>
        /// Gets a value indicating whether the component is a multi slot extension.
        /// </summary>
        bool IsMultiSlotExtension { get; }
        #endregion
    }
}
