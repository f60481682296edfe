namespace Pelnolia.VPSystem.VPObjects.VPModuls.ExternalTools
{
	/// <summary>
	/// IVPExternalToolsWizard interface
	/// </summary>
	public interface IVPExternalTools
	{
		/// <summary>
		/// Start external tool
		/// </summary>
		void StartExternalTool();

		/// <summary>
		/// Program exist
		/// </summary>
		bool ProgramPathExist { get; }
	}
}
