namespace Pelnolia.VPSystem.VPObjects.VPComponents.Interfaces
{
    using Pelnolia.VPSystem.VPObjects.VPData;
    using Pelnolia.VPSystem.VPObjects.VPElements;
    using Pelnolia.VPSystem.VPObjects.VPModuls;
    using Pelnolia.VPSystem.VPObjects.VPProjectManagement;
    using Pelnolia.VPSystem.VPTypes.Enumeration.Hardware;
    using Pelnolia.VPSystem.VPTypes.Interfaces;

    /// <summary>
    /// The following ICmpDynamicFieldbusMaster interface can be used to manage all objects and properties of a fieldbus master.
    /// </summary>
    public interface ICmpDynamicFieldbusMaster : ICmpFieldbusMaster
    {
        // -----------------------------------------------------------------------
        // Function region
        // -----------------------------------------------------------------------
        #region "Functions"

        /// <summary>
        /// Adds a master element to this CmpDynamicFieldbusMaster component.
        /// </summary>
        /// <param name="masterElement">Contains the data to create a master element.</param>
        /// <returns>Returns the created master element.</returns>
        IVPIElemFieldbusMaster AddMasterElement(VPItemDataObject masterElement);

        /// <summary>
        /// Removes a master element from the fieldbus master.
        /// </summary>
        /// <param name="masterElement">The element which should be deleted.</param>
        /// <returns>If the master element was removed it returns true. On error, it returns false.</returns>
        bool RemoveMasterElement(IVPIElemFieldbusMaster masterElement);

        #endregion
    }
}
