namespace Pelnolia.VPSystem.VPObjects.VPModuls.ExternalTools.WithRegistryEntry.Ixbeza
{
    /// <summary>
    /// Marks the DriveWizard tools of Ixbeza drives and inverters.
    /// </summary>
    public interface IVPDriveWizard : IVPExternalTools
    {
    }
}
