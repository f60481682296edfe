namespace Pelnolia.VPSystem.VPManagement.ConfigurationsManagement.Toggle
{
	/// <summary>
	///   <para>A feature toggle repository.
	/// </para>
	/// </summary>
	public interface IVPFeatureToggleRepository
	{
 
        /// <summary>
        ///   <para>Gets the toggle status.
        /// </para>
        /// </summary>
        /// <param name="toggleName">
        ///   <para>Name of the toggle.
        /// </para>
        /// </param>
        /// <returns>
        ///   <para>bool.
        /// </para>
        /// </returns>
        bool GetToggleStatus(string toggleName);

        /// <summary>
        ///   <para>Gets the feature toggle.
        /// </para>
        /// </summary>
        /// <param name="toggleName">
        ///   <para>Name of the toggle.
        /// </para>
        /// </param>
        /// <returns>
        ///   <para>IVPFeatureToggle.
        /// </para>
        /// </returns>
        IVPFeatureToggle GetToggle(string toggleName);
		
        /// <summary>
        ///   <para>Determines whether [exists toggle with] [the specified toggle name].
        /// </para>
        /// </summary>
        /// <param name="toggleName">
        ///   <para>Name of the toggle.
        /// </para>
        /// </param>
        /// <returns>
        ///   <para>bool.
        /// </para>
        /// </returns>
        bool ExistsToggle(string toggleName);
	}
}
