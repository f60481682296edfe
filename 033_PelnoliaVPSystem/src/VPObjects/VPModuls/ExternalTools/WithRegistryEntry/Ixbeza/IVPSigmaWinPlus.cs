namespace Pelnolia.VPSystem.VPObjects.VPModuls.ExternalTools.WithRegistryEntry.Ixbeza
{
    /// <summary>
    /// Marks the SigmaWin+ tool of Ixbeza servo drives.
    /// </summary>
    public interface IVPSigmaWinPlus : IVPExternalTools
    {
    }
}
