using Pelnolia.VPSystem.VPObjects.VPActionObjects;

namespace Pelnolia.VPSystem.VPManagement.ConfigurationsManagement.Toggle
{
    /// <summary>
    /// Feature toggle manager to handle (none)cloud-deployment
    /// </summary>
    public interface IVPFeatureToggleManager
    {
        #region Public Methods

        /// <summary>
        ///   <para>Method to read the state of a feature toggle (on/off).
        /// </para>
        /// </summary>
        /// <param name="featureName">
        ///   <para>The name of the feature.
        /// </para>
        /// </param>
        /// <param name="alternativeFeatureName">
        ///   <para>The alternative feature name, if the feature is not exists in feature repository.
        /// </para>
        /// </param>
        /// <param name="toggleName">
        ///   <para>The toggle name.
        /// </para>
        /// </param>
        /// <returns>
        ///   <para>IVPFeatureToggle.
        /// </para>
        /// </returns>
        IVPFeatureToggle GetFeatureToggle(string featureName, string alternativeFeatureName, string toggleName);

        /// <summary>
        ///   <para>Method to read the state of a feature toggle (on/off).
        /// </para>
        /// </summary>
        /// <param name="featureName">
        ///   <para>The name of the feature.
        /// </para>
        /// </param>
        /// <param name="toggleName">
        ///   <para>The name of the toggle.
        /// </para>
        /// </param>
        /// <returns>
        ///   <para>IVPFeatureToggle.
        /// </para>
        /// </returns>
        IVPFeatureToggle GetFeatureToggle(string featureName, string toggleName);

        /// <summary>
        ///   <para>Intializes the repository.
        /// </para>
        /// </summary>
        /// <param name="licenceManager">
        ///   <para>The licence manager.
        /// </para>
        /// </param>
        /// <param name="trial">
        ///   <para>if set to <c>true</c> [trial].
        /// </para>
        /// </param>
        /// <returns>
        ///   <para>void.
        /// </para>
        /// </returns>
        void IntializeRepository(IVPLicenceManagerSpeed7Studio licenceManager, bool trial);

        /// <summary>
        ///   <para>Updates feature toggle state in description by Item.
        /// </para>
        /// </summary>
        /// <param name="toggleType">
        ///   <para>Type of the toggle. (fe. action,node...)
        /// </para>
        /// </param>
        /// <param name="toggleName">
        ///   <para>Name of the toggle.
        /// </para>
        /// </param>
        /// <param name="itemUi">
        ///   <para>The action item.
        /// </para>
        /// </param>
        /// <param name="info">
        ///   <para>Additional information.
        /// </para>
        /// </param>
        /// <returns>
        ///   <para>void.
        /// </para>
        /// </returns>
        void SetToggleStateByItem(string toggleType, string toggleName, IVPItemUI itemUi, string info);

        #endregion //Public Methods
    }
}
