namespace Pelnolia.VPSystem.VPTypes.Interfaces
{
    /// <summary>
    /// Marks a command that carries request data (command content, dialog reference and result) as
    /// named properties, which the typed command extensions read and write.
    /// </summary>
    public interface IVPRequestCommandExtension
    {
    }
}
