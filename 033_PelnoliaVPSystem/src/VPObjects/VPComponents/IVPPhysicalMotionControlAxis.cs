namespace Pelnolia.VPSystem.VPObjects.VPComponents
{
    using Pelnolia.VPSystem.VPObjects.VPComponents.Interfaces;
    using Pelnolia.VPSystem.VPObjects.VPElements;
    using Pelnolia.VPSystem.VPObjects.VPModuls;
    using Pelnolia.VPSystem.VPTypes.Enumeration;

    /// <summary>
    /// Interface describing one physical motion control axis.
    /// </summary>
    public interface IVPPhysicalMotionControlAxis
    {
        #region "Properties"

        /// <summary>
        /// Gets the product code of this physical axis.
        /// </summary>
        uint ProductCode { get; }

        /// <summary>
        /// Gets the vendor id of this physical axis.
        /// </summary>
        uint VendorId { get; }

        /// <summary>
        /// Gets or sets the physical motion control axis type.
        /// </summary>
        EVPMcAxisPhysicalType PhysicalMotionControlAxisType { get; set; }

        /// <summary>
        /// Gets the axis device on its own. Warning: Means it can return a slot module as well.
        /// </summary>
        IVPDevice AxisDevice { get; }

        /// <summary>
        /// Gets or sets information whether this device is hosted by a submodule e.g. CFM.
        /// </summary>
        bool IsSubModule { get; set; }

        /// <summary>
        /// Gets or sets the submodule slot of the host module e.g. CFM.
        /// </summary>
        uint SubModuleSlot { get; set; }

        /// <summary>
        /// Gets the motion control mapping element.
        /// </summary>
        IVPElemS7MotionControlMapping MotionControlMapping { get; }

        /// <summary>
        /// Gets the axis device definition information.
        /// </summary>
        IVPMcDeviceDefinition DeviceDefinition { get; }

        #endregion

        #region "Functions"

        /// <summary>
        /// Checks wether the motion control mapping is not empty and contains valid plc variables.
        /// </summary>
        /// <returns>True if mapping is valid. False if it is empty or contains plc variables which do not exist.</returns>
        bool CheckMotionControlMapping();

        /// <summary>
        /// Indirectly maps the plc mc variable structure to plc variables by the name "alias_tsp030_avch" (+ acp number).
        /// NOTE: Throws an exception if the device is no pmc product family.
        /// </summary>
        /// <returns>True on success. False if the operation could not be completed.</returns>
        bool MapMotionControlDefaultMapping();

        #endregion
    }
}
