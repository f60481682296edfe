using System.Security;
using Pelnolia.VPSystem.VPTypes.Enumeration;

namespace Pelnolia.VPSystem.VPManagement.ConfigurationsManagement.Toggle
{
    /// <summary>
    /// Licence manager interface for Toggle-Manager (enables support for none-cloud deployment)
    /// </summary>
    public interface IVPLicenceManagerSpeed7Studio
    {
        #region Public Methods

        /// <summary>
        ///   <para>Gets the license key as SecureString.
        /// </para>
        /// </summary>
        /// <returns>
        ///   <para>SecureString.
        /// </para>
        /// </returns>
        SecureString GetLicenseKey();

        /// <summary>
        ///   <para>Gets licence type.
        /// </para>
        /// </summary>
        /// <returns>
        ///   <para>EVPLicenseType.
        /// </para>
        /// </returns>
        EVPLicenseType GetLicenseType();

        #endregion //Public Methods
    }
}
