namespace Pelnolia.VPSystem.VPObjects.Bus
{
    using Pelnolia.VPSystem.VPObjects.VPComponents;
    using Pelnolia.VPSystem.VPObjects.VPComponents.Interfaces;
    using Pelnolia.VPSystem.VPObjects.VPElements;
    using Pelnolia.VPSystem.VPObjects.VPModuls;
    using Pelnolia.VPSystem.VPTypes.BaseTypes;

    /// <summary>
    /// Address manager interface
    /// </summary>
    public interface IVPAddressManager
    {
        #region "Properties"
        /// <summary>
        /// Gets or sets the reference to the cpu device.
        /// </summary>
        IVPCpuDevice CpuDevice { get; set; }

        /// <summary>
        /// Gets the reference to the cpu component.
        /// </summary>
        ICmpCpu CpuComponent { get; }

        /// <summary>
        /// Gets the highest channel address.
        /// </summary>
        uint MaxInputAddressValue { get; }

        /// <summary>
        /// Gets or sets the maximum installed input addresses area which can be used by modules.
        /// </summary>
        uint InputAddressArea { get; set; }

        /// <summary>
        /// Gets or sets the maximum installed output addresses area which can be used by modules.
        /// </summary>
        uint OutputAddressArea { get; set; }

        /// <summary>
        /// Gets the PAA requirement
        /// </summary>
        int PAASize { get; }

        /// <summary>
        /// Gets the PAE requirement
        /// </summary>
        int PAESize { get; }

        /// <summary>
        /// DoVariablesOverlapWithProjectVariables
        /// </summary>
        bool DoVariablesOverlapWithProjectVariables { get; set; }
        #endregion

        #region "Methods"

        /// <summary>
        /// Calculates the addresses of the IO slice elemetnts
        /// </summary>
        /// <param name="newElementIo">The element io wich has to be included.</param>
        /// <returns>True on success.</returns>
        bool CalcAddresses(IVPElementIo newElementIo);

        /// <summary>
        /// Get validation string for new diagnostic address
        /// </summary>
        /// <param name="newValue">Value which shoud checked</param>
        /// <param name="error">Reference on validation string</param>
        void DiagnosticAddressZero(int newValue, ref string error);

        /// <summary>
        /// Check, if new addresses satisfy
        /// </summary>
        /// <param name="entry">Addressimage entry</param>
        /// <param name="newStartAddress">New input/output start address</param>
        /// <param name="newEndAddress">New input/output end address</param>
        /// <param name="type">Type of address</param>
        /// <param name="error">Error message if not satisfy</param>
        /// <returns>True, if OK</returns>
        bool CheckStartAddress(
            IVPAddressImageEntry entry,
            int newStartAddress,
            int newEndAddress,
            EVPAccessType type,
            ref string error);

        /// <summary>
        /// Changes the start address of an entry in the address table and does a recalculation of all addresses
        /// </summary>
        /// <param name="newStartAddress">New start address.</param>
        /// <param name="type">The address type which should change (input or output).</param>
        /// <param name="component">The parent component from the adress entry given by the element parameter.</param>
        /// <param name="element">The element from the address entry given by the element parameter.</param>
        /// <param name="fieldbus">The specific fieldbus configuration. This is used if an fieldbus slave component has not only one address (entry) i.e. it has more slave elements.</param>
        /// <returns>Zero on success.</returns>
        bool ApplyNewAddress(uint newStartAddress, EVPAccessType type, IVPBusComponent component, IVPElement element, IVPFieldbusConfiguration fieldbus = null);

        /// <summary>
        /// Calculates the addresses of a module in rack or DPV1 slave and its BusResidentModules
        /// </summary>
        /// <param name="newComponent">The component which should be calculated.</param>
        /// <returns>True on success.</returns>
        bool CalcAddresses(IVPBusComponent newComponent);

        /// <summary>
        /// Initialize process images for new cpu
        /// </summary>
        /// <param name="device">Hardware device which have to calculated this process images</param>
        void InitProcessImages(IVPDevice device);

        /// <summary>
        /// Add IO with its IOs to process image
        /// </summary>
        /// <param name="cpuComponent">CPU to which this IO belongs</param>
        /// <param name="element">IO IOs element</param>
        /// <param name="fireEvents">True, if events should be invoked</param>
        void AppendToImages(IVPComponent cpuComponent, IVPElement element, bool fireEvents = true);

        /// <summary>
        /// Remove one component's IOs from process image
        /// <para>Don't affect other components!</para>
        /// </summary>
        /// <param name="component">Component to be removed</param>
        /// <param name="element">Element to be removed</param>
        /// <param name="fireEvents">True, if events should be invoked</param>
        void RemoveAddresses(IVPBusComponent component, IVPElementIo element = null, bool fireEvents = true);

        /// <summary>
        /// Completely removes all addresses from a device
        /// </summary>
        /// <param name="device">Device to be deleted</param>
        void RemoveProcessImages(IVPDevice device);

        /// <summary>
        /// Removes all addresses of a distinct type from the address area.
        /// </summary>
        /// <param name="element">Element whose addresses should be removed</param>
        /// <param name="fireEvents">Flag to determine wether events should be fired or not</param>
        /// <param name="fieldbus">The specific fieldbus configuration.</param>
        void RemoveAddressesByType(IVPElementCp element, bool fireEvents, IVPFieldbusConfiguration fieldbus = null);

        /// <summary>
        /// Removes all addresses of a distinct type from the address area
        /// </summary>
        /// <param name="element">Element whose addresses should be removed</param>
        /// <param name="accessType">Address type to be removed</param>
        /// <param name="fieldbus">the specific fieldbus configuration.</param>
        void RemoveAddressesByType(IVPElement element, EVPAccessType accessType, IVPFieldbusConfiguration fieldbus = null);

        /// <summary>
        /// Get first entry of an individual component
        /// </summary>
        /// <param name="component">The component where the address should be resolved for.</param>
        /// <returns>Returns the first address entry for the given component.</returns>
        IVPAddressImageEntry GetFirstEntry(IVPBusComponent component);

        /// <summary>
        /// Gets the address image for an individual element.
        /// Note that the optional fieldbus configuration has to be specified in case of multiple associated elements
        /// of one element i.e. fieldbus slaves.
        /// </summary>
        /// <param name="element">The element where the address should be resolved for.</param>
        /// <param name="fieldbus">The specific fieldbus configuration.</param>
        /// <returns>Returns the first address entry for the given component.</returns>
        IVPAddressImageEntry GetFirstEntry(IVPElement element, IVPFieldbusConfiguration fieldbus = null);

        /// <summary>
        /// Gets a first entry after applying a specified filter predicate.
        /// </summary>
        /// <param name="filterPredicate">Specified filterPredicate defines filter function used on all entries.</param>
        /// <returns>Entry which satisfies given filter rule</returns>
        IVPAddressImageEntry GetFirstEntry(System.Func<IVPAddressImageEntry, bool> filterPredicate);

        /// <summary>
        /// Validates if there is enough space for the given component starting from the specified start address.
        /// </summary>
        /// <param name="component">The component of the address entry given by the startAddress parameter</param>
        /// <param name="rangeStart">Indicates if this address contains input, output or diagnostic ranges.</param>
        /// <param name="accessType">The next object that allows to handle architecture selection.</param>
        /// <returns>Returns the next free address range.</returns>
        VPValidationResult ValidateAddressRange(IVPBusComponent component, uint rangeStart, EVPAccessType accessType);

        /// <summary>
        /// Validates if there is enough space for the given element starting from the specified start address.
        /// </summary>
        /// <param name="element">The element of the address entry given by the startAddress parameter</param>
        /// <param name="rangeStart">Indicates if this address contains input, output or diagnostic ranges.</param>
        /// <param name="accessType">The next object that allows to handle architecture selection.</param>
        /// <returns>Returns the next free address range.</returns>
        VPValidationResult ValidateAddressRange(IVPElement element, uint rangeStart, EVPAccessType accessType);

        /// <summary>
        /// Validates if there is enough space for the given address starting from the specified start address.
        /// </summary>
        /// <param name="newStartAddress">The start address to search a new address entry for. </param>
        /// <param name="rangeLength">Range to check</param>
        /// <param name="accessType">The next object that allows to handle architecture selection.</param>
        /// <returns>Returns the next free address range.</returns>
        VPValidationResult ValidateAddressRange(uint newStartAddress, uint rangeLength, EVPAccessType accessType);

        /// <summary>
        /// Applies a new start address if there is enough space given by the range length of the given entry.
        /// </summary>
        /// <param name="newStartAddress">The start address to search a new address entry for. </param>
        /// <param name="accessType">The range type, i.e. input, output or diagnostic.</param>
        /// <param name="component">The owner component of the address entry given by the startAddress parameter</param>
        /// <param name="element">The element of the address entry given by the startAddress parameter</param>
        /// <param name="fieldbus">The specific fieldbus configuration.</param>
        void ApplyAddress(uint newStartAddress, EVPAccessType accessType, IVPBusComponent component, IVPElement element = null, IVPFieldbusConfiguration fieldbus = null);

        /// <summary>
        /// Appends a new element to the image entry collection. The range length will be calculated on its own.
        /// </summary>
        /// <param name="component">Owner component of the address entry</param>
        /// <param name="element">The element of the address entry. In case of diagnostic addresses the element can be null.</param>
        /// <param name="fieldbus">The specific fieldbus configuration.</param>
        void AppendNewItem(IVPBusComponent component, IVPElement element = null, IVPFieldbusConfiguration fieldbus = null);

        /// <summary>
        /// Determines the next free start address for input or output data using the next free address within the
        /// component object.
        /// </summary>
        /// <param name="accessType">Access type to calculate the result.</param>
        /// <param name="addressRange">Range of address</param>
        /// <param name="searchStartOffset">A start offset for searching a gap address</param>
        /// <returns>Returns the next free address.</returns>
        uint GetNextFreeStartAddress(
            EVPAccessType accessType,
            uint addressRange,
            uint searchStartOffset = 0);
        #endregion
    }
}
