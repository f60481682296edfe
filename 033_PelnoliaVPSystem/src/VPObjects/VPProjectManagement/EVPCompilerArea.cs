namespace Pelnolia.VPSystem.VPObjects.VPProjectManagement
{
	/// <summary>
	/// Defines all compiler areas
	/// </summary>
	public enum EVPCompilerArea
	{
		/// <summary>
		/// Global ctx area
		/// </summary>
		Global = 0,
		/// <summary>
		/// Hardware ctx area
		/// </summary>
		Hardware = 1,
		/// <summary>
		/// System data (hardware configuration), the name the S7 configuration uses
		/// </summary>
		System = Hardware,
		/// <summary>
		/// Programming ctx area
		/// </summary>
		Programming = 2,
        /// <summary>
        /// HMI 
        /// </summary>
		Hmi = 3,
        /// <summary>
        /// MotionControl
        /// </summary>
        MotionControl = 4,
        /// <summary>
        /// All areas
        /// </summary>
		Anything,
        /// <summary>
        /// Count of areas
        /// </summary>
		__CountOfAreas___,
	}
}
