namespace Pelnolia.VPSystem.VPObjects.VPComponents.CpuComponents
{
    using Pelnolia.VPSystem.VPObjects.VPData;

    /// <summary>
    /// Describes a set of settings for ob61
    /// </summary>
    public interface IVPOb61Settings
    {
        #region "Properties"
        
        /// <summary>
        ///  Gets or sets a value indicating whether ob6 is active.
        /// </summary>
        bool IsOb6XActive { get; set; }

        /// <summary>
        /// Gets or sets the ob6 number.
        /// </summary>
        byte Ob6XNumber { get; set; }

        /// <summary>
        /// Gets or sets the cyclic factor. The refresh cycle for the OB is n times as high as the basic clock (OB 6x), where n corresponds to the cyclic factor.
        /// </summary>
        byte CyclicFactor { get; set; }

        /// <summary>
        /// Gets or sets the time to modi.
        /// </summary>
        byte TiToModi { get; set; }

        /// <summary>
        /// Gets or sets the time ti.
        /// </summary>
        uint TimeTi { get; set; }

        /// <summary>
        /// Gets or sets the time to.
        /// </summary>
        uint TimeTo { get; set; }

        /// <summary>
        /// Gets or sets the ob priority.
        /// </summary>
        byte ObPriority { get; set; }

        /// <summary>
        /// Gets or sets the io system number.
        /// </summary>
        byte IoSystemNumber { get; set; }

        /// <summary>
        /// Gets or sets the TPA number.
        /// </summary>
        byte TpaNumber { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the local sliced bus is synchronizable.
        /// </summary>
        bool IsLocalSliceBusSynchronizable { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether it is the automatic setting for new local modules.
        /// </summary>
        bool IsAutomaticSettingForNewLocalModules { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the OB settings are fix and cannot be changed.
        /// </summary>
        bool IsFixedSettings { get; set; }
        #endregion

        #region "Functions"
        /// <summary>
        /// Initializes the default properties.
        /// </summary>
        void InitDefaultProperties();

        /// <summary>
        /// Saves OB61 settings to specified data.
        /// </summary>
        /// <param name="itemData">The item data to save in.</param>
        void Save(IVPItemDataObject itemData);

        /// <summary>
        /// Loads OB61 settings from specified data.
        /// </summary>
        /// <param name="itemData">The item data containing the settings.</param>
        void Load(IVPItemDataObject itemData);
        #endregion
    }
}
