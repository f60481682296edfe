namespace Pelnolia.Communication.Core.Interfaces
{
    /// <summary>
    /// Parameter names of the file and access check telegrams; the member names are the keys.
    /// </summary>
    public enum VPS7InteractionEnum
    {
        Modus,
        PasswordRequired,
        PasswordCorrect,
        FileType,
        FileLocation,
        FileName,
        FileData,
        FileList
    }
}
