namespace Pelnolia.S7System.Contracts.IntelliPrompt
{
    /// <summary>
    /// Collects the items that the IntelliPrompt of an editor offers.
    /// </summary>
    public interface IVPIntelliPromptItemCollector
    {
    }
}
