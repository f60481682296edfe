namespace Pelnolia.S7System.Contracts.Blocks
{
    /// <summary>
    /// The type of a block (OB, FB, FC, DB, ...).
    /// </summary>
    public interface IVPS7BlockType
    {
    }
}
