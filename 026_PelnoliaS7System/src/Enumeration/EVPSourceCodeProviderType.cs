namespace Pelnolia.S7System.Enumeration
{
    public enum EVPSourceCodeProviderType
    {
        IL = 0,
        Graphical = 1,
        SCL = 2,
        // The text (instruction list) source.
        Text = IL
    }
}
