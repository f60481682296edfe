namespace Pelnolia.VPSystem.VPObjects
{
    using Pelnolia.VPSystem.VPObjects.VPData;

    /// <summary>
    /// Describes an item which provides report data.
    /// </summary>
    public interface IVPReportItem
    {
        /// <summary>
        /// Prepares the report data.
        /// </summary>
        /// <param name="clonedReportData">The cloned report data.</param>
        /// <returns>True on success.</returns>
        bool PrepareReportData(IVPItemDataObject clonedReportData);
    }
}
