namespace Pelnolia.BuildEnvironment.Contracts
{
    /// <summary>
    /// The mnemonic of the STL code that the build environment services read and write.
    /// </summary>
    public enum EVPSyntaxLanguage
    {
        German,
        International
    }
}
