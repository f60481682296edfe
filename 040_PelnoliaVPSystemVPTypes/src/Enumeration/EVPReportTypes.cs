namespace Pelnolia.VPSystem.VPTypes.Enumeration
{
    /// <summary>
    /// Enumeration of possible report types.
    /// </summary>
    /// <seealso cref="Pelnolia.VPSystem.VPTypes.Communication.CVPReportInformation" />
    public enum EVPReportTypes
    {
        /// <summary>
        /// Send when an error reports
        /// </summary>
        Error,
        /// <summary>
        /// Send when an progress is generated
        /// </summary>
        Progress,
        /// <summary>
        /// Send when a warning arrise
        /// </summary>
        Warning,
    }
}
