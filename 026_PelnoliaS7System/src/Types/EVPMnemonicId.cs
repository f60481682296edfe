namespace Pelnolia.S7System.Types
{
    /// <summary>
    /// Internal identification of S7 statement writing types.
    /// </summary>
    public enum EVPMnemonicId
    {
        /// <summary>
        /// Values are Windows language IDs: German and English (United States) mnemonics.
        /// </summary>
        None = 0x0000,
        German = 0x0407,
        International = 0x0409
    }
}
