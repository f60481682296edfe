using System.Collections.Generic;
using System.Linq;
using static Pelnolia.VPSystem.VPManagement.VPDataConvertFunction;
using Pelnolia.VPSystem.VPObjects.VPActionObjects;
using Pelnolia.VPSystem.VPObjects.VPData;
using Pelnolia.VPSystem.VPObjects.VPData.Values;
using Pelnolia.VPSystem.VPObjects.VPModuls;
using Pelnolia.VPSystem.VPObjects.VPModuls.Communication;
using Pelnolia.VPSystem.VPObjects.VPProjectManagement;
using Pelnolia.VPSystem.VPTypes.BaseTypes;
using Pelnolia.VPSystem.VPTypes.Interfaces;
using Pelnolia.VPSystem.VPTypes.Enumeration.Hardware;
using System;

namespace Pelnolia.VPSystem.VPObjects.VPElements
{
    /// <summary>
    /// Provides necessary methods for Pelnolia Campus elements.
    /// </summary>
    public interface IVPElement : IVPItem, IVPGlobalEventCacheOwner, IVPItemUIOwner, IObservable<EVPObjectAction>
    {
        /// <summary>
        /// Initializes this instance.
        /// </summary>
        void Init();

        /// <summary>
        /// This pushes the given action to the subscribers registered through IObservable.
        /// </summary>
        void UpdateObservers(EVPObjectAction itemStatus);
    }

    /// <summary>
    /// Provides necessary methods for Pelnolia Campus slave elements.
    /// </summary>
    public interface IVPElementCp : IVPElement
    {
        /// <summary>
        /// When the element is on board, its settings come from OnBoardValues.
        /// </summary>
        bool IsOnBoard { get; set; }

        VPElementCpOnBoardValues OnBoardValues { get; }

        uint MaxInputAddressArea { get; set; }

        uint MaxOutputAddressArea { get; set; }

        /// <summary>
        /// This flag is separate from IsOnBoard. Both can be queried independently.
        /// </summary>
        bool IsVirtuellCpElement { get; set; }

        /// <summary>
        ///     Gets the numbe rof interface
        /// </summary>
        /// <para>e.g. for CP 343-1 -> X2 equals 2, X3 equals 3</para>
        uint InterfaceSubSlotNumber { get; }

        string InterfaceDesignation { get; }

        /// <summary>
        /// This setter lets callers switch off parametrization of the element.
        /// </summary>
        bool ParametrizationDisabled { get; set; }
    }

    /// <summary>
    /// Provides necessary methods for Pelnolia Campus slave elements.
    /// </summary>
    public interface IVPElementCpEthernet : IVPDeviceEthernetInterface, IVPS7NetworkPropertiesHolder, IVPElementCp, IVPTreeItemExtension
    {
        /// <summary>
        /// These three flags are independent booleans. Any combination is allowed by the contract.
        /// </summary>
        bool UseIpProtocoll { get; set; }

        bool ForPgOpOnly { get; set; }

        bool NetWithPgOp { get; set; }

        /// <summary>
        /// S7 diagnostic address of the CP, the default start address of its connections.
        /// </summary>
        ushort DiagnosticAddress { get; }

        /// <summary>
        /// The collection is settable, so callers may replace it wholesale as well as edit it.
        /// </summary>
        ICollection<IVPDevice> ConnectedDevices { get; set; }

        /// <summary>
        /// Subscribers are notified through this event when the IP settings change.
        /// </summary>
        event VPIPChangedDelegate IPChanged;
    }

    /// <summary>
    /// Provides necessary methods for Pelnolia Campus io elements.
    /// </summary>
    public interface IVPElementIo : IVPElement
    {
        /// <summary>
        /// Bit and byte sizes are separate settable values. Nothing here keeps them consistent.
        /// </summary>
        int BitSizeInput { get; set; }

        int ByteSizeInput { get; set; }

        int ByteSizeOutput { get; set; }

        int BitSizeOutput { get; set; }

        int ByteSizeChannel { get; set; }

        /// <summary>
        /// The end addresses are get-only, so they are derived by the implementation, typically
        /// from the start address and byte size.
        /// </summary>
        int InputStartAdress { get; set; }

        int InputEndAdress { get; }

        int OutputStartAdress { get; set; }

        int OutputEndAdress { get; }

        /// <summary>
        /// This address is an int here, while IVPElementPort uses uint.
        /// </summary>
        int DiagnosticAddress { get; set; }

        int ChildSlot { get; set; }

        IElemParameter ElemParameter { get; }

        IElemVariables ElemVariables { get; }

        Bus.EVPBusComponentType BusComponentType { get; set; }

        int ChannelCountOutput { get; set; }

        int ChannelCountInput { get; set; }

        /// <summary>
        /// VarClass is an int code. Its meaning depends on the implementation.
        /// </summary>
        int VarClass { get; set; }

        String Category { get; set; }

        bool IsVisible { get; set; }

        string Caption { get; }

        string InterfaceName { get; }

        string ModuleOrderInfo { get; }
    }

    /// <summary>
    /// Provides necessary properties for port elements.
    /// </summary>
    public interface IVPElementPort
    {
        string SlotCaption { get; set; }

        string PortCaption { get; set; }

        /// <summary>
        /// The diagnostic address is read-only and unsigned for ports.
        /// </summary>
        uint DiagnosticAddress { get; }

        bool IsVirtualPort { get; set; }
    }

    /// <summary>
    /// Provides necessary methods for Pelnolia Campus configuration descriptions.
    /// </summary>
    public interface IElementConfiguration : IVPExchangeable
    {
        /// <summary>
        /// Each operation reports success as a boolean instead of throwing.
        /// </summary>
        bool Init();

        bool Load();

        bool Save();

        bool Download();

        bool Upload();

        bool Export();

        bool Import();

        /// <summary>
        /// This compares this configuration with the given one and returns the result as a boolean.
        /// </summary>
        bool Compare(IElementConfiguration config);
    }

    /// <summary>
    /// Describes a fieldbus configuration
    /// </summary>
    public interface IVPFieldbusConfiguration : IElementConfiguration, IObservable<Tuple<object, EVPObjectAction, EventArgs>>
    {
        /// <summary>
        /// Occurs when cycle time changed.
        /// </summary>
        event EventHandler CycleTimeOfIoDataChanged;

        /// <summary>
        /// Gets the fieldbus type.
        /// </summary>
        /// <value>
        /// The type of the fieldbus.
        /// </value>
        EVPFieldbusType FieldbusType { get; }

        /// <summary>
        /// Slaves is typed as the concrete VPDevice, while SlaveDeviceInterfaces uses IVPDevice, so
        /// both views of the same devices are exposed.
        /// </summary>
        IEnumerable<VPDevice> Slaves { get; }
        IEnumerable<IVPDevice> SlaveDeviceInterfaces { get; }
        IVPIElemFieldbusMaster MasterElement { get; }

        int DiagnosticAddress { get; set; }
        /// <summary>
        /// Check SupportDiagnosticAddress before relying on DiagnosticAddress.
        /// </summary>
        bool SupportDiagnosticAddress { get; }
        bool IsFieldbusDiagnosticsSupported { get; }

        /// <summary>
        /// 	Gets or Sets the Cycle Time of Data Objects
        /// </summary>
        /// <value>
        /// 	The cycle time.
        /// </value>
        uint CycleTimeOfIoData { get; set; }

        /// <summary>
        /// gets or sets a value indicating whether this instance supports synchronize with ob6 x.)
        /// </summary>
        /// <value>
        /// 	<c>true</c> if supported synchronize with ob6x; otherwise, <c>false</c>.
        /// </value>
        bool SupportedSynchronizeWithOb6X { get; set; }

        /// <summary>
        /// gets or sets the subnet 
        /// </summary>
        VPModuls.FieldbusSubnet.IVPSubnet Subnet { get; set; }

        /// <summary>
        /// Prepares the report data.
        /// </summary>
        /// <param name="targetItem">The target item.</param>
        /// <returns></returns>
        bool PrepareReportData(IVPItemDataObject targetItem);
        #region Slave & InterfaceDevice

        /// <summary>
        /// Tests the add.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <returns></returns>
        bool TestAddSlave(IVPItemDataObject data);

        /// <summary>
        /// Adds the slave.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <returns></returns>
        bool AddSlave(IVPItem item);

        /// <summary>
        /// adds a slave to referencing fieldbus on specific position in the list
        /// </summary>
        /// <param name="item"> </param>
        /// <param name="index">zero based</param>
        /// <returns> true: successfully added </returns>
        bool AddSlave(IVPItem item, int index);

        /// <summary>
        /// removes a slave from referencing fieldbus
        /// </summary>
        /// <param name="device"> </param>
        void RemoveSlave(IVPDevice device);

        /// <summary>
        /// removes a slave from referencing fieldbus
        /// </summary>
        /// <param name="device"></param>
        /// <param name="keepDeviceAlive"> The item was deleted from list but can appended anywhere again</param>
        void RemoveSlave(IVPDevice device, bool keepDeviceAlive);

        /// <summary>
        /// Tests the move slave.
        /// </summary>
        /// <param name="busDevice">The bus device.</param>
        /// <param name="toPosition">To position.</param>
        /// <returns></returns>
        bool TestMoveSlave(IVPDevice busDevice, int toPosition);

        /// <summary>
        /// Moves the slave.
        /// </summary>
        /// <param name="busDevice">The bus device.</param>
        /// <param name="toPosition">To position.</param>
        void MoveSlave(IVPDevice busDevice, int toPosition);
        #endregion
        /// <summary>
        /// Generates the variables for component
        /// </summary>
        /// <param name="component">The component.</param>
        /// <param name="variablesConfiguration"></param>
        /// <returns></returns>
        bool GenerateVariablesForComponent(Bus.IVPBusComponent component, IElemVariablesConfiguration variablesConfiguration);

        /// <summary>
        /// Updates the components variables of the slaves
        /// </summary>
        /// <param name="component">The currently change component.</param>
        /// <returns></returns>
        bool UpdateComponentsVariables(Bus.IVPBusComponent component);

        /// <summary>
        /// Updates the elements variables.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <returns></returns>
        bool UpdateElementsVariables(IVPElementIo element);

        /// <summary>
        /// This releases the registration of the SDB manager held by this configuration.
        /// </summary>
        void DeregisterSdbManager();
    }

    /// <summary>
    /// Provides necessary cp methods for Pelnolia Campus fieldbus slave elements.
    /// </summary>
    public interface IElemFieldbusSlave : IVPElement
    {
        /// <summary>
        /// This links the slave back to the configuration of the bus it sits on.
        /// </summary>
        IVPFieldbusConfiguration FieldbusConfiguration { get; set; }

        /// <summary>
        /// SlaveId is read-only and is assigned by the owning configuration.
        /// </summary>
        int SlaveId { get; }
    }

    /// <summary>
    /// Provides necessary methods for Pelnolia Campus parameter elements.
    /// </summary>
    public interface IElemParameter : IVPElement
    {
        /// <summary>
        /// The parameter configuration is settable, so it can be swapped for another instance.
        /// </summary>
        IElemParameterConfiguration ParameterConfiguration { get; set; }
    }

    /// <summary>
    /// Provides necessary methods for Pelnolia Campus parameter configuration descriptions.
    /// </summary>
    public interface IElemParameterConfiguration : IElementConfiguration
    {
        bool HasParameters { get; }

        /// <summary>
        /// ParameterClass is an int code, like VarClass.
        /// </summary>
        int ParameterClass { get; set; }

        /// <summary>
        /// The misspelled "Firs" is part of the member name.
        /// </summary>
        int GetParameterLengthFirsGroup();
    }

    /// <summary>
    /// Provides necessary methods for Pelnolia Campus variables elements.
    /// </summary>
    public interface IElemVariables : IVPElement
    {
        IElemVariablesConfiguration VariablesConfiguration { get; set; }
    }

    /// <summary>
    /// Provides necessary methods for Pelnolia Campus variables configuration descriptions.
    /// </summary>
    public interface IElemVariablesConfiguration : IElementConfiguration
    {
        /// <summary>
        /// RefreshVariables re-reads the variables of the configuration.
        /// </summary>
        void RefreshVariables();

        /// <summary>
        /// This takes the concrete VPItem, not IVPItem.
        /// </summary>
        void Update(VPItem item);

        /// <summary>
        /// Pass elemIo only when the element differs from the component. It defaults to null.
        /// </summary>
        void RegisterToS7Project(VPComponents.Interfaces.IVPComponent cmpIo, VPElement elemIo = null);

        /// <summary>
        /// This undoes RegisterToS7Project. S7ProjectregisteredTo then reflects the current
        /// registration.
        /// </summary>
        void RemoveFromS7Project();

        /// <summary>
        /// This member is declared directly, not through IDisposable, so using statements do not
        /// apply.
        /// </summary>
        void Dispose();

        IVPElement OwnerElement { get; set; }

        /// <summary>
        /// This is the project the configuration is currently registered to.
        /// </summary>
        IElemS7Project S7ProjectregisteredTo { get; }
    }

    /// <summary>
    /// Provides necessary methods for Pelnolia Campus S7
    /// </summary>
    public interface IElemS7Project : IElementConfiguration
    {
        /// <summary>
        /// gets the event name for bus component variable list append event
        /// </summary>
        string EventKeyS7VariableListAppend { get; }

        /// <summary>
        /// gets the event name for bus component variable append event
        /// </summary>
        string EventKeyS7VariableAppend { get; }

        /// <summary>
        /// gets the event name for bus component variable rename event
        /// </summary>
        string EventKeyS7VariableRename { get; }

        /// <summary>
        /// gets the event name for bus component variable move event
        /// </summary>
        string EventKeyS7VariableMove { get; }

        /// <summary>
        /// gets the event name for variable list remove event
        /// </summary>
        string EventKeyS7VariableListRemove { get; }

        /// <summary>
        /// Requests whether new name is already used or not
        /// </summary>
        /// <param name="sender"> sender </param>
        /// <param name="newName"> requested name </param>
        /// <returns> false: name is already in use; true: otherwise </returns>
        bool IsVariableNameExist(object sender, string newName);
        
        /// <summary>
        /// The download objects are settable as a whole sequence.
        /// </summary>
        IEnumerable<VPModuls.IVPDownloadObject> DownloadObjects { get; set; }
        /// <summary>
        /// This holds the motion control setup that belongs to the project.
        /// </summary>
        MotionControl.IVPMotionControlSetup MotionControlSetup { get; set; }
        /// <summary>
        /// The items of the project (its IVPItem.SubItems).
        /// </summary>
        VPCollections.VPItemCollection SubItems { get; }
    }

    /// <summary>
    /// Provides necessary methods for Pelnolia Campus S7 HardwareConfiguration
    /// </summary>
    public interface IVPIElemS7HardwareConfiguration : IElementConfiguration
    {
        /// <summary>
        /// The address and connection managers are get-only services owned by the hardware
        /// configuration.
        /// </summary>
        Bus.IVPAddressManager AddressManager { get; }
        VPConnections.IVPDeviceConnectionManager ConnectionManager { get; }
        /// <summary>
        /// Process images are created and removed per device. Call InitProcessImage before a device
        /// is used and RemoveProcessImage when it is removed.
        /// </summary>
        void InitProcessImage(IVPDevice device);
        void SetupDevicesCommonConfiguration();
        void RemoveProcessImage(IVPDevice device);
        void AddComponent(Bus.IVPBusComponent busComponent);
        void RemoveComponent(Bus.IVPBusComponent busComponent);
        /// <summary>
        /// A parameter is identified by three unsigned 16-bit numbers: SDB, group and parameter.
        /// </summary>
        IVPS7HardwareConfigurationValue GetParameter(ushort sdbNumber, ushort groupNumber, ushort paramNumber);
        IEnumerable<VPModuls.IVPDownloadObject> DownloadObjects { get; set; }
        IEnumerable<HwConfig.IVPS7HardwareConfigurationElement> ConfigurationElements { get; }
        /// <summary>
        /// The value is passed as a string. Converting it is left to the implementation.
        /// </summary>
        void ChangeParameter(ushort sdbIdentifier, ushort groupIdentifier, ushort parameterIdentifer, string value);
        /// <summary>
        /// Set withDialogResult to true to enable the dialog result path. It defaults to false.
        /// </summary>
        void ExportDeviceToWldFile(string path, bool withDialogResult = false);
        void ExportHwToWldFile(string path, bool withDialogResult = false);
        void ExportStep7ProgramToWldFile(string path, bool withDialogResult = false);
        /// <summary>
        /// When sdbs is null, the compile-required flag is set without a specific SDB list.
        /// </summary>
        void SetIsCompileRequired(bool flag, List<int> sdbs = null);

        void RemoveSubmodule(VPElement submodule, Bus.EVPAccessType accessType);
    }

    /// <summary>
    /// Describes a fieldbus master element
    /// </summary>
    public interface IVPIElemFieldbusMaster : IVPItem, IVPGlobalEventCacheOwner, VPModuls.FieldbusSubnet.IVPSubnetInterface
    {
        /// <summary>
        /// Gets or sets the fieldbus configuration.
        /// </summary>
        IVPFieldbusConfiguration FieldbusConfiguration { get; set; }

        /// <summary>
        /// This supplies the default name used for a newly added slave.
        /// </summary>
        string GetSlaveDefaultName();

        bool IsVirtual { get; }
        bool HasEthernet { get; }

        /// <summary>
        /// This is the number of slaves that can still be added. Compare it with TestAddSlave
        /// before adding.
        /// </summary>
        int NumberOfAppendableSlaves { get; }
    }

    /// <summary>
    /// Describes a Intelligent Slave Element
    /// </summary>
    public interface IVPIntelligentSlaveElement : IVPElement
    {
        /// <summary>
        /// The master configuration is read-only from the intelligent slave side.
        /// </summary>
        IVPFieldbusConfiguration MasterFieldbusConfiguration { get; }
        /// <summary>
        /// This sets up the address ranges of the slave.
        /// </summary>
        void InitializeAddressRanges();
    }

    /// <summary>
    /// Unknown is 0, so a default value of the enum means Unknown.
    /// </summary>
    public enum EVPMcDeviceMappingDefinitionTypes
    {
        Unknown = 0,
        Input = 1,
        Output = 2
    }

    /// <summary>
    /// This holds the parameter entries that belong to one sub slot.
    /// </summary>
    public interface IVPDeviceParameterInfoDefinition
    {
        /// <summary>
        /// SubSlot is unsigned and matches the interface sub slot numbering.
        /// </summary>
        System.UInt32 SubSlot { get; set; }
        /// <summary>
        /// The entry collection itself is settable and may be replaced.
        /// </summary>
        System.Collections.ObjectModel.Collection<IVPMcDeviceParameterInfoDefinitionEntry> ParameterInfoDefinitionEntries { get; set; }
    }

    /// <summary>
    ///     Structure for FTP root paths
    /// </summary>
    public struct FtpRootPaths
    {
        /// <summary>
        /// These are relative FTP paths. CONFIG and INI use forward slashes and the folder names
        /// are kept with their case as written.
        /// </summary>
        public const string TRANSFER = @"TRANSFER";
        public const string WWWROOT = @"wwwroot";
        public const string CONFIG = @"BIN/CONFIG";
        public const string INI = @"BIN/INI";
    }
}
