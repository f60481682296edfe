namespace Pelnolia.VPSystem.VPObjects.VPProjectManagement
{
	/// <summary>
	/// Defines the interface to access the interaction with Save/Open
	/// </summary>
	public interface IVPExternalSaveProvider
	{
		/// <summary>
		/// Save hook that the project refers to through ExternalSaveProvider.
		/// </summary>
		void DoSave(IVPProject project);
	}
}
